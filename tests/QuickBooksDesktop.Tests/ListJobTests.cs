using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace QuickBooksDesktop.Tests
{
    public class ListJobTests
    {
        private const string CUSTOMERS = @"
INSERT INTO tblCustomers (CustomerID, CompanyName, Address1, City, State, ZipCode, Country, strAttention, TypeofCustomer, TaxGroupID, Comments, strDefaultPaymentTerm, Phone, CreditLimit, strSalesperson)
VALUES ('C100', 'Acme Corp', '1 Main St', 'Albany', 'NY', '12207', 'USA', 'Jane Doe', 'Commercial', 1, 'Good payer', 'Net 30', '555-0100', 5000, 'John Smith'),
       ('C200', 'Beta LLC', '2 Side St', 'Troy', 'NY', '12180', 'USA', '', '', 1, '', '', '555-0200', 0, '');
INSERT INTO tblBillTo VALUES ('C100', 'C200');";

        [Fact]
        public void CreateCustomer_AddsCustomerWithBillToSalesRepTermsAndTax_ThenFindsIt()
        {
            TestCompany.Start(CUSTOMERS);
            Assert.True(QB.createCustomer("C100", null));
            Assert.True(QB.createCustomer("C100", null));
            XElement company = TestCompany.Finish();

            XElement customer = company.Elements("Customer").Single();
            Assert.Equal("C100", TestCompany.Value(customer, "Name"));
            Assert.Equal("Acme Corp", TestCompany.Value(customer, "CompanyName"));
            Assert.Equal("C200", TestCompany.Value(customer, "BillAddress/Addr1"));
            Assert.Equal("Troy", TestCompany.Value(customer, "BillAddress/City"));
            Assert.Equal("Albany", TestCompany.Value(customer, "ShipAddress/City"));
            Assert.Equal("5000", TestCompany.Value(customer, "CreditLimit"));
            Assert.Equal("JS", TestCompany.Value(customer, "SalesRepRef/FullName"));
            Assert.Equal("Commercial", TestCompany.Value(customer, "CustomerTypeRef/FullName"));
            Assert.Equal("Net 30", TestCompany.Value(customer, "TermsRef/FullName"));
            Assert.Equal("NY", TestCompany.Value(customer, "ItemSalesTaxRef/FullName"));
            Assert.Equal("John Smith", TestCompany.Value(company.Element("SalesRep"), "SalesRepEntityRef/FullName"));
            Assert.Equal("30", TestCompany.Value(company.Element("StandardTerms"), "StdDiscountDays"));
            Assert.Equal("1", TestCompany.Scalar("SELECT ysnExported FROM tblCustomers WHERE CustomerID = 'C100'"));
        }
    }
}
