/*
 * Tests how purchase orders and credit memos are exported from the ROWS seed of one supplier, one
 * toner item, PO1 and CM1. Each test exports with QB.createPO or QB.createCreditMemo and inspects
 * the XML from Finish, flattening lines with InvoiceJobTests.Lines.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace QuickBooksDesktop.Tests
{
    public class PurchaseAndCreditJobTests
    {
        private const string ROWS = @"
INSERT INTO tblTaxList (TaxCode, TaxRate) VALUES ('NYS', 0.04);
INSERT INTO tblSuppliers (SupplierID, SupplierName, City, lngTaxGroupID) VALUES ('S100', 'Parts Supply Co', 'Buffalo', 1);
INSERT INTO tblCategory VALUES (1, 'Parts');
INSERT INTO tblInventory (ItemNumber, Description, CategoryID, SupplierID, Cost, Retail, dblQIS, iItemType) VALUES ('TONER-1', 'Black toner', 1, 'S100', 60, 120, 25, 0);
INSERT INTO tblInventoryStockProf VALUES ('TONER-1', 'MAIN', 0);
INSERT INTO tblAccounting_Accounts (AccountNumber, Type, AccountType, ID) VALUES ('Sales Tax Paid', 'T', 'Tax Paid', 1);
INSERT INTO tblQBItems VALUES ('Other Charge for PO', 'PO Charge', 'PO charge'), ('Discount for PO', 'PO Discount', 'PO discount'),
 ('Other Charge', 'Misc Charge', 'Misc'), ('Subtotal', 'Subtotal', 'Subtotal');
INSERT INTO tblPO (strPONumber, strSupplierID, dtmDate, strPaymentTerms, dblSubtotal, dblOC, dblDiscount, dblTax) VALUES ('PO1', 'S100', '2026-11-05', 'Net 30', 600, 25, 30, 1);
INSERT INTO tblPOLineItem VALUES (1, 'PO1', 'TONER-1', 'Toner', 10, 60, 0);
INSERT INTO tblPOLineItemDiscount VALUES (1, 'Volume', 0.05);
INSERT INTO tblPOOC VALUES (1, 'PO1', 'Freight', 25);
INSERT INTO tblPOOCTaxDetail VALUES (1, 1, 'NYS', 1, 0.04);
INSERT INTO tblCustomers (CustomerID, CompanyName, City) VALUES ('C100', 'Acme Corp', 'Albany'), ('C200', 'Beta LLC', 'Troy');
INSERT INTO Salesman VALUES (1, 'John Smith');
INSERT INTO tblCreditMemo (strCreditNumber, dtmDate, lShipToID, lBillToID, lngSalesmanKeyID, memComments, dblSubtotal, dblTax) VALUES ('CM1', '2026-11-12', 1, 2, 1, 'Returned', 130, 4.8);
INSERT INTO tblCreditMemoLineItem VALUES (1, 'CM1', 'TONER-1', 'Toner', 1, 120, 4.8, 0), (2, 'CM1', NULL, 'Restocking credit', 1, 10, 0, 1), (3, 'CM1', 'TONER-1', 'Not returned', 0, 120, 0, 0);
INSERT INTO tblCreditMemoLineItemTaxDetail VALUES (1, 1, 'NYS', 4.8, 0.04);";

        [Fact]
        public void CreatePO_AddsVendorItemsLinesDiscountChargeAndTax_ThenItemReceiptLinkedToIt()
        {
            TestCompany.Start(ROWS, "bPOItemReceipt=1");
            Assert.True(QB.createPO("PO1", 1000));
            // An unknown PO returns false and adds no second order, as Single below confirms.
            Assert.False(QB.createPO("PO404", 1000));
            XElement company = TestCompany.Finish();

            XElement po = company.Elements("PurchaseOrder").Single();
            Assert.Equal("S100", TestCompany.Value(po, "VendorRef/FullName"));
            Assert.Equal("2026-12-05", TestCompany.Value(po, "DueDate"));
            // Traced from the seed: 10 × 60 = 600, untaxed. A 5% volume discount gives -30. The 25
            // freight charge is taxed, and its tax of 1 lands on the seeded account of type T.
            Assert.Equal(new[] { "TONER-1|10|600|NON", "PO Discount|1|-30|", "PO Charge|1|25|TAX", "Sales Tax Paid|1|1|" }, InvoiceJobTests.Lines(po));
            // The expected 15 equals the 25 in stock less the 10 ordered.
            Assert.Equal("15", TestCompany.Value(company.Element("ItemInventory"), "QuantityOnHand"));
            Assert.NotNull(company.Element("Vendor"));
            XElement receipt = company.Elements("ItemReceipt").Single();
            // With item receipts switched on, a receipt is added that links to the order's
            // transaction ID.
            Assert.Equal(TestCompany.Value(po, "TxnID"), TestCompany.Value(receipt, "LinkToTxnIDList/Value"));
            Assert.Equal("1", TestCompany.Scalar("SELECT ysnExported FROM tblPO WHERE strPONumber = 'PO1'"));
        }

        [Fact]
        public void CreatePO_WithoutPaymentTerm_IsDueOnItsDate()
        {
            TestCompany.Start(ROWS + @"
INSERT INTO tblPO (strPONumber, strSupplierID, dtmDate, dblSubtotal) VALUES ('PO2', 'S100', '2026-11-06', 60);
INSERT INTO tblPOLineItem VALUES (2, 'PO2', 'TONER-1', 'Toner', 1, 60, 0);");
            // PO2 is exported first so that First picks it. With no payment term it gets no terms
            // reference and is due on its own date.
            Assert.True(QB.createPO("PO2", 1000));
            Assert.True(QB.createPO("PO1", 1000));
            XElement company = TestCompany.Finish();

            XElement po = company.Elements("PurchaseOrder").First();
            Assert.Equal("PO2", TestCompany.Value(po, "RefNumber"));
            Assert.Equal("2026-11-06", TestCompany.Value(po, "DueDate"));
            Assert.Null(po.Element("TermsRef"));
        }

        [Fact]
        public void CreateCreditMemo_OlderQBFCVersion_AddsOtherChargeItemWhoseNameIsPartOfAnExistingOne()
        {
            // Renames the PO charge item to "Misc Charge 2". The credit memo's "Misc Charge" is
            // then a prefix of an item the PO already added under SDK version 12.
            TestCompany.Start(ROWS + "UPDATE tblQBItems SET sName = 'Misc Charge 2' WHERE sItemType = 'Other Charge for PO';", "lngQBFCVersion=12");
            Assert.True(QB.createPO("PO1", 1000));
            Assert.True(QB.createCreditMemo("CM1", 1000));
            XElement company = TestCompany.Finish();

            Assert.Contains("Misc Charge", company.Elements("ItemOtherCharge").Select(i => TestCompany.Value(i, "Name")));
        }

        [Fact]
        public void CreateCreditMemo_AddsReturnedLinesOtherChargeAndTaxLinesForTheBillToCustomer()
        {
            TestCompany.Start(ROWS);
            Assert.True(QB.createCreditMemo("CM1", 1000));
            XElement company = TestCompany.Finish();

            XElement memo = company.Elements("CreditMemo").Single();
            // CM1's bill-to ID is 2 and its ship-to ID is 1, and the expected customer C200 is the
            // bill-to.
            Assert.Equal("C200", TestCompany.Value(memo, "CustomerRef/FullName"));
            Assert.Equal("Accounts Receivable", TestCompany.Value(memo, "ARAccountRef/FullName"));
            Assert.Equal("JS", TestCompany.Value(memo, "SalesRepRef/FullName"));
            // The returned toner keeps its 4.8 tax. The restocking credit, line type 1, becomes an
            // untaxed Misc Charge of 10. The quantity-0 line is left out.
            Assert.Equal(new[] { "TONER-1|1|120|TAX", "Misc Charge||10|NON", "Subtotal|||", "NYS||4.8|" }, InvoiceJobTests.Lines(memo));
            // No seeded account row holds "Other Income".
            Assert.Equal("Other Income", TestCompany.Value(company.Element("ItemOtherCharge"), "ORSalesPurchase/SalesOrPurchase/AccountRef/FullName"));
            Assert.Equal("1", TestCompany.Scalar("SELECT ysnExported FROM tblCreditMemo WHERE strCreditNumber = 'CM1'"));
        }
    }
}
