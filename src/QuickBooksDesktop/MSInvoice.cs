/*
 * Invoice header kept as a property bag: parties as MSCustomer objects, totals as doubles, and
 * lists of MSInvoiceLineItem lines and MSTaxLine taxes. Nothing here computes or checks dSubTotal,
 * dTax or dTotalAmount against the lines, so any consistency depends on whoever fills the object.
 */
using System;
using System.Collections.Generic;

namespace QuickBooksDesktop
{
    internal class MSInvoice
    {
        public string sInvoiceNumber { get; set; }
        public string sType { get; set; }
        /// <summary>
        /// These plain strings sit beside the CustomerBillTo and CustomerShipTo objects, and the
        /// class keeps the two independently.
        /// </summary>
        public string sBillTo { get; set; }
        public string sShipTo { get; set; }
        public MSCustomer CustomerBillTo { get; set; }
        public MSCustomer CustomerShipTo { get; set; }
        public string sCustomerPO { get; set; }
        public string sPaymentTerms { get; set; }
        public string sSalesman { get; set; }
        public DateTime dtmDate { get; set; }
        public DateTime dtmDueDate { get; set; }
        public double dSubTotal { get; set; }
        public double dTax { get; set; }
        public double dDiscount { get; set; }
        public double dOC { get; set; }
        public double dTotalAmount { get; set; }
        public int iTransactionTypeID { get; set; }
        public string sGroupType { get; set; }
        public int iSEID { get; set; }
        public int iSECID { get; set; }
        public string sComments { get; set; }
        public string sCustomerMsg { get; set; }
        public string sLabourRateID { get; set; }
        public string sTravelRateID { get; set; }
        /// <summary>
        /// Has an l prefix but is typed int, as lSEMID is on the line class.
        /// </summary>
        public int lConsolidatedID { get; set; }
        public List<MSInvoiceLineItem> lineItems { get; set; }
        public List<MSTaxLine> lineTaxes { get; set; }
        public bool hasItems { get; set; }
        public bool hasExpenses { get; set; }
        public string sIdentifier { get; set; }
        public string sAccntRev { get; set; }
        public string sAccntExpRev { get; set; }
        public string sAccntExpenseExp { get; set; }
    }
}
