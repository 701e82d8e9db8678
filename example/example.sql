-- Example rows for the Miracle Service database: load into a freshly made database (see README).
INSERT INTO tblAccounting_Preferences (lngQBFCVersion, strPackage, iAccountExportType, bGeneratePDF, bPOItemReceipt) VALUES (13, 'QuickBooks US', 0, 1, 1);
INSERT INTO tblPreferences DEFAULT VALUES;
INSERT INTO tblOptions VALUES ('/tmp/qb-example/company.xml');
INSERT INTO tblMillennium VALUES (1000);
INSERT INTO tblPaymentTerms VALUES ('Net 30', 30);
INSERT INTO tblTransactionTypes VALUES (1, 'Service');
INSERT INTO tblTaxList (TaxCode, Description, TaxRate, TaxPayableTo) VALUES ('NYS', 'NY State Tax', 0.04, 'NYS DTF'), ('ALB', 'Albany County Tax', 0.04, 'Albany County');
INSERT INTO tblTaxGroups (GroupCode, GroupDescription) VALUES ('NY', 'New York');
INSERT INTO tblTaxDetail VALUES (1, 1), (1, 2);
INSERT INTO tblTaxCategoryCode VALUES (1, 1), (1, 2);
INSERT INTO tblAccounting_Accounts (AccountNumber, Type, AccountType, ID) VALUES
 ('Accounts Receivable', 'N', 'Accounts Receivable', NULL), ('Accounts Payable', 'N', 'Accounts Payable', NULL),
 ('Other Income', 'N', 'Other Revenue', NULL), ('Discounts Given', 'N', 'Expense', NULL),
 ('Contract Income', 'N', 'Period Billing Revenue', NULL), ('Suspense', 'N', 'Suspense', NULL),
 ('Parts Sales', 'R', 'Parts', 1), ('Parts Inventory', 'A', 'Parts', 1), ('Parts Cost', 'C', 'Parts', 1),
 ('Service Sales', 'R', 'Services', 2), ('Service Assets', 'A', 'Services', 2), ('Service Cost', 'C', 'Services', 2),
 ('Labor Income', 'LR', 'STD', NULL), ('Travel Income', 'TR', 'STD', NULL),
 ('Reimbursed Expenses', 'ER', 'Parking', 1), ('Expense Cost', 'EEXP', 'Parking', 1),
 ('Sales Tax Paid NYS', 'T', 'Tax Paid', 1), ('Sales Tax Paid ALB', 'T', 'Tax Paid', 2);
INSERT INTO tblQBItems VALUES
 ('Labor (STD)', 'Labor STD', 'Standard labor'), ('Travel (STD)', 'Travel STD', 'Standard travel'),
 ('Other Charge', 'Misc Charge', 'Miscellaneous charge'), ('Discount for Invoice', 'Invoice Discount', 'Discount on invoice line'),
 ('Subtotal', 'Subtotal', 'Subtotal'), ('Contract Billing', 'Contract Billing', 'Contract billing charges'),
 ('Text Invoice Item', 'Text Item', 'Text line'), ('Other Charge for PO', 'PO Charge', 'Charge on purchase order'),
 ('Discount for PO', 'PO Discount', 'Discount on purchase order line'), ('Accounts Payable Vendor', 'Expense Vendor', 'Vendor for expenses');
INSERT INTO Salesman VALUES (1, 'John Smith');
INSERT INTO tblWarehouses VALUES (1, 'MAIN', 'Main Warehouse');

INSERT INTO tblCustomers (CustomerID, CompanyName, Address1, Address2, City, State, ZipCode, Country, strAttention, TypeofCustomer, EMail, TaxGroupID, Comments, strDefaultPaymentTerm, Phone, Fax, OtherPhone, CreditLimit, strSalesperson) VALUES
 ('C100', 'Acme Corp', '1 Main St', 'Suite 4', 'Albany', 'NY', '12207', 'USA', 'Jane Doe', 'Commercial', 'ap@acme.test', 1, 'Good payer', 'Net 30', '555-0100', '555-0101', '555-0102', 5000, 'John Smith'),
 ('C200', 'Beta LLC', '2 Side St', '', 'Troy', 'NY', '12180', 'USA', '', 'Retail', 'office@beta.test', 1, '', 'Net 30', '555-0200', '', '', 1000, '');
INSERT INTO tblBillTo VALUES ('C100', 'C200');

INSERT INTO tblSuppliers (SupplierID, SupplierName, Address1, Address2, City, State, ZipCode, Country, strAttention, TypeofSupplier, EMail, FedTaxID, Comments, PaymentTerms, Phone, Fax, OtherPhone, CreditLimit, lngTaxGroupID) VALUES
 ('S100', 'Parts Supply Co', '10 Dock Rd', '', 'Buffalo', 'NY', '14201', 'USA', 'Sam Lee', 'Parts', 'orders@parts.test', '12-3456789', 'Ships fast', 'Net 30', '555-0300', '', '', 20000, 1),
 ('S200', 'Cable World', '20 Wire Ave', 'Unit B', 'Utica', 'NY', '13501', 'USA', '', '', '', '', '', '', '555-0400', '', '', 0, 1);

INSERT INTO tblCategory VALUES (1, 'Parts'), (2, 'Services');
INSERT INTO tblInventory (ItemNumber, Description, CategoryID, SupplierID, SupplierPartNumber, ysnCategoryPrefix, Cost, Retail, dblQIS, iItemType, lngTaxCategoryID) VALUES
 ('TONER-1', 'Black toner cartridge', 1, 'S100', 'PS-T1', 1, 60, 120, 25, 0, 1),
 ('CABLE', 'Network cable', 1, 'S200', 'CW-9', 0, 2, 5, 0, 1, 1),
 ('INSTALL', 'Installation service', 2, 'S100', '', 0, 0, 150, 0, 2, 0);
INSERT INTO tblInventoryStockProf VALUES ('TONER-1', 'MAIN', 5), ('CABLE', 'MAIN', 0), ('INSTALL', 'MAIN', 0);
