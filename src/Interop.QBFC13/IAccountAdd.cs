/*
 * Declares an embedded COM interface that exposes two read-only sub-objects, Name and AccountType,
 * each returned as a COM interface.
 */
namespace Interop.QBFC13
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// The Guid must match the COM interface ID exactly, and calls go through the runtime, so no
    /// member has a managed body.
    /// </summary>
    [ComImport, Guid("DF330865-953C-4813-BAEC-F65DDBBFEB5B"), TypeIdentifier]
    public interface IAccountAdd : IQBBase
    {
        /// <summary>
        /// DispId 4 on both property and getter routes the call to the COM member with that
        /// dispatch ID.
        /// </summary>
        [DispId(4)]
        IQBStringType Name { [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(7)]
        IQBENAccountTypeType AccountType { [DispId(7)] [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
    }
}
