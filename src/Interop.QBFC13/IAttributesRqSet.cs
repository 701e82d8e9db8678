/*
 * Declares an embedded COM interface whose OnError property reads and writes an ENRqOnError value,
 * using dispatch ID 2 for both.
 */
namespace Interop.QBFC13
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    [ComImport, Guid("929E580B-3D9F-4252-BE86-511799882B11"), TypeIdentifier]
    public interface IAttributesRqSet
    {
        /// <summary>
        /// The setter parameter is marked In, so the value is marshaled one way, to the COM object
        /// only.
        /// </summary>
        [DispId(2)]
        ENRqOnError OnError { [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [param: In] set; }
    }
}
