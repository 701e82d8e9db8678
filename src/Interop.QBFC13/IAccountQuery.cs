/*
 * Declares an embedded COM interface exposing one read-only property, ORAccountListQuery, fetched
 * through dispatch ID 5.
 */
namespace Interop.QBFC13
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    [ComImport, Guid("DF330112-953C-4813-BAEC-F65DDBBFEB5B"), TypeIdentifier]
    public interface IAccountQuery : IQBBase
    {
        /// <summary>
        /// The interface marshaler wraps the returned COM pointer, so callers receive an
        /// IORAccountListQuery.
        /// </summary>
        [DispId(5)]
        IORAccountListQuery ORAccountListQuery { [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
