/*
 * Declares COM dual interfaces, each extending IQBBase with one read-only property that returns
 * another COM interface: a list query for terms and vendor types, a vendor list query and name
 * filter, and a name for adding a vendor type. Callers reach the nested object through the
 * property and configure that part of the request there. No member has a managed body, and every
 * getter is dispatched through COM.
 */
namespace Interop.QBFC13
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System;

#pragma warning disable 1591
    /// <summary>
    /// Guid together with TypeIdentifier lets the runtime treat this declaration as equivalent to
    /// the COM interface with the same GUID.
    /// </summary>
    [ComImport]
    [Guid("DF330134-953C-4813-BAEC-F65DDBBFEB5B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeIdentifier()]
    public interface ITermsQuery : IQBBase
    {
        [DispId(5)]
        Interop.QBFC13.IORListQuery ORListQuery
        {
            // InternalCall with no body routes the call through the COM interface, and this DispId
            // matches the property's, so late-bound calls reach the same member.
            [DispId(5)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }

    [ComImport]
    [Guid("DF330128-953C-4813-BAEC-F65DDBBFEB5B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeIdentifier()]
    public interface IVendorListFilter : IQBBase
    {
        [DispId(8)]
        Interop.QBFC13.IORNameFilter ORNameFilter
        {
            [DispId(8)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }

    [ComImport]
    [Guid("DF330130-953C-4813-BAEC-F65DDBBFEB5B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeIdentifier()]
    public interface IVendorQuery : IQBBase
    {
        [DispId(7)]
        Interop.QBFC13.IORVendorListQuery ORVendorListQuery
        {
            [DispId(7)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }

    [ComImport]
    [Guid("DF330910-953C-4813-BAEC-F65DDBBFEB5B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeIdentifier()]
    public interface IVendorTypeAdd : IQBBase
    {
        [DispId(4)]
        Interop.QBFC13.IQBStringType Name
        {
            // The result is marshaled as a COM interface pointer.
            [DispId(4)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }

    [ComImport]
    [Guid("DF330138-953C-4813-BAEC-F65DDBBFEB5B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeIdentifier()]
    public interface IVendorTypeQuery : IQBBase
    {
        [DispId(5)]
        Interop.QBFC13.IORListQuery ORListQuery
        {
            [DispId(5)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }
#pragma warning restore 1591

}
