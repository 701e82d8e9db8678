/*
 * Declares an embedded COM interface whose single getter returns the ORNameFilter object.
 */
namespace Interop.QBFC13
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    [ComImport, Guid("DF330107-953C-4813-BAEC-F65DDBBFEB5B"), TypeIdentifier]
    public interface IAccountListFilter : IQBBase
    {
        /// <summary>
        /// No setter is declared, so the filter can only be reached and changed through the
        /// returned object.
        /// </summary>
        [DispId(8)]
        IORNameFilter ORNameFilter { [DispId(8), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
