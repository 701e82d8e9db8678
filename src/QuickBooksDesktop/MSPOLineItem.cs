/*
 * One purchase order line with quantity ordered, cost, item, account, serial number and unit
 * fields; an MSPurchaseOrder collects these in lineItems.
 */
using System.Collections.Generic;

namespace QuickBooksDesktop
{
    internal class MSPOLineItem
    {
        public int iLineNumber { get; set; }
        public double dQtyOrdered { get; set; }
        public string sItem { get; set; }
        public string sDescription { get; set; }
        public string sNewItemDescription { get; set; }
        public double dTax { get; set; }
        /// <summary>
        /// Lines here carry dCost but no price field, unlike the invoice and credit lines.
        /// </summary>
        public double dCost { get; set; }
        public double dLineTotal { get; set; }
        public int iInventoryItemType { get; set; }
        public int lCategoryID { get; set; }
        public string sAccountRevenue { get; set; }
        public string sAccountAsset { get; set; }
        public int iAccountType { get; set; }
        public TransactionLineTypeEnum iLineType { get; set; }
        public string sItemFormatted { get; set; }
        /// <summary>
        /// Optional MSItem reference, null unless assigned, held alongside the line's own
        /// description and item type fields.
        /// </summary>
        public MSItem inventoryItem { get; set; }
        public string sWarehouse { get; set; }
        public int iSortOrder { get; set; }
        public string SalesTaxCodeRef { get; set; }
        /// <summary>
        /// Starts null like the other lists.
        /// </summary>
        public List<MSTaxLine> lineTaxes { get; set; }
        public string sSerialNumber { get; set; }
        public string sUnitID { get; set; }
        public bool bOverrideItemAccountRef { get; set; }
        public string sOverrideAccount { get; set; }
    }
}
