/*
 * Enumerations whose members take implicit values from zero in declaration order, so reordering
 * members changes their numbers.
 */
namespace QuickBooksDesktop
{
    public enum AccountMethodEnum
    {
        None,
        SECTemplate,
        MCMN,
        SECategory
    }

    public enum TransactionLineTypeEnum
    {
        /// <summary>
        /// Value zero, so a field of this type that is never set reads as Unknown.
        /// </summary>
        Unknown,
        Labor,
        Travel,
        Inventory,
        PeriodCharge,
        MeterCharge,
        Discount,
        OtherCharge,
        Expense,
        TaxPlaceHolder
    }

    public enum MSInventoryItemType
    {
        Inventory,
        NonInventory,
        Service
    }
}
