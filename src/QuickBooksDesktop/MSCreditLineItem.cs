/*
 * Holds one credit memo line as a plain property bag with no behaviour; an MSCreditMemo collects
 * these in its lineItems list.
 */
using System.Collections.Generic;

namespace QuickBooksDesktop
{
    internal class MSCreditLineItem
    {
        public int iLineNumber { get; set; }
        public double dQS { get; set; }
        public string sItem { get; set; }
        public string sDescription { get; set; }
        public double dPrice { get; set; }
        public double dTax { get; set; }
        public double dLineTotal { get; set; }
        public string sWarehouse { get; set; }
        public string SalesTaxCodeRef { get; set; }
        public TransactionLineTypeEnum iLineType { get; set; }
        public int iAccountType { get; set; }
        public string sAccountExpense { get; set; }
        public string sAccountRevenue { get; set; }
        /// <summary>
        /// Per-line tax breakdown; like every list in these classes it has no initializer, so it
        /// stays null until a caller assigns one.
        /// </summary>
        public List<MSTaxLine> lineTaxes { get; set; }
        public bool bOverrideItemAccountRef { get; set; }
        public string sOverrideAccount { get; set; }
    }
}
