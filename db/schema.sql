-- The Miracle Service tables that QuickBooksDesktop.exe reads and writes, with the columns it names.
-- Flags (ysn..., b..., Active, Serialized) are integers: 0 off, anything else on.

CREATE TABLE tblAccounting_Preferences (
    lngQBFCVersion integer NOT NULL DEFAULT 13,
    ysnMultipleCurrencyMode integer NOT NULL DEFAULT 0,
    ysnItemWarehouse integer NOT NULL DEFAULT 0,
    strPackage text NOT NULL DEFAULT 'QuickBooks US',
    bIncludeWorkPerformed integer NOT NULL DEFAULT 0,
    ysnQBClass integer NOT NULL DEFAULT 0,
    bPOItemReceipt integer NOT NULL DEFAULT 0,
    ysnMultiSubtotalSB integer NOT NULL DEFAULT 0,
    ysnMultiSubtotalSales integer NOT NULL DEFAULT 0,
    ysnMultiSubTotal integer NOT NULL DEFAULT 0,
    iAccountExportType integer,
    ysnUpdateInventoryCost integer NOT NULL DEFAULT 0,
    ysnUpdateExpenseJE integer NOT NULL DEFAULT 0,
    ysnEnableConsolidateInvoice integer NOT NULL DEFAULT 0,
    ysnEnableFixedAssets integer NOT NULL DEFAULT 0,
    bGeneratePDF integer NOT NULL DEFAULT 0,
    SageAppID integer NOT NULL DEFAULT 0
);

CREATE TABLE tblPreferences (
    ysnAllShipToTaxes integer NOT NULL DEFAULT 0,
    ysnRateByTechnician integer NOT NULL DEFAULT 0,
    ysnUpdateRentalStatus integer NOT NULL DEFAULT 0
);

CREATE TABLE tblOptions (
    QBDBFilePath text
);

CREATE TABLE tblMillennium (
    lngIdentifier integer NOT NULL
);

CREATE TABLE tblAccounting_Accounts (
    AccountNumber text NOT NULL,
    Type text,
    AccountType text,
    ID integer
);

CREATE TABLE tblQBItems (
    sItemType text PRIMARY KEY,
    sName text NOT NULL,
    sDesc text
);

CREATE TABLE tblPaymentTerms (
    PaymentTerm text PRIMARY KEY,
    sngNumDays integer NOT NULL DEFAULT 0
);

CREATE TABLE tblTransactionTypes (
    lngTransactionTypeID integer PRIMARY KEY,
    strDescription text
);

CREATE TABLE tblTaxList (
    TaxID serial PRIMARY KEY,
    TaxCode text UNIQUE,
    Description text,
    TaxRate double precision NOT NULL DEFAULT 0,
    TaxPayableTo text
);

CREATE TABLE tblTaxGroups (
    GroupID serial PRIMARY KEY,
    GroupCode text UNIQUE,
    GroupDescription text
);

CREATE TABLE tblTaxDetail (
    GroupID integer NOT NULL REFERENCES tblTaxGroups,
    TaxID integer NOT NULL REFERENCES tblTaxList,
    PRIMARY KEY (GroupID, TaxID)
);

CREATE TABLE tblTaxCategoryCode (
    lngTaxCategoryID integer NOT NULL,
    lngTaxID integer NOT NULL REFERENCES tblTaxList,
    PRIMARY KEY (lngTaxCategoryID, lngTaxID)
);

CREATE TABLE tblCustomers (
    lngCustomerID serial PRIMARY KEY,
    CustomerID text NOT NULL UNIQUE,
    CompanyName text,
    Address1 text,
    Address2 text,
    City text,
    State text,
    ZipCode text,
    Country text,
    strAttention text,
    TypeofCustomer text,
    EMail text,
    TaxGroupID integer REFERENCES tblTaxGroups,
    Active integer NOT NULL DEFAULT 1,
    Comments text,
    strDefaultPaymentTerm text,
    Phone text,
    Fax text,
    OtherPhone text,
    CreditLimit double precision NOT NULL DEFAULT 0,
    strSalesperson text,
    ysnExported integer NOT NULL DEFAULT 0
);

CREATE TABLE tblBillTo (
    CustomerID text NOT NULL,
    BillToID text NOT NULL,
    PRIMARY KEY (CustomerID, BillToID)
);

CREATE TABLE Salesman (
    SalesmanKeyID integer PRIMARY KEY,
    Salesman text
);

CREATE TABLE tblSuppliers (
    SupplierID text PRIMARY KEY,
    SupplierName text,
    Address1 text,
    Address2 text,
    City text,
    State text,
    ZipCode text,
    Country text,
    strAttention text,
    TypeofSupplier text,
    EMail text,
    ysnActive integer NOT NULL DEFAULT 1,
    FedTaxID text,
    Comments text,
    PaymentTerms text,
    Phone text,
    Fax text,
    OtherPhone text,
    CreditLimit double precision NOT NULL DEFAULT 0,
    lngTaxGroupID integer REFERENCES tblTaxGroups,
    ysnExported integer NOT NULL DEFAULT 0
);

CREATE TABLE tblCategory (
    CategoryID integer PRIMARY KEY,
    Name text NOT NULL
);

CREATE TABLE tblInventory (
    ItemNumber text PRIMARY KEY,
    Description text,
    CategoryID integer REFERENCES tblCategory,
    SupplierID text REFERENCES tblSuppliers,
    SupplierPartNumber text,
    ysnCategoryPrefix integer NOT NULL DEFAULT 0,
    Cost double precision NOT NULL DEFAULT 0,
    Retail double precision NOT NULL DEFAULT 0,
    dblQIS double precision NOT NULL DEFAULT 0,
    iItemType integer NOT NULL DEFAULT 0,
    Serialized integer NOT NULL DEFAULT 0,
    lngTaxCategoryID integer NOT NULL DEFAULT 0,
    ysnExported integer NOT NULL DEFAULT 0
);

CREATE TABLE tblWarehouses (
    lngWarehouseId integer PRIMARY KEY,
    WarehouseID text NOT NULL,
    WarehouseName text
);

CREATE TABLE tblInventoryStockProf (
    ItemNumber text NOT NULL REFERENCES tblInventory,
    WarehouseID text NOT NULL,
    ReorderPoint double precision NOT NULL DEFAULT 0,
    PRIMARY KEY (ItemNumber, WarehouseID)
);

CREATE TABLE tblLaborRate (
    lngID integer PRIMARY KEY,
    LaborCode text
);

CREATE TABLE tblExpenseTypes (
    lngExpenseTypeID integer PRIMARY KEY,
    strName text,
    strDescription text
);

CREATE TABLE tblMCMN (
    lngMCMNID integer PRIMARY KEY,
    strModelClass text,
    strModelNumber text
);

CREATE TABLE tblServiceEquipment (
    lngSEID integer PRIMARY KEY,
    lngCategoryID integer REFERENCES tblCategory,
    lngMCMNID integer REFERENCES tblMCMN,
    strSerialNumber text
);

CREATE TABLE tblServiceEquipmentMeter (
    lngSEMID integer PRIMARY KEY,
    lngSEID integer REFERENCES tblServiceEquipment,
    strMeterName text
);

CREATE TABLE tblContract (
    strContractID text PRIMARY KEY,
    strDescription text
);

CREATE TABLE tblServiceEquipmentContract (
    lngSECID integer PRIMARY KEY,
    lngSEID integer REFERENCES tblServiceEquipment,
    strContractID text REFERENCES tblContract,
    dblZoneCharge double precision NOT NULL DEFAULT 0,
    dblBaseCharge double precision NOT NULL DEFAULT 0
);

CREATE TABLE tblServiceEquipmentContractAccessory (
    lngSECID integer NOT NULL REFERENCES tblServiceEquipmentContract,
    lngSEID integer REFERENCES tblServiceEquipment,
    dblAccessoryValue double precision NOT NULL DEFAULT 0
);

CREATE TABLE tblRequester (
    RequesterID integer PRIMARY KEY,
    FirstName text,
    LastName text
);

CREATE TABLE tblServiceRequest (
    lngServiceRequestID integer PRIMARY KEY,
    lngRequesterID integer REFERENCES tblRequester
);

CREATE TABLE tblInvoice (
    strInvoiceNumber text PRIMARY KEY,
    strType text NOT NULL,
    dtmDate timestamp NOT NULL,
    strBillTo text,
    strShipTo text,
    strCustomerPO text,
    strPaymentTerms text,
    strSalesman text,
    memComments text,
    dblSubtotal double precision NOT NULL DEFAULT 0,
    dblOC double precision NOT NULL DEFAULT 0,
    dblExpense double precision NOT NULL DEFAULT 0,
    dblDiscount double precision NOT NULL DEFAULT 0,
    dblTax double precision NOT NULL DEFAULT 0,
    lngTransactionTypeID integer REFERENCES tblTransactionTypes,
    lngSECID integer,
    lngSEID integer,
    lngConsolidateID integer,
    ysnExported integer NOT NULL DEFAULT 0
);

CREATE TABLE tblServiceTask (
    strServiceTaskNumber text PRIMARY KEY,
    lngServiceRequestID integer REFERENCES tblServiceRequest,
    strInvoiceNumber text,
    memWorkPerformed text,
    dtmServiceTaskEndDate timestamp,
    strLabourRateID text,
    strTravelRateID text
);

CREATE TABLE tblInvoiceLineItem (
    lngLineNumber integer PRIMARY KEY,
    strInvoiceNumber text NOT NULL,
    strItemNumber text,
    strDescription text,
    dblQS double precision NOT NULL DEFAULT 0,
    dblPrice double precision NOT NULL DEFAULT 0,
    dblTax double precision NOT NULL DEFAULT 0,
    lngSEMID integer,
    iLineType integer,
    lLabourRateID integer,
    ysnSerialized integer NOT NULL DEFAULT 0,
    ysnShowAmount integer NOT NULL DEFAULT 1
);

CREATE TABLE tblInvoiceLineItemDetail (
    lngLineNumber integer NOT NULL REFERENCES tblInvoiceLineItem,
    dblQuantity double precision NOT NULL DEFAULT 0,
    dblPrice double precision NOT NULL DEFAULT 0,
    strWarehouseID text,
    strSerialNumber text,
    ysnRental integer NOT NULL DEFAULT 0,
    lngTaxID integer
);

CREATE TABLE tblInvoiceLineItemDiscount (
    lngLineNumber integer NOT NULL REFERENCES tblInvoiceLineItem,
    strDescription text,
    dblRate double precision NOT NULL DEFAULT 0,
    dblAmount double precision NOT NULL DEFAULT 0
);

CREATE TABLE tblInvoiceLineItemTaxDetail (
    lngLineNumber integer NOT NULL,
    lngTaxID integer NOT NULL,
    strTaxName text,
    dblTax double precision NOT NULL DEFAULT 0,
    dblTaxRate double precision NOT NULL DEFAULT 0,
    lngSEID integer
);

CREATE TABLE tblInvoiceOC (
    lngOCID integer PRIMARY KEY,
    strInvoiceNumber text NOT NULL,
    strDescription text,
    dblAmount double precision NOT NULL DEFAULT 0
);

CREATE TABLE tblInvoiceOCTaxDetail (
    lngOCID integer NOT NULL REFERENCES tblInvoiceOC,
    lngTaxID integer NOT NULL,
    strTaxName text,
    dblTax double precision NOT NULL DEFAULT 0,
    dblTaxRate double precision NOT NULL DEFAULT 0
);

CREATE TABLE tblInvoiceExpenses (
    lngExpID integer PRIMARY KEY,
    strInvoiceNumber text NOT NULL,
    lngExpenseTypeID integer REFERENCES tblExpenseTypes,
    strDescription text,
    dblPrice double precision NOT NULL DEFAULT 0,
    dblCost double precision NOT NULL DEFAULT 0
);

CREATE TABLE tblInvoiceExpTaxDetail (
    lngExpID integer NOT NULL REFERENCES tblInvoiceExpenses,
    lngTaxID integer NOT NULL,
    strTaxName text,
    dblTax double precision NOT NULL DEFAULT 0,
    dblTaxRate double precision NOT NULL DEFAULT 0
);

CREATE TABLE tblInvoicePeriodBillingDetails (
    strInvoiceNumber text NOT NULL,
    lngLineNumber integer,
    lngSEID integer REFERENCES tblServiceEquipment,
    lngSEMID integer,
    sSECustomerID text,
    dblPeriodCharge double precision NOT NULL DEFAULT 0,
    dblMeterCharge double precision NOT NULL DEFAULT 0,
    dblTax double precision NOT NULL DEFAULT 0,
    ysnPeriodCharge integer NOT NULL DEFAULT 0,
    lngTaxGroupID integer,
    lngConsolidateID integer
);

CREATE TABLE tblInvoiceConsolidated (
    lngConsolidateID integer PRIMARY KEY,
    strConsolidateNumber text NOT NULL UNIQUE,
    dtmDate timestamp NOT NULL,
    sCustomerPO text,
    memConsolidatedText text
);

CREATE TABLE tblInvoiceConsolidatedDetail (
    lngConsolidateID integer NOT NULL REFERENCES tblInvoiceConsolidated,
    strInvoiceNumber text NOT NULL REFERENCES tblInvoice,
    PRIMARY KEY (lngConsolidateID, strInvoiceNumber)
);

CREATE TABLE tblPO (
    strPONumber text PRIMARY KEY,
    strSupplierID text REFERENCES tblSuppliers,
    dtmDate timestamp NOT NULL,
    strPaymentTerms text,
    memComments text,
    dblSubtotal double precision NOT NULL DEFAULT 0,
    dblOC double precision NOT NULL DEFAULT 0,
    dblDiscount double precision NOT NULL DEFAULT 0,
    dblTax double precision NOT NULL DEFAULT 0,
    ysnNewFixedItems integer NOT NULL DEFAULT 0,
    lngTransactionTypeID integer REFERENCES tblTransactionTypes,
    ysnExported integer NOT NULL DEFAULT 0
);

CREATE TABLE tblPOLineItem (
    lngLineNumber integer PRIMARY KEY,
    strPONumber text NOT NULL REFERENCES tblPO,
    strItemNumber text,
    strDescription text,
    dblQuantityOrdered double precision NOT NULL DEFAULT 0,
    dblCost double precision NOT NULL DEFAULT 0,
    dblTax double precision NOT NULL DEFAULT 0
);

CREATE TABLE tblPOLineItemDiscount (
    lngLineNumber integer NOT NULL REFERENCES tblPOLineItem,
    strDescription text,
    dblRate double precision NOT NULL DEFAULT 0
);

CREATE TABLE tblPOLineItemTaxDetail (
    lngLineNumber integer NOT NULL REFERENCES tblPOLineItem,
    lngTaxID integer NOT NULL,
    strTaxName text,
    dblTax double precision NOT NULL DEFAULT 0,
    dblTaxRate double precision NOT NULL DEFAULT 0
);

CREATE TABLE tblPOOC (
    lngOCID integer PRIMARY KEY,
    strPONumber text NOT NULL REFERENCES tblPO,
    strDescription text,
    dblAmount double precision NOT NULL DEFAULT 0
);

CREATE TABLE tblPOOCTaxDetail (
    lngOCID integer NOT NULL REFERENCES tblPOOC,
    lngTaxID integer NOT NULL,
    strTaxName text,
    dblTax double precision NOT NULL DEFAULT 0,
    dblTaxRate double precision NOT NULL DEFAULT 0
);

CREATE TABLE tblCreditMemo (
    strCreditNumber text PRIMARY KEY,
    strType text,
    dtmDate timestamp NOT NULL,
    lShipToID integer NOT NULL REFERENCES tblCustomers,
    lBillToID integer NOT NULL REFERENCES tblCustomers,
    lngWarehouseID integer REFERENCES tblWarehouses,
    lngSalesmanKeyID integer REFERENCES Salesman,
    strCustomerPO text,
    memComments text,
    dblSubtotal double precision NOT NULL DEFAULT 0,
    dblDiscount double precision NOT NULL DEFAULT 0,
    dblTax double precision NOT NULL DEFAULT 0,
    ysnExported integer NOT NULL DEFAULT 0
);

CREATE TABLE tblCreditMemoLineItem (
    lngLineNumber integer PRIMARY KEY,
    strCreditNumber text NOT NULL REFERENCES tblCreditMemo,
    strItemNumber text,
    strDescription text,
    dblQtyReturned double precision NOT NULL DEFAULT 0,
    dblPrice double precision NOT NULL DEFAULT 0,
    dblTax double precision NOT NULL DEFAULT 0,
    ysnOC integer NOT NULL DEFAULT 0
);

CREATE TABLE tblCreditMemoLineItemTaxDetail (
    lngLineNumber integer NOT NULL REFERENCES tblCreditMemoLineItem,
    lngTaxID integer NOT NULL,
    strTaxName text,
    dblTax double precision NOT NULL DEFAULT 0,
    dblTaxRate double precision NOT NULL DEFAULT 0
);

-- DB.createBackendTable drops a table this way before making it afresh
CREATE PROCEDURE ms_sp_DeleteTable(sTableName text)
LANGUAGE plpgsql AS $$
BEGIN
    EXECUTE format('DROP TABLE IF EXISTS %I', lower(sTableName));
END
$$;
