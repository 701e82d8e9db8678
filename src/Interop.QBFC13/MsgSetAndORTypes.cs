/*
 * Declares COM interfaces through which managed code reaches the QBFC13 request and response
 * objects; none of them contains logic, and every member is a call the runtime forwards to the
 * underlying COM object. A caller builds requests by calling the Append methods on IMsgSetRequest,
 * each of which returns an interface to fill in, and reads replies through
 * IMsgSetResponse.ResponseList. The IOR types each expose one or two getters for alternative parts
 * of a request or reply. The list types either grow through Append or are read through GetAt and
 * Count. Every getter is read-only, so callers work through the objects they return rather than
 * replacing them.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Interop.QBFC13
{
	/// <summary>
	/// TypeIdentifier together with ComImport and Guid makes this a type-equivalent COM interface,
	/// so it is matched to other declarations by its GUID rather than by its assembly; the GUID
	/// must stay exactly as written or casts from the COM object will fail.
	/// </summary>
	[TypeIdentifier]
	[ComImport]
	[Guid("5E7E44AA-5357-49C8-8446-210C88414161")]
	public interface IMsgSetRequest
	{
		/// <summary>
		/// The object returned here belongs to the request set, so it is read through this getter
		/// and never assigned.
		/// </summary>
		[DispId(1)]
		IAttributesRqSet Attributes
		{
			// InternalCall with MethodCodeType.Runtime means the accessor has no managed body; the
			// runtime forwards the call to the COM object identified by the interface GUID.
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(1)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		/// <summary>
		/// Each Append method returns a new request interface, marshaled as a COM interface pointer
		/// inside a runtime-callable wrapper; the caller fills that object in before the set is
		/// processed.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(21)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		ICustomerMsgAdd AppendCustomerMsgAddRq();

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(22)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		ICustomerTypeAdd AppendCustomerTypeAddRq();

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(27)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		ICustomerMsgQuery AppendCustomerMsgQueryRq();

		/// <summary>
		/// The DispId values on these methods are not contiguous, and each must stay as declared
		/// because late-bound IDispatch calls find the member by that number.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(29)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IVendorQuery AppendVendorQueryRq();

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(34)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IItemOtherChargeAdd AppendItemOtherChargeAddRq();

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(37)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IItemServiceQuery AppendItemServiceQueryRq();

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(40)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IVendorTypeQuery AppendVendorTypeQueryRq();

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(48)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IItemDiscountQuery AppendItemDiscountQueryRq();

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(49)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IVendorTypeAdd AppendVendorTypeAddRq();

		/// <summary>
		/// Calling this twice yields two separate returned objects, so each invoice to add needs
		/// its own call.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(68)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IInvoiceAdd AppendInvoiceAddRq();

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(73)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IItemServiceAdd AppendItemServiceAddRq();

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(75)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		ISalesRepQuery AppendSalesRepQueryRq();

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(79)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IAccountQuery AppendAccountQueryRq();

		/// <summary>
		/// The returned journal entry carries its lines through the IORJournalLineList declared
		/// below, whose Append adds one line per call.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(81)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IJournalEntryAdd AppendJournalEntryAddRq();

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(99)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		ISalesRepAdd AppendSalesRepAddRq();

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(108)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IItemReceiptAdd AppendItemReceiptAddRq();

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(111)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IEmployeeAdd AppendEmployeeAddRq();

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(127)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		ICustomerQuery AppendCustomerQueryRq();

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(135)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IAccountAdd AppendAccountAddRq();

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(141)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IItemSalesTaxGroupQuery AppendItemSalesTaxGroupQueryRq();

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(143)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IClassAdd AppendClassAddRq();

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(152)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		ITermsQuery AppendTermsQueryRq();

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(157)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IClassQuery AppendClassQueryRq();

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(171)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IItemOtherChargeQuery AppendItemOtherChargeQueryRq();

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(181)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IStandardTermsAdd AppendStandardTermsAddRq();

		/// <summary>
		/// Lines for the credit memo go through IORCreditMemoLineAddList, declared below, which
		/// grows one entry per Append call.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(184)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		ICreditMemoAdd AppendCreditMemoAddRq();

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(189)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		ICustomerAdd AppendCustomerAddRq();

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(193)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		ICustomerTypeQuery AppendCustomerTypeQueryRq();

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(198)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IItemNonInventoryAdd AppendItemNonInventoryAddRq();

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(200)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IInventorySiteQuery AppendInventorySiteQueryRq();

		/// <summary>
		/// The returned query is matched by IORItemRet on the response side, which exposes one
		/// getter per item kind shown.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(207)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IItemQuery AppendItemQueryRq();

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(208)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IEmployeeQuery AppendEmployeeQueryRq();

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(213)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IItemInventoryQuery AppendItemInventoryQueryRq();

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(217)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IItemNonInventoryQuery AppendItemNonInventoryQueryRq();

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(219)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IPurchaseOrderAdd AppendPurchaseOrderAddRq();

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(229)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IItemDiscountAdd AppendItemDiscountAddRq();

		/// <summary>
		/// This is the only method in this interface whose name ends in Mod rather than Add or
		/// Query; it returns its own interface type like every other Append method.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(230)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IItemInventoryMod AppendItemInventoryModRq();

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(231)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IItemInventoryAdd AppendItemInventoryAddRq();

		/// <summary>
		/// Member order in a ComImport interface with no InterfaceType attribute sets its vtable
		/// layout, so methods here must not be reordered or removed.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(233)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IVendorAdd AppendVendorAddRq();
	}
	/// <summary>
	/// Response counterpart to IMsgSetRequest, declared with its own GUID; it has a single
	/// read-only member.
	/// </summary>
	[ComImport]
	[TypeIdentifier]
	[Guid("4F74BE28-06EC-40EB-96CA-2BCE0AB5388D")]
	public interface IMsgSetResponse
	{
		/// <summary>
		/// Replies are reached only through this list; the object it returns comes from the COM
		/// side, so its contents depend on what the request set held.
		/// </summary>
		[DispId(2)]
		IResponseList ResponseList
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(2)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}
	}
	/// <summary>
	/// Both getters return objects owned by this filter, so setting the match criterion and the
	/// name is done through the returned interfaces. It inherits the members of IQBBase, which it
	/// does not redeclare.
	/// </summary>
	[ComImport]
	[TypeIdentifier]
	[Guid("DF330820-953C-4813-BAEC-F65DDBBFEB5B")]
	public interface INameFilter : IQBBase
	{
		/// <summary>
		/// DispIds start at 4 here and in the other IQBBase-derived interfaces; each must match the
		/// COM type because IDispatch callers resolve members by number.
		/// </summary>
		[DispId(4)]
		IQBENMatchCriterionType MatchCriterion
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(4)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		[DispId(5)]
		IQBStringType Name
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(5)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}
	}
	/// <summary>
	/// Exposes two getters, a full-name list and an account list filter, each returning a separate
	/// object to fill in.
	/// </summary>
	[ComImport]
	[TypeIdentifier]
	[Guid("DF330111-953C-4813-BAEC-F65DDBBFEB5B")]
	public interface IORAccountListQuery : IQBBase
	{
		[DispId(5)]
		IBSTRList FullNameList
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(5)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		[DispId(6)]
		IAccountListFilter AccountListFilter
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(6)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}
	}
	/// <summary>
	/// Wraps a single credit memo line getter; the returned object is where line data is entered.
	/// </summary>
	[TypeIdentifier]
	[ComImport]
	[Guid("DF330239-953C-4813-BAEC-F65DDBBFEB5B")]
	public interface IORCreditMemoLineAdd : IQBBase
	{
		[DispId(4)]
		ICreditMemoLineAdd CreditMemoLineAdd
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(4)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}
	}
	/// <summary>
	/// Growable list whose only declared member is Append, so entries cannot be read or removed
	/// through this interface.
	/// </summary>
	[TypeIdentifier]
	[Guid("DF331193-953C-4813-BAEC-F65DDBBFEB5B")]
	[ComImport]
	public interface IORCreditMemoLineAddList : IQBBase
	{
		/// <summary>
		/// Each call adds one wrapper and returns it; the caller reaches the actual line through
		/// its CreditMemoLineAdd getter.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(6)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IORCreditMemoLineAdd Append();
	}
	/// <summary>
	/// Same two-getter shape as the account version, with a customer list filter in place of the
	/// account filter; the DispIds 5 and 6 are the same as there.
	/// </summary>
	[TypeIdentifier]
	[Guid("DF330120-953C-4813-BAEC-F65DDBBFEB5B")]
	[ComImport]
	public interface IORCustomerListQuery : IQBBase
	{
		[DispId(5)]
		IBSTRList FullNameList
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(5)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		[DispId(6)]
		ICustomerListFilter CustomerListFilter
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(6)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}
	}
	/// <summary>
	/// Invoice counterpart of IORCreditMemoLineAdd with one line getter at DispId 4.
	/// </summary>
	[TypeIdentifier]
	[ComImport]
	[Guid("DF330208-953C-4813-BAEC-F65DDBBFEB5B")]
	public interface IORInvoiceLineAdd : IQBBase
	{
		[DispId(4)]
		IInvoiceLineAdd InvoiceLineAdd
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(4)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}
	}
	[TypeIdentifier]
	[Guid("DF331078-953C-4813-BAEC-F65DDBBFEB5B")]
	[ComImport]
	public interface IORInvoiceLineAddList : IQBBase
	{
		/// <summary>
		/// The attributes here are listed in a different order than on other members; C# attribute
		/// order has no effect, so the member binds the same way.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[DispId(6)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IORInvoiceLineAdd Append();
	}
	/// <summary>
	/// Read-side wrapper with two getters for the sales tax item kinds; each getter returns its own
	/// interface type.
	/// </summary>
	[Guid("DF330458-953C-4813-BAEC-F65DDBBFEB5B")]
	[ComImport]
	[TypeIdentifier]
	public interface IORItemRet : IQBBase
	{
		[DispId(13)]
		IItemSalesTaxRet ItemSalesTaxRet
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(13)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		[DispId(14)]
		IItemSalesTaxGroupRet ItemSalesTaxGroupRet
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(14)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}
	}
	/// <summary>
	/// Read-only list: Count gives the number of entries and GetAt returns one IORItemRet per call.
	/// </summary>
	[Guid("DF331026-953C-4813-BAEC-F65DDBBFEB5B")]
	[TypeIdentifier]
	[ComImport]
	public interface IORItemRetList : IQBBase
	{
		/// <summary>
		/// The valid index range comes from the COM object, so callers should bound the index with
		/// Count rather than assume one.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[DispId(4)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IORItemRet GetAt(int index);

		/// <summary>
		/// Returns a plain int with no MarshalAs attribute, since only the interface-returning
		/// members need one.
		/// </summary>
		[DispId(5)]
		int Count
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[DispId(5)]
			get;
		}
	}
	/// <summary>
	/// Journal line wrapper with separate debit and credit getters at DispIds 4 and 5.
	/// </summary>
	[TypeIdentifier]
	[ComImport]
	[Guid("DF330285-953C-4813-BAEC-F65DDBBFEB5B")]
	public interface IORJournalLine : IQBBase
	{
		[DispId(4)]
		IJournalDebitLine JournalDebitLine
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(4)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		[DispId(5)]
		IJournalCreditLine JournalCreditLine
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(5)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}
	}
	/// <summary>
	/// Lines are added through Append only; each call returns a fresh IORJournalLine.
	/// </summary>
	[ComImport]
	[TypeIdentifier]
	[Guid("DF331183-953C-4813-BAEC-F65DDBBFEB5B")]
	public interface IORJournalLineList : IQBBase
	{
		[DispId(6)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IORJournalLine Append();
	}
	/// <summary>
	/// General list query with a full-name list and a plain list filter.
	/// </summary>
	[TypeIdentifier]
	[Guid("DF330125-953C-4813-BAEC-F65DDBBFEB5B")]
	[ComImport]
	public interface IORListQuery : IQBBase
	{
		[DispId(5)]
		IBSTRList FullNameList
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(5)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		[DispId(6)]
		IListFilter ListFilter
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(6)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}
	}
	/// <summary>
	/// Differs from IORListQuery only in that its filter getter returns IListWithClassFilter.
	/// </summary>
	[TypeIdentifier]
	[Guid("DF330156-953C-4813-BAEC-F65DDBBFEB5B")]
	[ComImport]
	public interface IORListQueryWithOwnerIDAndClass : IQBBase
	{
		[DispId(5)]
		IBSTRList FullNameList
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(5)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		[DispId(6)]
		IListWithClassFilter ListWithClassFilter
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(6)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}
	}
	/// <summary>
	/// Single-getter wrapper whose returned INameFilter is the interface declared above in this
	/// namespace.
	/// </summary>
	[TypeIdentifier]
	[ComImport]
	[Guid("DF330105-953C-4813-BAEC-F65DDBBFEB5B")]
	public interface IORNameFilter : IQBBase
	{
		[DispId(4)]
		INameFilter NameFilter
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(4)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}
	}
	/// <summary>
	/// Exposes the price as an IQBPriceType object rather than a number, so a value is set through
	/// that returned object.
	/// </summary>
	[ComImport]
	[TypeIdentifier]
	[Guid("DF330153-953C-4813-BAEC-F65DDBBFEB5B")]
	public interface IORPrice : IQBBase
	{
		[DispId(4)]
		IQBPriceType Price
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(4)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}
	}
	/// <summary>
	/// Purchase order counterpart of the invoice and credit memo line wrappers, with one getter at
	/// DispId 4.
	/// </summary>
	[ComImport]
	[TypeIdentifier]
	[Guid("DF330249-953C-4813-BAEC-F65DDBBFEB5B")]
	public interface IORPurchaseOrderLineAdd : IQBBase
	{
		[DispId(4)]
		IPurchaseOrderLineAdd PurchaseOrderLineAdd
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(4)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}
	}
}
