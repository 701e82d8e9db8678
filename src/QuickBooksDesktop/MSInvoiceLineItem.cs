/*
 * One invoice line with pricing, cost, account, tax and warehouse fields; an MSInvoice holds these
 * in lineItems, and each line carries its own tax list.
 */
using System.Collections.Generic;

namespace QuickBooksDesktop
{
    internal class MSInvoiceLineItem
    {
        public int iLineNumber { get; set; }
        public double dQS { get; set; }
        public string sItem { get; set; }
        /// <summary>
        /// sItemFormatted and sNewItemDescription are separate strings from sItem and sDescription;
        /// nothing here derives one from the other.
        /// </summary>
        public string sItemFormatted { get; set; }
        public string sDescription { get; set; }
        public string sNewItemDescription { get; set; }
        public double dTax { get; set; }
        public TransactionLineTypeEnum iLineType { get; set; }
        public double dPrice { get; set; }
        public double dCost { get; set; }
        public int lLabourRateID { get; set; }
        public int lSEMID { get; set; }
        public double dLineTotal { get; set; }
        public int lCategoryID { get; set; }
        public double dPeriodCharge { get; set; }
        public double dMeterCharge { get; set; }
        public string sAccountRevenue { get; set; }
        public string sAccountExpense { get; set; }
        public string SalesTaxCodeRef { get; set; }
        public int iAccountType { get; set; }
        public bool bInventoryItem { get; set; }
        public int iInventoryItemType { get; set; }
        public string sSupplierPartNumber { get; set; }
        public string sRateID { get; set; }
        /// <summary>
        /// Optional link to a full MSItem record, null unless set; bInventoryItem and
        /// iInventoryItemType are stored separately and are not kept in step with it.
        /// </summary>
        public MSItem inventoryItem { get; set; }
        public string sWarehouse { get; set; }
        /// <summary>
        /// Independent of iLineNumber; both ints default to 0.
        /// </summary>
        public int iSortOrder { get; set; }
        public List<MSTaxLine> lineTaxes { get; set; }
        public string sConsolidatedInvoiceNumber { get; set; }
        public bool bOverrideItemAccountRef { get; set; }
        public string sOverrideAccount { get; set; }
    }
}
