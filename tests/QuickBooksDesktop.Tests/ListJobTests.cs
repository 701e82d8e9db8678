/*
 * Tests how customers, suppliers and items are exported, and how the company connection is made.
 * Each test seeds rows, calls the QB.create methods, often twice for the same record, and checks
 * the XML from Finish for one entity whose fields come from the seed. A repeated call must return
 * true without adding a duplicate. Preferences passed to Start switch the edition or the SDK
 * version.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace QuickBooksDesktop.Tests
{
    public class ListJobTests
    {
        /// <summary>
        /// C100's bill-to row points at C200, so C100 is billed at C200's address while shipping to
        /// its own.
        /// </summary>
        private const string CUSTOMERS = @"
INSERT INTO tblCustomers (CustomerID, CompanyName, Address1, City, State, ZipCode, Country, strAttention, TypeofCustomer, TaxGroupID, Comments, strDefaultPaymentTerm, Phone, CreditLimit, strSalesperson)
VALUES ('C100', 'Acme Corp', '1 Main St', 'Albany', 'NY', '12207', 'USA', 'Jane Doe', 'Commercial', 1, 'Good payer', 'Net 30', '555-0100', 5000, 'John Q Smith'),
       ('C200', 'Beta LLC', '2 Side St', 'Troy', 'NY', '12180', 'USA', '', '', 1, '', '', '555-0200', 0, '');
INSERT INTO tblBillTo VALUES ('C100', 'C200');";

        [Fact]
        public void CreateCustomer_AddsCustomerWithBillToSalesRepTermsAndTax_ThenFindsIt()
        {
            TestCompany.Start(CUSTOMERS);
            Assert.True(QB.createCustomer("C100", null));
            // The second call finds the customer already present and still returns true; Single
            // below shows that no duplicate was added.
            Assert.True(QB.createCustomer("C100", null));
            XElement company = TestCompany.Finish();

            XElement customer = company.Elements("Customer").Single();
            Assert.Equal("C100", TestCompany.Value(customer, "Name"));
            Assert.Equal("Acme Corp", TestCompany.Value(customer, "CompanyName"));
            // The bill address takes C200 as its first line and C200's city, while the ship
            // address keeps C100's city.
            Assert.Equal("C200", TestCompany.Value(customer, "BillAddress/Addr1"));
            Assert.Equal("Troy", TestCompany.Value(customer, "BillAddress/City"));
            Assert.Equal("Albany", TestCompany.Value(customer, "ShipAddress/City"));
            Assert.Equal("5000", TestCompany.Value(customer, "CreditLimit"));
            // The sales rep is named by the initials of the three-part salesperson name. That full
            // name is also added as the rep's entity and as an employee split into first, middle
            // and last names.
            Assert.Equal("JQS", TestCompany.Value(customer, "SalesRepRef/FullName"));
            Assert.Equal("Commercial", TestCompany.Value(customer, "CustomerTypeRef/FullName"));
            Assert.Equal("Net 30", TestCompany.Value(customer, "TermsRef/FullName"));
            Assert.Equal("NY", TestCompany.Value(customer, "ItemSalesTaxRef/FullName"));
            Assert.Equal("John Q Smith", TestCompany.Value(company.Element("SalesRep"), "SalesRepEntityRef/FullName"));
            Assert.Equal(new[] { "John", "Q", "Smith" }, new[] { "FirstName", "MiddleName", "LastName" }.Select(n => TestCompany.Value(company.Element("Employee"), n)));
            // "Net 30" becomes standard terms due in 30 days, with no discount days element.
            Assert.Equal("30", TestCompany.Value(company.Element("StandardTerms"), "StdDueDays"));
            Assert.Null(company.Element("StandardTerms").Element("StdDiscountDays"));
            Assert.Equal("1", TestCompany.Scalar("SELECT ysnExported FROM tblCustomers WHERE CustomerID = 'C100'"));
        }

        [Fact]
        public void CreateCustomer_CanadianEditionByCompanyName_NamesItByCompanyWithSalesTaxCode()
        {
            // With the Canadian by-company-name package, the customer is named by its company name
            // and taxed through a sales tax code instead of a sales tax item.
            TestCompany.Start(CUSTOMERS, "strPackage='QuickBooks CAN by Company Name'");
            Assert.True(QB.createCustomer("C200", null));
            XElement customer = TestCompany.Finish().Elements("Customer").Single();

            Assert.Equal("Beta LLC", TestCompany.Value(customer, "Name"));
            Assert.Equal("NY", TestCompany.Value(customer, "SalesTaxCodeRef/FullName"));
            Assert.Null(customer.Element("ItemSalesTaxRef"));
        }

        [Fact]
        public void CreateCustomer_NotInDatabase_IsRefusedAndNothingKept()
        {
            TestCompany.Start(CUSTOMERS);
            // An ID with no row returns false and adds nothing.
            Assert.False(QB.createCustomer("K99", null));
            Assert.Empty(TestCompany.Finish().Elements("Customer"));
        }

        [Fact]
        public void CreateConnection_CompanyFileMissing_Fails()
        {
            TestCompany.Start("");
            TestCompany.Finish();
            // The path comes from the accounting preferences loaded by Start. Deleting that file
            // after Finish leaves the connection nothing to open.
            File.Delete(DB.oAccountingPref.sCompanyPath);
            Assert.False(QB.createConnection());
        }

        /// <summary>
        /// TONER-1 (type 0) becomes an inventory item and INSTALL (type 2) a service item. TONER-10
        /// and INSTALL-2 have names that extend those two, for the prefix test. TONER-1 also sets
        /// the category prefix flag and holds 25 in stock.
        /// </summary>
        private const string SUPPLIERS_AND_ITEMS = @"
INSERT INTO tblSuppliers (SupplierID, SupplierName, Address1, City, State, ZipCode, Country, strAttention, TypeofSupplier, FedTaxID, PaymentTerms, Phone, CreditLimit, lngTaxGroupID)
VALUES ('S100', 'Parts Supply Co', '10 Dock Rd', 'Buffalo', 'NY', '14201', 'USA', 'Sam Lee', 'Parts', '12-3456789', 'Net 30', '555-0300', 20000, 1);
INSERT INTO tblTaxList (TaxCode, TaxRate) VALUES ('NYS', 0.04);
INSERT INTO tblTaxCategoryCode VALUES (1, 1);
INSERT INTO tblCategory VALUES (1, 'Parts');
INSERT INTO tblInventory (ItemNumber, Description, CategoryID, SupplierID, SupplierPartNumber, ysnCategoryPrefix, Cost, Retail, dblQIS, iItemType, lngTaxCategoryID)
VALUES ('TONER-1', 'Black toner', 1, 'S100', 'PS-T1', 1, 60, 120, 25, 0, 1), ('INSTALL', 'Installation', 1, 'S100', '', 0, 0, 150, 0, 2, 0),
 ('TONER-10', 'Toner pack', 1, 'S100', '', 1, 500, 900, 2, 0, 1), ('INSTALL-2', 'Second install', 1, 'S100', '', 0, 0, 90, 0, 2, 0);
INSERT INTO tblInventoryStockProf VALUES ('TONER-1', 'MAIN', 5), ('INSTALL', 'MAIN', 0), ('TONER-10', 'MAIN', 0), ('INSTALL-2', 'MAIN', 0);";

        [Fact]
        public void CreateSupplier_AddsVendorWithTypeAndTerms_ThenFindsIt()
        {
            TestCompany.Start(SUPPLIERS_AND_ITEMS);
            Assert.True(QB.createSupplier("S100"));
            // The repeat call returns true but adds no second vendor. The supplier type also
            // becomes its own VendorType entry.
            Assert.True(QB.createSupplier("S100"));
            XElement company = TestCompany.Finish();

            XElement vendor = company.Elements("Vendor").Single();
            Assert.Equal("S100", TestCompany.Value(vendor, "Name"));
            Assert.Equal("Parts Supply Co", TestCompany.Value(vendor, "CompanyName"));
            Assert.Equal("Buffalo", TestCompany.Value(vendor, "VendorAddress/City"));
            Assert.Equal("Parts", TestCompany.Value(vendor, "VendorTypeRef/FullName"));
            Assert.Equal("Net 30", TestCompany.Value(vendor, "TermsRef/FullName"));
            Assert.Equal("12-3456789", TestCompany.Value(vendor, "VendorTaxIdent"));
            Assert.Equal("Parts", TestCompany.Value(company.Element("VendorType"), "Name"));
            Assert.Equal("1", TestCompany.Scalar("SELECT ysnExported FROM tblSuppliers WHERE SupplierID = 'S100'"));
        }

        [Fact]
        public void CreateItem_AddsInventoryItemUnderCategoryWithAccountsAndVendor_AndServiceItem()
        {
            TestCompany.Start(SUPPLIERS_AND_ITEMS);
            // The supplier is exported first, and the item's preferred vendor refers to it.
            Assert.True(QB.createSupplier("S100"));
            Assert.True(QB.createItem("TONER-1"));
            Assert.True(QB.createItem("INSTALL"));
            Assert.True(QB.createItem("TONER-1"));
            XElement company = TestCompany.Finish();

            XElement item = company.Elements("ItemInventory").Single();
            Assert.Equal("TONER-1", TestCompany.Value(item, "Name"));
            // The category prefix flag places the item under a parent named after its category.
            Assert.Equal("Parts", TestCompany.Value(item, "ParentRef/FullName"));
            Assert.Equal("60", TestCompany.Value(item, "PurchaseCost"));
            Assert.Equal("120", TestCompany.Value(item, "SalesPrice"));
            // The quantity on hand is the item's own 25, not the 5 in its stock profile row.
            Assert.Equal("25", TestCompany.Value(item, "QuantityOnHand"));
            Assert.Equal("S100", TestCompany.Value(item, "PrefVendorRef/FullName"));
            Assert.Equal("TAX", TestCompany.Value(item, "SalesTaxCodeRef/FullName"));
            Assert.Equal("Parts Cost", TestCompany.Value(item, "COGSAccountRef/FullName"));
            Assert.Equal("Parts Inventory", TestCompany.Value(item, "AssetAccountRef/FullName"));
            Assert.Equal("Parts Sales", TestCompany.Value(item, "IncomeAccountRef/FullName"));
            // Each account is added once, in the order cost of goods, asset, income.
            Assert.Equal(new[] { "atCostOfGoodsSold", "atOtherCurrentAsset", "atIncome" }, company.Elements("Account").Select(a => TestCompany.Value(a, "AccountType")));

            XElement service = company.Elements("ItemService").Single();
            // INSTALL has tax category 0, so the service is non-taxable and priced at its retail
            // of 150.
            Assert.Equal("NON", TestCompany.Value(service, "SalesTaxCodeRef/FullName"));
            Assert.Equal("150", TestCompany.Value(service, "ORSalesPurchase/SalesOrPurchase/ORPrice/Price"));
            // The two exported items are flagged; the repeated TONER-1 call adds no third.
            Assert.Equal("2", TestCompany.Scalar("SELECT COUNT(*) FROM tblInventory WHERE ysnExported = 1"));
        }

        [Fact]
        public void OlderQBFCVersion_AddsItemsAndCustomersWhoseNamesArePartOfExistingOnes()
        {
            // Selects SDK version 12 and adds a customer C10, whose ID is a prefix of C100.
            TestCompany.Start(SUPPLIERS_AND_ITEMS + CUSTOMERS + "INSERT INTO tblCustomers (CustomerID, CompanyName, TaxGroupID) VALUES ('C10', 'Gamma Inc', 1);", "lngQBFCVersion=12");
            Assert.True(QB.createCustomer("C100", null));
            Assert.True(QB.createCustomer("C10", null));
            // Longer names are exported first, so each shorter name is a prefix of one already in
            // the company and must still be added as its own entry.
            Assert.True(QB.createItem("TONER-10"));
            Assert.True(QB.createItem("INSTALL-2"));
            Assert.True(QB.createItem("TONER-1"));
            Assert.True(QB.createItem("INSTALL"));
            Assert.True(QB.createItem("INSTALL"));
            XElement company = TestCompany.Finish();

            // Elements follow the order of the calls, and the second INSTALL call adds no copy.
            Assert.Equal(new[] { "TONER-10", "TONER-1" }, company.Elements("ItemInventory").Select(i => TestCompany.Value(i, "Name")));
            Assert.Equal(new[] { "INSTALL-2", "INSTALL" }, company.Elements("ItemService").Select(i => TestCompany.Value(i, "Name")));
            Assert.Equal(new[] { "C100", "C10" }, company.Elements("Customer").Select(c => TestCompany.Value(c, "Name")));
        }
    }
}
