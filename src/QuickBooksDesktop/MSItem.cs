/*
 * Describes one inventory item with cost, price, stock, account and tax fields held as settable
 * properties; invoice and purchase order lines can reference it through their inventoryItem
 * property.
 */
namespace QuickBooksDesktop
{
    internal class MSItem
    {
        public string sItem { get; set; }
        public string sDescription { get; set; }
        public double dCost { get; set; }
        public double dPrice { get; set; }
        public double dQIS { get; set; }
        public double dReorderPoint { get; set; }
        public string sAccountRevenue { get; set; }
        /// <summary>
        /// Each item keeps three account names, for revenue, asset and COGS, the same kinds
        /// MSPurchaseOrder also carries at header level.
        /// </summary>
        public string sAccountAsset { get; set; }
        public string sAccountCOGS { get; set; }
        public int iInventoryItemType { get; set; }
        public int iCategoryID { get; set; }
        public int iTaxCategoryID { get; set; }
        public string sSupplierPartNumber { get; set; }
        public bool bPrefix { get; set; }
        public bool bSerialized { get; set; }
        public string sTaxCode { get; set; }
        public string sCategoryName { get; set; }
        public string sSupplierSearchBy { get; set; }
        public string sItemFormatted { get; set; }
    }
}
