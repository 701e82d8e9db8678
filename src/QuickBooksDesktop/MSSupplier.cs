/*
 * Supplier record as settable properties, attached to an MSPurchaseOrder through its Supplier
 * property.
 */
namespace QuickBooksDesktop
{
    internal class MSSupplier
    {
        /// <summary>
        /// Mirrors the first fields of MSCustomer, but has sFedTaxID instead of a salesperson and
        /// tax group, and no Billing address set.
        /// </summary>
        public string sSupplierId { get; set; }
        public string sCompanyName { get; set; }
        public string sAddress1 { get; set; }
        public string sAddress2 { get; set; }
        public string sCity { get; set; }
        public string sZipCode { get; set; }
        public string sCountry { get; set; }
        public string sState { get; set; }
        public string sAttention { get; set; }
        public string sSearchBy { get; set; }
        public string sPhone { get; set; }
        public string sOtherPhone { get; set; }
        public string sFax { get; set; }
        public string sEmail { get; set; }
        public string sTypeofSupplier { get; set; }
        public string sDefaultPaymentTerm { get; set; }
        public string sComments { get; set; }
        public string sFedTaxID { get; set; }
        /// <summary>
        /// Defaults to 0, and bActive to false, unless set.
        /// </summary>
        public double dCreditLimit { get; set; }
        public bool bActive { get; set; }
    }
}
