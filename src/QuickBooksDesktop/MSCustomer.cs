/*
 * Carries customer data as settable properties only; MSInvoice and MSCreditMemo use it for their
 * bill-to and ship-to parties.
 */
namespace QuickBooksDesktop
{
    internal class MSCustomer
    {
        public string sCustomerId { get; set; }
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
        public string sTypeofCustomer { get; set; }
        public string sDefaultPaymentTerm { get; set; }
        public string sComments { get; set; }
        public string sSalesperson { get; set; }
        public string sTaxGroup { get; set; }
        /// <summary>
        /// Defaults to 0 when never set, just as bActive defaults to false, so an unfilled customer
        /// reads as inactive with no limit value.
        /// </summary>
        public double dCreditLimit { get; set; }
        public bool bActive { get; set; }

        /// <summary>
        /// A second set of address and identity fields with a Billing prefix sits beside the plain
        /// ones; the class neither links nor copies values between the two sets.
        /// </summary>
        public string sBillingAddress1 { get; set; }
        public string sBillingAddress2 { get; set; }
        public string sBillingCity { get; set; }
        public string sBillingZipCode { get; set; }
        public string sBillingCountry { get; set; }
        public string sBillingState { get; set; }
        public string sBillingCustomerId { get; set; }
        public string sBillingCustomerName { get; set; }
        public string sBillingSearchBy { get; set; }
    }
}
