/*
 * Tests how invoices are exported into a test company. Each test seeds database rows through
 * TestCompany.Start, sometimes with a preference assignment. It then calls QB.createInvoice or
 * QB.createConsolidatedInvoice and reads the company back as XML from TestCompany.Finish.
 * Assertions compare the transaction lines flattened by Lines, single fields read with
 * TestCompany.Value, and database flags queried with TestCompany.Scalar. Every test calls Start
 * before any export and Finish after the last one. The purchase and credit tests also reuse Lines.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace QuickBooksDesktop.Tests
{
    public class InvoiceJobTests
    {
        // INV1 a service invoice (labor, travel, a part, an other charge, an expense), INV2 a sales invoice
        // with a line discount, INV3 a period billing invoice
        internal const string INVOICES = @"
INSERT INTO tblTaxList (TaxCode, TaxRate) VALUES ('NYS', 0.04), ('ALB', 0.04);
INSERT INTO tblTaxCategoryCode VALUES (1, 1);
INSERT INTO tblCustomers (CustomerID, CompanyName, Address1, City, State, ZipCode, Country, TaxGroupID, strDefaultPaymentTerm, CreditLimit, strSalesperson)
VALUES ('C100', 'Acme Corp', '1 Main St', 'Albany', 'NY', '12207', 'USA', 1, 'Net 30', 5000, 'John Smith');
INSERT INTO tblSuppliers (SupplierID, SupplierName) VALUES ('S100', 'Parts Supply Co');
INSERT INTO tblCategory VALUES (1, 'Parts');
INSERT INTO tblInventory (ItemNumber, Description, CategoryID, SupplierID, Cost, Retail, iItemType, lngTaxCategoryID) VALUES ('TONER-1', 'Black toner', 1, 'S100', 60, 120, 0, 1);
INSERT INTO tblInventoryStockProf VALUES ('TONER-1', 'MAIN', 0);
INSERT INTO tblAccounting_Accounts (AccountNumber, Type, AccountType, ID) VALUES ('Labor Income', 'LR', 'STD', NULL), ('Travel Income', 'TR', 'STD', NULL),
 ('Reimbursed Expenses', 'ER', '', 1), ('Contract Income', 'N', 'Period Billing Revenue', NULL);
INSERT INTO tblQBItems VALUES ('Labor (STD)', 'Labor STD', 'Standard labor'), ('Travel (STD)', 'Travel STD', 'Standard travel'), ('Other Charge', 'Misc Charge', 'Misc'),
 ('Discount for Invoice', 'Invoice Discount', 'Discount'), ('Subtotal', 'Subtotal', 'Subtotal'), ('Contract Billing', 'Contract Billing', 'Contract charges');
INSERT INTO tblExpenseTypes VALUES (1, 'Parking', 'Parking fees');
INSERT INTO tblRequester VALUES (1, 'Pat', 'Jones');
INSERT INTO tblServiceRequest VALUES (1, 1);
INSERT INTO tblInvoice (strInvoiceNumber, strType, dtmDate, strBillTo, strShipTo, strPaymentTerms, strSalesman, memComments, dblSubtotal, dblOC, dblExpense, dblTax) VALUES
 ('INV1', 'SB', '2026-11-02', 'C100', 'C100', 'Net 30', 'John Smith', 'Repair', 330, 15, 10, 17),
 ('INV2', 'SI', '2026-11-03', 'C100', 'C100', 'Net 30', '', '', 240, 0, 0, 9.6),
 ('INV3', 'PB', '2026-11-04', 'C100', 'C100', 'Net 30', '', '', 300, 0, 0, 24);
INSERT INTO tblServiceTask VALUES ('T1', 1, 'INV1', 'Cleaned rollers', '2026-11-01', 'STD', 'STD');
INSERT INTO tblInvoiceLineItem (lngLineNumber, strInvoiceNumber, strItemNumber, strDescription, dblQS, dblPrice, dblTax, iLineType) VALUES
 (1, 'INV1', NULL, 'Total Labor : 2.00 hours', 2, 85, 6.8, 1), (2, 'INV1', NULL, 'Total Travel : 1.00 hours', 1, 40, 0, 2),
 (3, 'INV1', 'TONER-1', 'Toner', 1, 120, 9.6, 3), (4, 'INV2', 'TONER-1', 'Toner', 2, 120, 9.6, 3), (6, 'INV3', NULL, 'Period Charge November', 1, 300, 24, 4);
INSERT INTO tblInvoiceLineItemDetail (lngLineNumber, dblQuantity, dblPrice) VALUES (1, 2, 85), (2, 1, 40), (3, 1, 120), (4, 2, 120), (6, 1, 300);
INSERT INTO tblInvoiceLineItemDiscount (lngLineNumber, strDescription, dblRate) VALUES (4, 'Loyalty', 0.10);
INSERT INTO tblInvoiceLineItemTaxDetail (lngLineNumber, lngTaxID, strTaxName, dblTax, dblTaxRate) VALUES
 (1, 1, 'NYS', 3.4, 0.04), (1, 2, 'ALB', 3.4, 0.04), (3, 1, 'NYS', 4.8, 0.04), (3, 2, 'ALB', 4.8, 0.04), (4, 1, 'NYS', 9.6, 0.04), (6, 1, 'NYS', 24, 0.04);
INSERT INTO tblInvoiceOC VALUES (1, 'INV1', 'Shipping', 15);
INSERT INTO tblInvoiceOCTaxDetail VALUES (1, 1, 'NYS', 0.6, 0.04);
INSERT INTO tblInvoiceExpenses VALUES (1, 'INV1', 1, 'Parking downtown', 10, 8);";

        // each line of an invoice as "item|quantity|amount|tax code"
        internal static string[] Lines(XElement transaction)
        {
            // Takes every element whose name ends in LineAdd, skipping any name that starts with
            // OR, and joins four fields per line in document order. An absent field stays empty,
            // so a subtotal reads "Subtotal|||" and a tax line has only its name and amount.
            return transaction.Descendants().Where(e => e.Name.LocalName.EndsWith("LineAdd") && !e.Name.LocalName.StartsWith("OR"))
                .Select(l => string.Join("|", TestCompany.Value(l, "ItemRef/FullName"), TestCompany.Value(l, "Quantity"), TestCompany.Value(l, "Amount"), TestCompany.Value(l, "SalesTaxCodeRef/FullName")))
                .ToArray();
        }

        private static XElement Invoice(XElement company, string sNumber)
        {
            // Single fails the test if no invoice, or more than one, carries that reference
            // number.
            return company.Elements("Invoice").Single(i => TestCompany.Value(i, "RefNumber") == sNumber);
        }

        [Fact]
        public void CreateInvoice_ServiceInvoice_AddsLinesTaxLinesAndCustomerMessage_AndListsIt()
        {
            // The customer-message flag is static state seen by every test, so it is switched on
            // only around this export and cleared again right after Finish.
            Program.bExportCustomerMsg = true;
            TestCompany.Start(INVOICES, "bGeneratePDF=1");
            Assert.True(QB.createInvoice("INV1", 1000));
            XElement company = TestCompany.Finish();
            Program.bExportCustomerMsg = false;

            XElement invoice = Invoice(company, "INV1");
            // Traced from the seed: labor is 2 hours × 85 = 170, taxed. Travel is 1 × 40 with no
            // tax, so NON. Then come the 120 toner, the 15 shipping charge with no quantity, the
            // 10 parking expense under its expense type's name, and a subtotal. Last are one tax
            // line per code: NYS is 3.4 + 4.8 + 0.6 = 8.8, and ALB is 3.4 + 4.8 = 8.2.
            Assert.Equal(new[] { "Labor STD|2|170|TAX", "Travel STD|1|40|NON", "TONER-1|1|120|TAX", "Misc Charge||15|TAX", "Parking|1|10|NON", "Subtotal|||", "NYS||8.8|", "ALB||8.2|" }, Lines(invoice));
            Assert.Equal("C100", TestCompany.Value(invoice, "CustomerRef/FullName"));
            // Net 30 terms put the due date 30 days after the invoice date.
            Assert.Equal("2026-12-02", TestCompany.Value(invoice, "DueDate"));
            // The sales rep is referenced by the initials of the invoice's salesman name.
            Assert.Equal("JS", TestCompany.Value(invoice, "SalesRepRef/FullName"));
            // With the flag set, the message begins with the task number from tblServiceTask, and
            // exactly one CustomerMsg entry is added for it.
            Assert.StartsWith("T1 - ", TestCompany.Value(invoice, "CustomerMsgRef/FullName"));
            Assert.NotNull(company.Elements("CustomerMsg").SingleOrDefault());
            // The labor item takes the income account seeded with type LR and description STD,
            // which matches the task's labor rate.
            Assert.Equal("Labor Income", TestCompany.Value(company.Elements("ItemService").First(), "ORSalesPurchase/SalesOrPurchase/AccountRef/FullName"));
            // The source invoice is marked exported, and its number and type are recorded in the
            // document selection table.
            Assert.Equal("1", TestCompany.Scalar("SELECT ysnExported FROM tblInvoice WHERE strInvoiceNumber = 'INV1'"));
            Assert.Equal("SB", TestCompany.Scalar("SELECT strType FROM ztblDocumentSelectQBD WHERE DocumentNumber = 'INV1'"));
        }

        [Fact]
        public void CreateInvoice_SalesAndPeriodBillingInvoices_AddDiscountAndContractBillingLines()
        {
            TestCompany.Start(INVOICES);
            Assert.True(QB.createInvoice("INV2", 1000));
            Assert.True(QB.createInvoice("INV3", 1000));
            XElement company = TestCompany.Finish();

            // A 10% line discount on 2 × 120 = 240 becomes its own -24 discount line, taxed like
            // the line it reduces. The tax line keeps the seeded 9.6.
            Assert.Equal(new[] { "TONER-1|2|240|TAX", "Invoice Discount||-24|TAX", "Subtotal|||", "NYS||9.6|" }, Lines(Invoice(company, "INV2")));
            // No seeded account row holds "Discounts Given".
            Assert.Equal("Discounts Given", TestCompany.Value(company.Element("ItemDiscount"), "AccountRef/FullName"));
            // The period charge, line type 4, is billed once under the Contract Billing item.
            Assert.Equal(new[] { "Contract Billing|1|300|TAX", "Subtotal|||", "NYS||24|" }, Lines(Invoice(company, "INV3")));
        }

        [Fact]
        public void CreateInvoice_MultiSubtotalPreference_PutsTaxLinesAfterEachLine()
        {
            // This is the same invoice as the previous test. The only expected difference is a
            // second subtotal after the tax line.
            TestCompany.Start(INVOICES, "ysnMultiSubtotalSales=1");
            Assert.True(QB.createInvoice("INV2", 1000));
            XElement company = TestCompany.Finish();

            Assert.Equal(new[] { "TONER-1|2|240|TAX", "Invoice Discount||-24|TAX", "Subtotal|||", "NYS||9.6|", "Subtotal|||" }, Lines(Invoice(company, "INV2")));
        }

        [Fact]
        public void CreateInvoice_UnknownNumber_FailsAndAddsNothing()
        {
            TestCompany.Start(INVOICES);
            // A number with no invoice row makes the export return false, and Finish shows that no
            // invoice was added.
            Assert.False(QB.createInvoice("INV404", 1000));
            Assert.Empty(TestCompany.Finish().Elements("Invoice"));
        }

        [Fact]
        public void CreateInvoice_SerializedLinesOfInstall3775_AddTheItemWithItsAccountsAndTaxTheDiscount()
        {
            // Adds a Canadian-package invoice whose toner line is serialized into two detail rows
            // with their own serial numbers. It also has a fixed 24 discount amount instead of a
            // rate, and a GST account of type ZT.
            TestCompany.Start(INVOICES + @"
INSERT INTO tblAccounting_Accounts (AccountNumber, Type, AccountType, ID) VALUES ('GST', 'ZT', '', NULL);
INSERT INTO tblInvoice (strInvoiceNumber, strType, dtmDate, strBillTo, strShipTo, strPaymentTerms, dblSubtotal, dblTax) VALUES ('INV5', 'I', '2026-11-06', 'C100', 'C100', 'Net 30', 240, 9.6);
INSERT INTO tblInvoiceLineItem (lngLineNumber, strInvoiceNumber, strItemNumber, strDescription, dblQS, dblPrice, dblTax, iLineType, ysnSerialized) VALUES (8, 'INV5', 'TONER-1', 'Toner', 2, 120, 9.6, 3, 1);
INSERT INTO tblInvoiceLineItemDetail (lngLineNumber, dblQuantity, dblPrice, strSerialNumber) VALUES (8, 1, 120, 'SN1'), (8, 1, 120, 'SN2');
INSERT INTO tblInvoiceLineItemDiscount (lngLineNumber, strDescription, dblAmount) VALUES (8, 'Loyalty', 24);", "strPackage='QuickBooks CAN'");
            Assert.True(QB.createInvoice("INV5", 3775));
            XElement company = TestCompany.Finish();

            // The serialized line splits into one line per detail row, each quantity 1 at 120. The
            // discount line is taxed with the GST code. Take(3) leaves the later subtotal and tax
            // lines unchecked.
            Assert.Equal(new[] { "TONER-1|1|120|TAX", "TONER-1|1|120|TAX", "Invoice Discount||-24|GST" }, Lines(Invoice(company, "INV5")).Take(3));
            // Exporting the line also adds the inventory item, and all three of its accounts begin
            // with its category name.
            XElement item = company.Elements("ItemInventory").Single();
            Assert.Equal("Parts Cost", TestCompany.Value(item, "COGSAccountRef/FullName"));
            Assert.Equal("Parts Inventory", TestCompany.Value(item, "AssetAccountRef/FullName"));
            Assert.Equal("Parts Sales", TestCompany.Value(item, "IncomeAccountRef/FullName"));
        }

        [Fact]
        public void CreateInvoice_PeriodBillingByModelWithoutAccessories_BillsTheLineOnce()
        {
            // Ties INV3 to equipment whose model row gives a category and a model name. The item
            // and the MR income account are seeded under names built from those two parts, and the
            // preference selects account export type 2.
            TestCompany.Start(INVOICES + @"
INSERT INTO tblMCMN VALUES (1, 'Copier', 'X100');
INSERT INTO tblServiceEquipment (lngSEID, lngCategoryID, lngMCMNID) VALUES (1, 1, 1);
INSERT INTO tblServiceEquipmentContract (lngSECID, lngSEID) VALUES (10, 1);
UPDATE tblInvoice SET lngSECID = 10, lngSEID = 1 WHERE strInvoiceNumber = 'INV3';
INSERT INTO tblQBItems VALUES ('MCMN (Copier / X100)', 'Copier X100', 'Copier charges');
INSERT INTO tblAccounting_Accounts (AccountNumber, Type, AccountType, ID) VALUES ('Copier Income', 'MR', 'Copier / X100', NULL);", "iAccountExportType=2");
            Assert.True(QB.createInvoice("INV3", 1000));
            XElement company = TestCompany.Finish();

            // The 300 charge appears exactly once under the model's item and keeps its NYS tax of
            // 24.
            Assert.Equal(new[] { "Copier X100|1|300|TAX", "Subtotal|||", "NYS||24|" }, Lines(Invoice(company, "INV3")));
            Assert.Equal("Copier Income", TestCompany.Value(company.Element("ItemService"), "ORSalesPurchase/SalesOrPurchase/AccountRef/FullName"));
        }

        [Fact]
        public void CreateConsolidatedInvoice_AddsOneInvoiceWithTheLinesOfEachInvoice_AndFlagsThem()
        {
            // Seeds a consolidated header numbered 500 that covers INV1 and a new INV4 with one
            // labor hour. Both invoices point to it through lngConsolidateID.
            TestCompany.Start(INVOICES + @"
INSERT INTO tblInvoiceConsolidated VALUES (500, 'CON500', '2026-11-30', 'PO-9', 'November calls');
INSERT INTO tblInvoice (strInvoiceNumber, strType, dtmDate, strBillTo, strShipTo, strPaymentTerms, lngConsolidateID) VALUES ('INV4', 'SB', '2026-11-20', 'C100', 'C100', 'Net 30', 500);
INSERT INTO tblInvoiceConsolidatedDetail VALUES (500, 'INV1'), (500, 'INV4');
UPDATE tblInvoice SET lngConsolidateID = 500 WHERE strInvoiceNumber = 'INV1';
INSERT INTO tblServiceTask VALUES ('T4', 1, 'INV4', '', '2026-11-20', 'STD', 'STD');
INSERT INTO tblInvoiceLineItem (lngLineNumber, strInvoiceNumber, strDescription, dblQS, dblPrice, dblTax, iLineType) VALUES (7, 'INV4', 'Total Labor : 1.00 hours', 1, 85, 3.4, 1);
INSERT INTO tblInvoiceLineItemDetail (lngLineNumber, dblQuantity, dblPrice) VALUES (7, 1, 85);
INSERT INTO tblInvoiceLineItemTaxDetail (lngLineNumber, lngTaxID, strTaxName, dblTax, dblTaxRate) VALUES (7, 1, 'NYS', 3.4, 0.04);");
            Assert.True(QB.createConsolidatedInvoice("CON500", 1000));
            XElement company = TestCompany.Finish();

            // Only one invoice is added. Its number, date, PO number and memo come from the
            // consolidated header, not from either member invoice.
            XElement invoice = company.Elements("Invoice").Single();
            Assert.Equal("CON500", TestCompany.Value(invoice, "RefNumber"));
            Assert.Equal("2026-11-30", TestCompany.Value(invoice, "TxnDate"));
            Assert.Equal("PO-9", TestCompany.Value(invoice, "PONumber"));
            Assert.Equal("November calls", TestCompany.Value(invoice, "Memo"));
            // INV1's five lines are followed by INV4's labor, 1 × 85. The tax lines come once,
            // after all of them: NYS becomes 8.8 + 3.4 = 12.2, while ALB stays 8.2 because INV4
            // has no ALB detail.
            Assert.Equal(new[] { "Labor STD|2|170|TAX", "Travel STD|1|40|NON", "TONER-1|1|120|TAX", "Misc Charge||15|TAX", "Parking|1|10|NON", "Labor STD|1|85|TAX", "Subtotal|||", "NYS||12.2|", "ALB||8.2|" }, Lines(invoice));
            // ElementAt(5) is the sixth Desc, the INV4 labor line, and its description ends by
            // naming its source invoice and task.
            Assert.EndsWith("(Invoice#INV4 Task#T4)", invoice.Descendants("Desc").ElementAt(5).Value);
            // Both member invoices are flagged exported, which gives a count of 2.
            Assert.Equal("2", TestCompany.Scalar("SELECT COUNT(*) FROM tblInvoice WHERE lngConsolidateID = 500 AND ysnExported = 1"));
        }

        [Fact]
        public void GetAccount_PicksByTypeIdOrDescription_AndFallsBackToSuspense()
        {
            TestCompany.Start(INVOICES);
            // Type R with ID 1 yields "Parts Sales", which matches category 1's name; no seeded
            // account row holds it.
            Assert.Equal("Parts Sales", DB.getAccount("R", "1", ""));
            Assert.Equal("Labor Income", DB.getAccount("LR", "", "STD"));
            // Here the second argument matches the AccountType column of the seeded "Contract
            // Income" row.
            Assert.Equal("Contract Income", DB.getAccount("N", "Period Billing Revenue", ""));
            // No category 2 exists, so the lookup falls back to "Suspense".
            Assert.Equal("Suspense", DB.getAccount("R", "2", ""));
            TestCompany.Finish();
        }
    }
}
