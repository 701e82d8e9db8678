/*
 * Purchase order header kept as properties: the supplier as an MSSupplier object next to its
 * sSupplierID string, dates, totals, and lists of MSPOLineItem lines and MSTaxLine taxes. No
 * method computes dTotalAmount from the other amounts, so whoever fills the object sets each one.
 */
using System;
using System.Collections.Generic;

namespace QuickBooksDesktop
{
    internal class MSPurchaseOrder
    {
        public string sPONumber { get; set; }
        public string sSupplierID { get; set; }
        public bool bNewFixedItems { get; set; }
        public MSSupplier Supplier { get; set; }
        /// <summary>
        /// Shares many field names with MSInvoice, such as sCustomerPO and sLabourRateID, but the
        /// two classes have no common base type.
        /// </summary>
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
        public List<MSPOLineItem> lineItems { get; set; }
        public List<MSTaxLine> lineTaxes { get; set; }
        public bool hasItems { get; set; }
        public bool hasExpenses { get; set; }
        public string sIdentifier { get; set; }
        /// <summary>
        /// Five account strings sit at header level, apart from the per-line sAccountRevenue and
        /// sAccountAsset on MSPOLineItem.
        /// </summary>
        public string sAccntRev { get; set; }
        public string sAccntCOGS { get; set; }
        public string sAccntAsset { get; set; }
        public string sAccntExpRev { get; set; }
        public string sAccntExpenseExp { get; set; }
    }
}
