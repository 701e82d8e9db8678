// Stand-in for Intuit's QBFC13 SDK (Interop.QBFC13), which needs Windows, COM and QuickBooks Desktop.
// Plain declarations of the QBFC13 types the program uses and src/ lacks, with only the members it calls.
// QBNode (beside this file) stands behind every one of them; QBSessionManager keeps the company file.
using System;

namespace Interop.QBFC13
{
    public enum ENOpenMode { omSingleUser = 0, omMultiUser = 1, omDontCare = 2 }
    public enum ENMatchCriterion { mcStartsWith = 0, mcContains = 1, mcEndsWith = 2 }
    public enum ENAccountType
    {
        atAccountsPayable = 0, atAccountsReceivable = 1, atBank = 2, atCostOfGoodsSold = 3, atCreditCard = 4,
        atEquity = 5, atExpense = 6, atFixedAsset = 7, atIncome = 8, atLongTermLiability = 9, atNonPosting = 10,
        atOtherAsset = 11, atOtherCurrentAsset = 12, atOtherCurrentLiability = 13, atOtherExpense = 14, atOtherIncome = 15
    }

    public interface IQBBase { }
    public interface IQBStringType : IQBBase { void SetValue(string val); string GetValue(); }
    public interface IQBIdType : IQBBase { void SetValue(string val); string GetValue(); }
    public interface IQBBoolType : IQBBase { void SetValue(bool val); bool GetValue(); }
    public interface IQBAmtType : IQBBase { void SetValue(double val); double GetValue(); }
    public interface IQBPriceType : IQBBase { void SetValue(double val); double GetValue(); }
    public interface IQBQuanType : IQBBase { void SetValue(double val); double GetValue(); }
    public interface IQBPercentType : IQBBase { double GetValue(); }
    public interface IQBIntType : IQBBase { void SetValue(int val); int GetValue(); }
    public interface IQBDateType : IQBBase { void SetValue(DateTime val); DateTime GetValue(); }
    public interface IQBENMatchCriterionType : IQBBase { void SetValue(ENMatchCriterion val); }
    public interface IQBENAccountTypeType : IQBBase { void SetValue(ENAccountType val); }
    public interface IQBENSalesTaxCountryType : IQBBase { void SetValue(ENSalesTaxCountry val); }
    public interface IQBENResponseTypeType : IQBBase { int GetValue(); }

    public interface IQBBaseRef : IQBBase { IQBStringType FullName { get; } IQBIdType ListID { get; } }
    public interface IQBBaseRefList : IQBBase { int Count { get; } IQBBaseRef GetAt(int index); }
    public interface IAddress : IQBBase
    {
        IQBStringType Addr1 { get; }
        IQBStringType Addr2 { get; }
        IQBStringType Addr3 { get; }
        IQBStringType Addr4 { get; }
        IQBStringType City { get; }
        IQBStringType State { get; }
        IQBStringType PostalCode { get; }
        IQBStringType Country { get; }
    }

    public interface IResponse
    {
        int StatusCode { get; }
        string StatusMessage { get; }
        IQBBase Detail { get; }
        IQBENResponseTypeType Type { get; }
    }
    public interface IResponseList { int Count { get; } IResponse GetAt(int index); }

    public interface IListFilter : IQBBase { IORNameFilter ORNameFilter { get; } }
    public interface IListWithClassFilter : IQBBase { IORNameFilter ORNameFilter { get; } IQBIntType MaxReturned { get; } }
    public interface ICustomerListFilter : IQBBase { IORNameFilter ORNameFilter { get; } }
    public interface IORVendorListQuery : IQBBase { IBSTRList FullNameList { get; } IVendorListFilter VendorListFilter { get; } }

    public interface ICustomerQuery : IQBBase { IORCustomerListQuery ORCustomerListQuery { get; } }
    public interface IEmployeeQuery : IQBBase { IORListQuery ORListQuery { get; } }
    public interface ICustomerTypeQuery : IQBBase { IORListQuery ORListQuery { get; } }
    public interface IClassQuery : IQBBase { IORListQuery ORListQuery { get; } }
    public interface ISalesRepQuery : IQBBase { IORListQuery ORListQuery { get; } }
    public interface ICustomerMsgQuery : IQBBase { IORListQuery ORListQuery { get; } }
    public interface IItemSalesTaxGroupQuery : IQBBase { IORListQuery ORListQuery { get; } }
    public interface IItemOtherChargeQuery : IQBBase { IORListQueryWithOwnerIDAndClass ORListQueryWithOwnerIDAndClass { get; } }
    public interface IItemDiscountQuery : IQBBase { IORListQueryWithOwnerIDAndClass ORListQueryWithOwnerIDAndClass { get; } }
    public interface IItemServiceQuery : IQBBase { IORListQueryWithOwnerIDAndClass ORListQueryWithOwnerIDAndClass { get; } }
    public interface IItemNonInventoryQuery : IQBBase { IORListQueryWithOwnerIDAndClass ORListQueryWithOwnerIDAndClass { get; } }
    public interface IItemInventoryQuery : IQBBase
    {
        IORListQueryWithOwnerIDAndClass ORListQueryWithOwnerIDAndClass { get; }
        IBSTRList IncludeRetElementList { get; }
    }
    public interface IItemQuery : IQBBase { }
    public interface IInventorySiteQuery : IQBBase { IORListQuery ORListQuery { get; } }

    public interface ICustomerTypeAdd : IQBBase { IQBStringType Name { get; } }
    public interface IClassAdd : IQBBase { IQBStringType Name { get; } }
    public interface ICustomerMsgAdd : IQBBase { IQBStringType Name { get; } }
    public interface IStandardTermsAdd : IQBBase { IQBStringType Name { get; } IQBIntType StdDiscountDays { get; } IQBIntType StdDueDays { get; } }
    public interface ISalesRepAdd : IQBBase { IQBStringType Initial { get; } IQBBoolType IsActive { get; } IQBBaseRef SalesRepEntityRef { get; } }
    public interface IEmployeeAdd : IQBBase { IQBStringType FirstName { get; } IQBStringType MiddleName { get; } IQBStringType LastName { get; } }

    public interface ICustomerAdd : IQBBase
    {
        IQBStringType Name { get; }
        IQBStringType CompanyName { get; }
        IAddress BillAddress { get; }
        IAddress ShipAddress { get; }
        IQBStringType Phone { get; }
        IQBStringType AltPhone { get; }
        IQBStringType Fax { get; }
        IQBStringType Email { get; }
        IQBStringType Contact { get; }
        IQBStringType Notes { get; }
        IQBAmtType CreditLimit { get; }
        IQBBoolType IsActive { get; }
        IQBBaseRef SalesRepRef { get; }
        IQBBaseRef CustomerTypeRef { get; }
        IQBBaseRef TermsRef { get; }
        IQBBaseRef ItemSalesTaxRef { get; }
        IQBBaseRef SalesTaxCodeRef { get; }
        IQBBaseRef CurrencyRef { get; }
        IQBENSalesTaxCountryType SalesTaxCountry { get; }
    }

    public interface IVendorAdd : IQBBase
    {
        IQBStringType Name { get; }
        IQBStringType CompanyName { get; }
        IAddress VendorAddress { get; }
        IQBStringType Phone { get; }
        IQBStringType AltPhone { get; }
        IQBStringType Fax { get; }
        IQBStringType Email { get; }
        IQBStringType Contact { get; }
        IQBStringType Notes { get; }
        IQBAmtType CreditLimit { get; }
        IQBBoolType IsActive { get; }
        IQBBaseRef VendorTypeRef { get; }
        IQBBaseRef TermsRef { get; }
        IQBStringType VendorTaxIdent { get; }
    }

    public interface ISalesOrPurchase : IQBBase { IQBStringType Desc { get; } IQBBaseRef AccountRef { get; } IORPrice ORPrice { get; } }
    public interface IORSalesPurchase : IQBBase { ISalesOrPurchase SalesOrPurchase { get; } }

    public interface IItemServiceAdd : IQBBase
    {
        IQBStringType Name { get; }
        IQBBoolType IsActive { get; }
        IQBBaseRef SalesTaxCodeRef { get; }
        IORSalesPurchase ORSalesPurchase { get; }
    }
    public interface IItemNonInventoryAdd : IQBBase
    {
        IQBStringType Name { get; }
        IQBBoolType IsActive { get; }
        IQBBaseRef SalesTaxCodeRef { get; }
        IORSalesPurchase ORSalesPurchase { get; }
        IQBStringType ManufacturerPartNumber { get; }
    }
    public interface IItemOtherChargeAdd : IQBBase
    {
        IQBStringType Name { get; }
        IQBBoolType IsActive { get; }
        IQBBaseRef SalesTaxCodeRef { get; }
        IORSalesPurchase ORSalesPurchase { get; }
    }
    public interface IItemDiscountAdd : IQBBase
    {
        IQBStringType Name { get; }
        IQBBoolType IsActive { get; }
        IQBBaseRef SalesTaxCodeRef { get; }
        IQBStringType ItemDesc { get; }
        IQBBaseRef AccountRef { get; }
    }
    public interface IItemInventoryAdd : IQBBase
    {
        IQBStringType Name { get; }
        IQBBoolType IsActive { get; }
        IQBBaseRef ParentRef { get; }
        IQBPriceType PurchaseCost { get; }
        IQBStringType PurchaseDesc { get; }
        IQBPriceType SalesPrice { get; }
        IQBStringType SalesDesc { get; }
        IQBQuanType ReorderPoint { get; }
        IQBQuanType QuantityOnHand { get; }
        IQBStringType ManufacturerPartNumber { get; }
        IQBBaseRef PrefVendorRef { get; }
        IQBBaseRef SalesTaxCodeRef { get; }
        IQBBaseRef COGSAccountRef { get; }
        IQBBaseRef AssetAccountRef { get; }
        IQBBaseRef IncomeAccountRef { get; }
    }
    public interface IItemInventoryMod : IQBBase { IQBIdType ListID { get; } IQBStringType EditSequence { get; } IQBPriceType PurchaseCost { get; } }

    public interface IItemReceiptAdd : IQBBase { IQBBaseRef VendorRef { get; } IBSTRList LinkToTxnIDList { get; } }

    public interface IJournalEntryAdd : IQBBase { IQBDateType TxnDate { get; } IQBStringType RefNumber { get; } IORJournalLineList ORJournalLineList { get; } }
    public interface IJournalDebitLine : IQBBase { IQBBaseRef AccountRef { get; } IQBAmtType Amount { get; } IQBStringType Memo { get; } IQBBaseRef EntityRef { get; } }
    public interface IJournalCreditLine : IQBBase { IQBBaseRef AccountRef { get; } IQBAmtType Amount { get; } IQBStringType Memo { get; } IQBBaseRef EntityRef { get; } }

    public interface IORRatePriceLevel : IQBBase { IQBPriceType Rate { get; } }
    public interface IInvoiceLineAdd : IQBBase
    {
        IQBBaseRef ItemRef { get; }
        IQBStringType Desc { get; }
        IQBQuanType Quantity { get; }
        IORRatePriceLevel ORRatePriceLevel { get; }
        IQBAmtType Amount { get; }
        IQBDateType ServiceDate { get; }
        IQBBaseRef SalesTaxCodeRef { get; }
        IQBBaseRef OverrideItemAccountRef { get; }
        IQBBaseRef InventorySiteRef { get; }
    }
    public interface ICreditMemoLineAdd : IQBBase
    {
        IQBBaseRef ItemRef { get; }
        IQBStringType Desc { get; }
        IQBQuanType Quantity { get; }
        IORRatePriceLevel ORRatePriceLevel { get; }
        IQBAmtType Amount { get; }
        IQBDateType ServiceDate { get; }
        IQBBaseRef SalesTaxCodeRef { get; }
        IQBBaseRef OverrideItemAccountRef { get; }
        IQBBaseRef InventorySiteRef { get; }
    }
    public interface IPurchaseOrderLineAdd : IQBBase
    {
        IQBBaseRef ItemRef { get; }
        IQBStringType Desc { get; }
        IQBQuanType Quantity { get; }
        IQBPriceType Rate { get; }
        IQBAmtType Amount { get; }
        IQBDateType ServiceDate { get; }
        IQBBaseRef SalesTaxCodeRef { get; }
        IQBBaseRef OverrideItemAccountRef { get; }
    }
    public interface IORPurchaseOrderLineAddList : IQBBase { IORPurchaseOrderLineAdd Append(); }

    public interface IInvoiceAdd : IQBBase
    {
        IQBStringType RefNumber { get; }
        IQBDateType TxnDate { get; }
        IQBDateType DueDate { get; }
        IQBBaseRef CustomerRef { get; }
        IAddress BillAddress { get; }
        IAddress ShipAddress { get; }
        IQBBaseRef ARAccountRef { get; }
        IQBStringType PONumber { get; }
        IQBBaseRef TermsRef { get; }
        IQBBaseRef SalesRepRef { get; }
        IQBStringType Memo { get; }
        IQBBaseRef CustomerMsgRef { get; }
        IQBBaseRef ItemSalesTaxRef { get; }
        IQBBaseRef ClassRef { get; }
        IORInvoiceLineAddList ORInvoiceLineAddList { get; }
    }
    public interface ICreditMemoAdd : IQBBase
    {
        IQBStringType RefNumber { get; }
        IQBDateType TxnDate { get; }
        IQBBaseRef CustomerRef { get; }
        IQBBaseRef ARAccountRef { get; }
        IAddress BillAddress { get; }
        IAddress ShipAddress { get; }
        IQBStringType PONumber { get; }
        IQBBaseRef SalesRepRef { get; }
        IQBStringType Memo { get; }
        IQBBaseRef ItemSalesTaxRef { get; }
        IORCreditMemoLineAddList ORCreditMemoLineAddList { get; }
    }
    public interface IPurchaseOrderAdd : IQBBase
    {
        IQBStringType RefNumber { get; }
        IQBDateType TxnDate { get; }
        IQBDateType DueDate { get; }
        IQBBaseRef VendorRef { get; }
        IAddress VendorAddress { get; }
        IQBBaseRef TermsRef { get; }
        IQBStringType Memo { get; }
        IQBBaseRef ClassRef { get; }
        IORPurchaseOrderLineAddList ORPurchaseOrderLineAddList { get; }
    }

    public interface IPurchaseOrderRet : IQBBase { IQBIdType TxnID { get; } }
    public interface IItemInventoryRet : IQBBase { IQBStringType Name { get; } IQBStringType FullName { get; } IQBIdType ListID { get; } IQBStringType EditSequence { get; } }
    public interface IItemInventoryRetList : IQBBase { int Count { get; } IItemInventoryRet GetAt(int index); }
    public interface IItemServiceRet : IQBBase { IQBStringType FullName { get; } }
    public interface IItemServiceRetList : IQBBase { int Count { get; } IItemServiceRet GetAt(int index); }
    public interface IItemNonInventoryRet : IQBBase { IQBStringType FullName { get; } }
    public interface IItemNonInventoryRetList : IQBBase { int Count { get; } IItemNonInventoryRet GetAt(int index); }
    public interface IItemOtherChargeRet : IQBBase { IQBStringType FullName { get; } }
    public interface IItemOtherChargeRetList : IQBBase { int Count { get; } IItemOtherChargeRet GetAt(int index); }
    public interface IItemDiscountRet : IQBBase { IQBStringType FullName { get; } }
    public interface IItemDiscountRetList : IQBBase { int Count { get; } IItemDiscountRet GetAt(int index); }
    public interface ICustomerRet : IQBBase { IQBStringType FullName { get; } }
    public interface ICustomerRetList : IQBBase { int Count { get; } ICustomerRet GetAt(int index); }
    public interface ICustomerTypeRet : IQBBase { IQBStringType FullName { get; } }
    public interface ICustomerTypeRetList : IQBBase { int Count { get; } ICustomerTypeRet GetAt(int index); }
    public interface IClassRet : IQBBase { IQBStringType FullName { get; } }
    public interface IClassRetList : IQBBase { int Count { get; } IClassRet GetAt(int index); }
    public interface IAccountRet : IQBBase { IQBStringType FullName { get; } }
    public interface IAccountRetList : IQBBase { int Count { get; } IAccountRet GetAt(int index); }
    public interface ICustomerMsgRet : IQBBase { IQBStringType Name { get; } }
    public interface ICustomerMsgRetList : IQBBase { int Count { get; } ICustomerMsgRet GetAt(int index); }
    public interface IVendorRet : IQBBase { IQBStringType Name { get; } }
    public interface IVendorRetList : IQBBase { int Count { get; } IVendorRet GetAt(int index); }
    public interface IVendorTypeRet : IQBBase { IQBStringType FullName { get; } }
    public interface IVendorTypeRetList : IQBBase { int Count { get; } IVendorTypeRet GetAt(int index); }
    public interface ISalesRepRet : IQBBase { IQBBaseRef SalesRepEntityRef { get; } }
    public interface ISalesRepRetList : IQBBase { int Count { get; } ISalesRepRet GetAt(int index); }
    public interface IInventorySiteRet : IQBBase { IQBStringType Name { get; } IQBBaseRef ParentSiteRef { get; } }
    public interface IInventorySiteRetList : IQBBase { int Count { get; } IInventorySiteRet GetAt(int index); }
    public interface IItemSalesTaxRet : IQBBase
    {
        IQBStringType Name { get; }
        IQBStringType ItemDesc { get; }
        IQBPercentType TaxRate { get; }
        IQBBaseRef TaxVendorRef { get; }
    }
    public interface IItemSalesTaxGroupRet : IQBBase
    {
        IQBStringType Name { get; }
        IQBStringType ItemDesc { get; }
        IQBBaseRefList ItemSalesTaxRefList { get; }
    }
}
