/*
 * One tax entry with amount, rate and grouping ids, used in the tax lists of documents and their
 * lines.
 */
namespace QuickBooksDesktop
{
    internal class MSTaxLine
    {
        public int iLineNumber { get; set; }
        public int iTaxID { get; set; }
        public string sTaxName { get; set; }
        public double dTax { get; set; }
        public double dTaxRate { get; set; }
        public int iTaxGroupID { get; set; }
        public int iSortOrder { get; set; }
    }
}
