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

-- Invoices: INV1001 service (SB), INV1002 sales (SI), INV1003 period billing (PB)
INSERT INTO tblExpenseTypes VALUES (1, 'Parking', 'Parking fees');
INSERT INTO tblRequester VALUES (1, 'Pat', 'Jones');
INSERT INTO tblServiceRequest VALUES (1, 1);
INSERT INTO tblInvoice (strInvoiceNumber, strType, dtmDate, strBillTo, strShipTo, strCustomerPO, strPaymentTerms, strSalesman, memComments, dblSubtotal, dblOC, dblExpense, dblDiscount, dblTax, lngTransactionTypeID) VALUES
 ('INV1001', 'SB', '2026-11-02', 'C100', 'C100', 'PO-77', 'Net 30', 'John Smith', 'Printer repair', 330, 15, 10, 0, 17.00, 1),
 ('INV1002', 'SI', '2026-11-03', 'C200', 'C200', '', 'Net 30', '', 'Counter sale', 255, 0, 0, 24, 9.60, NULL),
 ('INV1003', 'PB', '2026-11-04', 'C100', 'C100', '', 'Net 30', 'John Smith', 'November contract', 300, 0, 0, 0, 24.00, NULL);
INSERT INTO tblServiceTask VALUES ('T1001', 1, 'INV1001', 'Replaced toner and cleaned rollers', '2026-11-01', 'STD', 'STD');
INSERT INTO tblInvoiceLineItem (lngLineNumber, strInvoiceNumber, strItemNumber, strDescription, dblQS, dblPrice, dblTax, iLineType) VALUES
 (1, 'INV1001', NULL, 'Total Labor : 2.00 hours', 2, 85, 6.80, 1),
 (2, 'INV1001', NULL, 'Total Travel : 1.00 hours', 1, 40, 0, 2),
 (3, 'INV1001', 'TONER-1', 'Black toner cartridge', 1, 120, 9.60, 3),
 (4, 'INV1002', 'TONER-1', 'Black toner cartridge', 2, 120, 9.60, 3),
 (5, 'INV1002', 'CABLE', 'Network cable', 3, 5, 0, 3),
 (6, 'INV1003', NULL, 'Period Charge November', 1, 300, 24.00, 4);
INSERT INTO tblInvoiceLineItemDetail (lngLineNumber, dblQuantity, dblPrice, strWarehouseID) VALUES
 (1, 2, 85, NULL), (2, 1, 40, NULL), (3, 1, 120, 'MAIN'), (4, 2, 120, 'MAIN'), (5, 3, 5, 'MAIN'), (6, 1, 300, NULL);
INSERT INTO tblInvoiceLineItemDiscount (lngLineNumber, strDescription, dblRate) VALUES (4, 'Loyalty discount', 0.10);
INSERT INTO tblInvoiceLineItemTaxDetail (lngLineNumber, lngTaxID, strTaxName, dblTax, dblTaxRate) VALUES
 (1, 1, 'NYS', 3.40, 0.04), (1, 2, 'ALB', 3.40, 0.04), (3, 1, 'NYS', 4.80, 0.04), (3, 2, 'ALB', 4.80, 0.04),
 (4, 1, 'NYS', 4.80, 0.04), (4, 2, 'ALB', 4.80, 0.04), (6, 1, 'NYS', 12.00, 0.04), (6, 2, 'ALB', 12.00, 0.04);
INSERT INTO tblInvoiceOC VALUES (1, 'INV1001', 'Shipping', 15);
INSERT INTO tblInvoiceOCTaxDetail VALUES (1, 1, 'NYS', 0.60, 0.04);
INSERT INTO tblInvoiceExpenses VALUES (1, 'INV1001', 1, 'Parking downtown', 10, 8);

-- Consolidated invoice CON500: service invoices INV1004 and INV1005 billed as one
INSERT INTO tblInvoiceConsolidated VALUES (500, 'CON500', '2026-11-30', 'PO-CON-9', 'November service calls');
INSERT INTO tblInvoice (strInvoiceNumber, strType, dtmDate, strBillTo, strShipTo, strPaymentTerms, strSalesman, dblSubtotal, dblTax, lngConsolidateID) VALUES
 ('INV1004', 'SB', '2026-11-10', 'C100', 'C100', 'Net 30', 'John Smith', 85, 6.80, 500),
 ('INV1005', 'SB', '2026-11-20', 'C100', 'C100', 'Net 30', 'John Smith', 160, 4.80, 500);
INSERT INTO tblInvoiceConsolidatedDetail VALUES (500, 'INV1004'), (500, 'INV1005');
INSERT INTO tblServiceTask VALUES ('T1004', 1, 'INV1004', '', '2026-11-10', 'STD', 'STD'), ('T1005', 1, 'INV1005', '', '2026-11-20', 'STD', 'STD');
INSERT INTO tblInvoiceLineItem (lngLineNumber, strInvoiceNumber, strItemNumber, strDescription, dblQS, dblPrice, dblTax, iLineType) VALUES
 (7, 'INV1004', NULL, 'Total Labor : 1.00 hours', 1, 85, 6.80, 1),
 (8, 'INV1005', NULL, 'Total Travel : 1.00 hours', 1, 40, 0, 2),
 (9, 'INV1005', 'TONER-1', 'Black toner cartridge', 1, 120, 4.80, 3);
INSERT INTO tblInvoiceLineItemDetail (lngLineNumber, dblQuantity, dblPrice, strWarehouseID) VALUES (7, 1, 85, NULL), (8, 1, 40, NULL), (9, 1, 120, 'MAIN');
INSERT INTO tblInvoiceLineItemTaxDetail (lngLineNumber, lngTaxID, strTaxName, dblTax, dblTaxRate) VALUES
 (7, 1, 'NYS', 3.40, 0.04), (7, 2, 'ALB', 3.40, 0.04), (9, 1, 'NYS', 4.80, 0.04);

-- Purchase orders PO1001 (a line discount, a taxed other charge) and PO1002
INSERT INTO tblPO (strPONumber, strSupplierID, dtmDate, strPaymentTerms, memComments, dblSubtotal, dblOC, dblDiscount, dblTax, lngTransactionTypeID) VALUES
 ('PO1001', 'S100', '2026-11-05', 'Net 30', 'Toner restock', 600, 25, 30, 1.00, 1),
 ('PO1002', 'S200', '2026-11-06', 'Net 30', '', 200, 0, 0, 16.00, NULL);
INSERT INTO tblPOLineItem VALUES (1, 'PO1001', 'TONER-1', 'Black toner cartridge', 10, 60, 0), (2, 'PO1002', 'CABLE', 'Network cable', 100, 2, 16.00);
INSERT INTO tblPOLineItemDiscount VALUES (1, 'Volume discount', 0.05);
INSERT INTO tblPOLineItemTaxDetail VALUES (2, 1, 'NYS', 8.00, 0.04), (2, 2, 'ALB', 8.00, 0.04);
INSERT INTO tblPOOC VALUES (1, 'PO1001', 'Freight', 25);
INSERT INTO tblPOOCTaxDetail VALUES (1, 1, 'NYS', 1.00, 0.04);

-- Credit memos CM1001 (a returned part and an other charge) and CM1002
INSERT INTO tblCreditMemo (strCreditNumber, strType, dtmDate, lShipToID, lBillToID, lngWarehouseID, lngSalesmanKeyID, strCustomerPO, memComments, dblSubtotal, dblTax) VALUES
 ('CM1001', 'CR', '2026-11-12', 1, 2, 1, 1, 'PO-77', 'Returned toner', 130, 9.60),
 ('CM1002', 'CR', '2026-11-13', 2, 2, 1, NULL, '', '', 15, 0);
INSERT INTO tblCreditMemoLineItem VALUES
 (1, 'CM1001', 'TONER-1', 'Black toner cartridge', 1, 120, 9.60, 0),
 (2, 'CM1001', NULL, 'Restocking credit', 1, 10, 0, 1),
 (3, 'CM1002', 'CABLE', 'Network cable', 3, 5, 0, 0);
INSERT INTO tblCreditMemoLineItemTaxDetail VALUES (1, 1, 'NYS', 4.80, 0.04), (1, 2, 'ALB', 4.80, 0.04);
