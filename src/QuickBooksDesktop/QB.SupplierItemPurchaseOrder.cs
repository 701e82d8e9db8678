/*
 * Exports supplier, item, purchase-order and invoice records from the SQL database into QuickBooks
 * Desktop through QBFC requests. The create methods read source rows with DB readers, ask
 * QuickBooks whether the record already exists through the Query helpers, add it only when it is
 * absent, and then mark the source row as exported with DB.updateExportFlag. createPO builds one
 * MSPurchaseOrder from several queries run in turn (header, lines, line discounts, other charges,
 * supplier) and passes it to AddPOToReqSet. AddInvToReqSet makes sure every list entry the invoice
 * refers to exists, builds one InvoiceAdd request, adds lines and taxes through other helpers, and
 * sends it. Failures are written to the log through Program.WriteToFile and returned as false, so
 * callers never see an exception.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Interop.QBFC13;

namespace QuickBooksDesktop
{
    internal partial class QB
    {
        /// <summary>
        /// Returns true when the supplier already exists in QuickBooks or was added; in the first
        /// case the export flag is not touched. Returns false when AddSupplier fails or anything
        /// throws.
        /// </summary>
        public static Boolean createSupplier(String sNumber)
        {
            // Declared outside the try so the catch block can close a reader that is still open.
            System.Data.SqlClient.SqlDataReader reader =null;
            try
            {
                MSSupplier msSupplier = new MSSupplier();

                // Single quotes are doubled to escape the SQL literal, so O'Neil becomes O''Neil,
                // and a null number becomes an empty string.
                String sSQL = String.Format("SELECT SupplierName, Address1, Address2, City, ZipCode, Country, strAttention, TypeofSupplier, EMail, ysnActive, FedTaxID, Comments, PaymentTerms, Phone, Fax, OtherPhone, CreditLimit, State FROM tblSuppliers WHERE SupplierID = '{0}'", (sNumber ?? "").Replace("'", "''"));

                reader = DB.getDataReader(DB.dbCommand, sSQL);
                // Only the first row is read. HasRows is checked after Read, so the fields are
                // filled only when a row exists, and the lookup below runs with whatever
                // msSupplier holds.
                reader.Read();

                if (reader.HasRows)
                {

                    msSupplier.sSupplierId = sNumber;
                    msSupplier.sCompanyName = reader["SupplierName"].ToString();
                    msSupplier.sAddress1 = reader["Address1"].ToString();
                    msSupplier.sAddress2 = reader["Address2"].ToString();
                    msSupplier.sCity = reader["City"].ToString();
                    msSupplier.sState = reader["State"].ToString();
                    msSupplier.sZipCode = reader["ZipCode"].ToString();
                    msSupplier.sCountry = reader["Country"].ToString();
                    msSupplier.sAttention = reader["strAttention"].ToString();
                    // sSearchBy is the name QuickBooks is queried and keyed by. The accounting
                    // preference chooses between the supplier's company name and its ID.
                    msSupplier.sSearchBy = DB.oAccountingPref.bByCompanyName ? reader["SupplierName"].ToString() : sNumber;
                    msSupplier.sTypeofSupplier = reader["TypeofSupplier"].ToString();
                    msSupplier.sEmail = reader["EMail"].ToString();
                    msSupplier.sFedTaxID = reader["FedTaxID"].ToString();
                    msSupplier.sComments = reader["Comments"].ToString();
                    msSupplier.sDefaultPaymentTerm = reader["PaymentTerms"].ToString();
                    msSupplier.sPhone = reader["Phone"].ToString();
                    msSupplier.sFax = reader["Fax"].ToString();
                    msSupplier.sOtherPhone = reader["OtherPhone"].ToString();
                    msSupplier.dCreditLimit = Convert.ToDouble(reader["CreditLimit"].ToString());
                    // Convert.ToBoolean throws InvalidCastException on DBNull, so a NULL ysnActive
                    // also ends in the catch.
                    msSupplier.bActive = Convert.ToBoolean(reader["ysnActive"]);
                }
                // The reader is closed before the QuickBooks calls, and the catch closes it only
                // if it is still open.
                reader.Close();

                // The export flag "SUP" is written only after a successful add. If AddSupplier
                // fails, the method returns false and the row stays unflagged for a later run.
                if (!QuerySupplier(msSupplier.sSearchBy))
                {
                    if (!AddSupplier(msSupplier))
                        return false;
                    DB.updateExportFlag("SUP", sNumber);
                }

            }
            catch (Exception e)
            {
                // reader is still null if getDataReader threw before assigning it.
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }

                Program.WriteToFile(String.Format("createSupplier: Error {0}", e.Message));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same pattern as createSupplier. The item is loaded whole by DB.GetMSItem and checked
        /// with CheckQueryInventoryItem, and it is added and flagged "ITEM" only when that check
        /// returns false.
        /// </summary>
        public static Boolean createItem(String sNumber)
        {
            try
            {
                MSItem msItem = DB.GetMSItem(sNumber);

                if (!CheckQueryInventoryItem(msItem))
                {
                    if (!AddItemByType(msItem, 0))
                        return false;
                    DB.updateExportFlag("ITEM", sNumber);
                }
            }
            catch (Exception e)
            {
                Program.WriteToFile(String.Format("createItem: Error {0}", e.Message));
                return false;
            }
            return true;

        }

        /// <summary>
        /// Builds the full purchase order, then exports it. Returns false if the header row is
        /// missing, AddPOToReqSet fails, or anything throws.
        /// </summary>
        public static Boolean createPO(String sNumber, int iLicenseId)
        {
            // Both readers sit outside the try so the catch can close whichever is still open.
            System.Data.SqlClient.SqlDataReader reader = null, lineDiscountReader = null;
            try
            {
                MSPurchaseOrder poTxn = new MSPurchaseOrder();
                List<MSPOLineItem> lineItems = new List<MSPOLineItem>();

                // LEFT OUTER JOINs keep a PO with no matching payment term or transaction type, in
                // which case GroupType and sngNumDays come back as DBNull.
                string strSQL = String.Format("SELECT tblPO.*, tblTransactionTypes.strDescription AS GroupType, tblPaymentTerms.sngNumDays FROM tblPO LEFT OUTER JOIN tblPaymentTerms ON tblPO.strPaymentTerms = tblPaymentTerms.PaymentTerm LEFT OUTER JOIN tblTransactionTypes ON tblPO.lngTransactionTypeID = tblTransactionTypes.lngTransactionTypeID WHERE tblPO.strPONumber = '{0}'", (sNumber ?? "").Replace("'", "''"));
                reader = DB.getDataReader(DB.dbCommand, strSQL);

                reader.Read();

                if (reader.HasRows)
                {
                    poTxn.sPONumber = sNumber;
                    // Total is subtotal plus other charges minus discount plus tax, e.g. 100 + 10
                    // − 5 + 8 = 113.
                    poTxn.dTotalAmount = Convert.ToDouble(reader["dblSubtotal"]) + Convert.ToDouble(reader["dblOC"]) - Convert.ToDouble(reader["dblDiscount"]) + Convert.ToDouble(reader["dblTax"]);
                    poTxn.dSubTotal = Convert.ToDouble(reader["dblSubtotal"]);
                    poTxn.dTax = Convert.ToDouble(reader["dblTax"]);
                    poTxn.dDiscount = Convert.ToDouble(reader["dblDiscount"]);
                    poTxn.dOC = Convert.ToDouble(reader["dblOC"]);
                    poTxn.sSupplierID = reader["strSupplierID"].ToString();
                    poTxn.dtmDate = Convert.ToDateTime(reader["dtmDate"]);
                    poTxn.bNewFixedItems = Convert.ToBoolean(reader["ysnNewFixedItems"]);

                    // A NULL transaction type turns into "" here, so iTransactionTypeID keeps its
                    // default value.
                    if (!String.IsNullOrEmpty(reader["lngTransactionTypeID"].ToString()))
                    {
                        poTxn.iTransactionTypeID = Convert.ToInt32(reader["lngTransactionTypeID"]);
                    }

                    poTxn.sGroupType = reader["GroupType"].ToString();
                    poTxn.sPaymentTerms = reader["strPaymentTerms"].ToString();
                    poTxn.sComments = reader["memComments"].ToString();

                    // The due date is dtmDate plus the term's day count. A 30-day term gives a due
                    // date 30 days after dtmDate, and a missing term gives a due date equal to
                    // dtmDate.
                    poTxn.dtmDueDate = poTxn.dtmDate.AddDays(reader["sngNumDays"] == DBNull.Value ? 0 : Convert.ToDouble(reader["sngNumDays"]));
                }
                else
                {
                    // A missing header stops the export before any line queries run and before
                    // anything is sent to QuickBooks.
                    reader.Close();
                    Program.WriteToFile(string.Format("Purchase Order {0} not found", sNumber));
                    return false;
                }
                reader.Close();

                // j numbers only the inventory lines, starting at 0. The discount and other-charge
                // lines added later get no iSortOrder.
                int j = 0;
                strSQL = string.Format("SELECT * FROM tblPOLineItem WHERE strPONumber ='{0}'", (poTxn.sPONumber ?? "").Replace("'", "''"));
                reader = DB.getDataReader(DB.dbCommand, strSQL);

                while (reader.Read())
                {
                    MSPOLineItem lineItem = new MSPOLineItem();

                    lineItem.iLineNumber = Convert.ToInt32(reader["lngLineNumber"]);
                    lineItem.sItem = reader["strItemNumber"].ToString();
                    // Each line loads its full item record, whose category ID picks the asset
                    // account below.
                    MSItem msItem = DB.GetMSItem(lineItem.sItem);
                    lineItem.inventoryItem = msItem;

                    // The asset account is looked up by the item's category ID. It is then forced
                    // onto the line through the override at 163, in place of the item's own
                    // account.
                    lineItem.sAccountAsset = DB.getAccount("A", msItem.iCategoryID.ToString(), "");

                    lineItem.iAccountType = ACC_OTHER_ASSET;

                    lineItem.dQtyOrdered = Convert.ToDouble(reader["dblQuantityOrdered"]);
                    // A blank or NULL description is replaced with "No Description".
                    lineItem.sDescription = (String.IsNullOrEmpty(reader["strDescription"].ToString()) ? "No Description" : reader["strDescription"].ToString());
                    lineItem.dTax = Convert.ToDouble(reader["dblTax"]);
                    lineItem.dCost = Convert.ToDouble(reader["dblCost"]);

                    // Line total is quantity times cost rounded to 2 decimals, e.g. 3 × 1.333 =
                    // 3.999 → 4.00. Math.Round rounds exact midpoints to even by default.
                    lineItem.dLineTotal = Math.Round((Convert.ToDouble(reader["dblQuantityOrdered"]) * Convert.ToDouble(reader["dblCost"])), 2);
                    lineItem.iLineType = TransactionLineTypeEnum.Inventory;
                    lineItem.iSortOrder = j++;

                    // With the override set, the line posts to sOverrideAccount and not to the
                    // item's default account.
                    lineItem.bOverrideItemAccountRef = true;
                    lineItem.sOverrideAccount = lineItem.sAccountAsset;

                    lineItem.sItemFormatted = msItem.sItemFormatted;

                    //Tax
                    if (lineItem.dTax > 0)
                    {
                        // A positive line tax takes a taxable code: from getAccount("ZT") when
                        // bRunVersion12 is set, otherwise the literal "TAX". A zero or negative
                        // tax gives "NON".
                        if (DB.oAccountingPref.bRunVersion12)
                        {
                            lineItem.SalesTaxCodeRef = DB.getAccount("ZT", "", "");
                        }
                        else
                        {
                            lineItem.SalesTaxCodeRef = "TAX";
                        }
                    }
                    else
                    {
                        lineItem.SalesTaxCodeRef = "NON";
                    }

                    // Line taxes are fetched by line number, line type and the "PO" source.
                    lineItem.lineTaxes = DB.addLineTax(lineItem.iLineNumber, TransactionLineTypeEnum.Inventory, "PO");

                    /* Line Discount */
                    lineItems.Add(lineItem);
                    // The inventory line is added before its discounts, so each discount line
                    // follows its own line in the list. This query runs on DB.dbCommand2 while the
                    // line reader on DB.dbCommand is still open.
                    lineDiscountReader = DB.getDataReader(DB.dbCommand2, $"SELECT * FROM tblPOLineItemDiscount WHERE lngLineNumber ={lineItem.iLineNumber}");

                    while (lineDiscountReader.Read())
                    {
                        double dRate = Convert.ToDouble(lineDiscountReader["dblRate"]);

                        // Discount is the rounded line total times the rate, e.g. 200.00 × 0.05 =
                        // 10.00, which gives a line of −10.00. A zero or negative result adds no
                        // line.
                        double dTotal = Math.Round(lineItem.dLineTotal * dRate, 2);

                        if (dTotal > 0)
                        {
                            MSPOLineItem lineDiscount = new MSPOLineItem();

                            // Discount lines use the QuickBooks item mapped to ITEM_DISC_PO, and
                            // its name is also used as the formatted item name.
                            lineDiscount.sItem = DB.getQBItem(ITEM_DISC_PO);
                            lineDiscount.sItemFormatted = lineDiscount.sItem;
                            lineDiscount.sNewItemDescription = DB.getQBItemDesc(ITEM_DISC_PO);
                            lineDiscount.sDescription = lineDiscountReader["strDescription"].ToString();
                            // Both total and cost are negative with a quantity of 1, so the line
                            // lowers the PO amount by exactly dTotal.
                            lineDiscount.dLineTotal = -dTotal;
                            lineDiscount.dCost = -dTotal;
                            // Posts to the account that getAccount returns for "Other Revenue", by
                            // way of the override, and is tagged ACC_COGS.
                            lineDiscount.sAccountRevenue = DB.getAccount("N", "Other Revenue", "");
                            lineDiscount.iAccountType = ACC_COGS;

                            lineDiscount.iLineType = TransactionLineTypeEnum.Discount;
                            lineDiscount.dQtyOrdered = 1;
                            lineDiscount.bOverrideItemAccountRef = true;
                            lineDiscount.sOverrideAccount = lineDiscount.sAccountRevenue;
                            lineItems.Add(lineDiscount);
                        }

                    }
                    lineDiscountReader.Close();
                }
                // poTxn keeps a reference to this same list, so the other-charge lines added below
                // also end up in poTxn.lineItems.
                poTxn.lineItems = lineItems;
                reader.Close();


                #region Other Charges
                // Each other-charge row becomes one single-quantity line whose amount is
                // dblAmount, posted to the expense account.
                reader = DB.getDataReader(DB.dbCommand, $"SELECT * FROM tblPOOC WHERE strPONumber ='{(poTxn.sPONumber ?? "").Replace("'", "''")}'");

                while (reader.Read())
                {
                    bool bIsLineTaxable = false;

                    MSPOLineItem lineOC = new MSPOLineItem();

                    lineOC.sItem = DB.getQBItem(ITEM_OC_PO);
                    lineOC.sItemFormatted = lineOC.sItem;
                    lineOC.sNewItemDescription = DB.getQBItemDesc(ITEM_OC_PO);
                    lineOC.sDescription = reader["strDescription"].ToString();
                    lineOC.dLineTotal = Convert.ToDouble(reader["dblAmount"]);
                    lineOC.dCost = Convert.ToDouble(reader["dblAmount"]);
                    lineOC.sAccountRevenue = DB.getAccount("N", "Expense", "");
                    lineOC.iLineType = TransactionLineTypeEnum.OtherCharge;
                    lineOC.iAccountType = ACC_EXP;
                    lineOC.dQtyOrdered = 1;
                    lineOC.bOverrideItemAccountRef = true;
                    lineOC.sOverrideAccount = lineOC.sAccountRevenue;
  
                    // In the UK edition, other-charge lines get no tax code and no line taxes.
                    if (DB.oAccountingPref.sCountryEdition.Equals("UK"))
                    {
                    }
                    else
                    {
                        // A charge counts as taxable when addLineTax returns at least one entry,
                        // and the same call is made again to store those taxes on the line. The
                        // (int) unbox requires lngOCID to be an int column, otherwise it throws
                        // InvalidCastException.
                        bIsLineTaxable = DB.addLineTax((int)reader["lngOCID"], TransactionLineTypeEnum.OtherCharge, "PO").Count > 0;

                        if (bIsLineTaxable)
                        {
                            if (DB.oAccountingPref.bRunVersion12)
                            {
                                lineOC.SalesTaxCodeRef = DB.getAccount("ZT", "", "");
                            }
                            else
                            {
                                lineOC.SalesTaxCodeRef = "TAX";
                            }
                        }
                        else
                        {
                            lineOC.SalesTaxCodeRef = "NON";
                        }


                        /* Line OC Taxes */
                        lineOC.lineTaxes = DB.addLineTax((int)reader["lngOCID"], TransactionLineTypeEnum.OtherCharge, "PO");
                    }

                    // Other charges go after all inventory and discount lines.
                    lineItems.Add(lineOC);
                }
                reader.Close();
                #endregion

                /* Other  Taxes */
                poTxn.lineTaxes = DB.copyPOLineTaxes(poTxn);

                /* Supplier */
                strSQL = $"SELECT * FROM tblSuppliers INNER JOIN tblTaxGroups ON tblSuppliers.lngTaxGroupID = tblTaxGroups.GroupID WHERE SupplierID = '{(poTxn.sSupplierID ?? "").Replace("'", "''")}'";
                // The INNER JOIN on tax groups means a supplier with no matching tax group returns
                // no row, so poTxn.Supplier is left unset.
                reader = DB.getDataReader(DB.dbCommand, strSQL);
                reader.Read();

                if (reader.HasRows)
                {
                    MSSupplier msSupplier = new MSSupplier();

                    msSupplier.sSupplierId = poTxn.sSupplierID;
                    msSupplier.sCompanyName = reader["SupplierName"].ToString();
                    msSupplier.sAddress1 = reader["Address1"].ToString();
                    msSupplier.sAddress2 = reader["Address2"].ToString();
                    msSupplier.sCity = reader["City"].ToString();
                    msSupplier.sState = reader["State"].ToString();
                    msSupplier.sZipCode = reader["ZipCode"].ToString();
                    msSupplier.sCountry = reader["Country"].ToString();
                    msSupplier.sAttention = reader["strAttention"].ToString();
                    // Uses the same search-name rule as createSupplier, so both methods key the
                    // supplier the same way.
                    msSupplier.sSearchBy = DB.oAccountingPref.bByCompanyName ? reader["SupplierName"].ToString() : poTxn.sSupplierID;
                    msSupplier.sTypeofSupplier = reader["TypeofSupplier"].ToString();
                    msSupplier.sEmail = reader["EMail"].ToString();
                    msSupplier.sFedTaxID = reader["FedTaxID"].ToString();
                    msSupplier.sComments = reader["Comments"].ToString();
                    msSupplier.sDefaultPaymentTerm = reader["PaymentTerms"].ToString();
                    msSupplier.sPhone = reader["Phone"].ToString();
                    msSupplier.sFax = reader["Fax"].ToString();
                    msSupplier.sOtherPhone = reader["OtherPhone"].ToString();
                    msSupplier.dCreditLimit = Convert.ToDouble(reader["CreditLimit"].ToString());
                    msSupplier.bActive = Convert.ToBoolean(reader["ysnActive"]);
                    poTxn.Supplier = msSupplier;
                }
                reader.Close();

                
                // The "P" export flag is set only when AddPOToReqSet succeeds, so a failed PO is
                // picked up again on a later run.
                if (AddPOToReqSet(poTxn, iLicenseId))
                {
                    DB.updateExportFlag("P", sNumber);
                }
                else
                {
                    Program.WriteToFile($"There was a problem exporting purchase order: {sNumber}");
                    return false;
                }
            }
            catch (Exception e)
            {
                // Both readers are closed here because an exception can occur while either is
                // open.
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }
                if (lineDiscountReader != null && !lineDiscountReader.IsClosed)
                {
                    lineDiscountReader.Close();
                }
                Program.WriteToFile($"createPO: Error {e.Message}");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets SageAppID to 1 on every row of the preferences table, since there is no WHERE
        /// clause. This overwrites DB.dbCommand's CommandText, and errors are only logged.
        /// </summary>
        public static void updateSuccessStatus()
        {
            try
            {
                DB.dbCommand.CommandText = "UPDATE tblAccounting_Preferences SET SageAppID=1";
                DB.dbCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Program.WriteToFile(e.Message);
            }
        }

        /// <summary>
        /// Returns true only when QuickBooks accepts the invoice. A failed customer or AR-account
        /// add, a failed line or tax step, or a rejected request returns false, and exceptions are
        /// logged and return false.
        /// </summary>
        private static Boolean AddInvToReqSet(MSInvoice msInvoice, int iLicenseId, bool bMultiSubtotal)
        {

            try
            {
                String sAccount = "";
                Boolean bFlag = false;

                Program.WriteToFile("Creating invoice");

                // The message set uses the country and QBFC version from preferences. roeStop
                // makes QuickBooks stop processing at the first failing request.
                IMsgSetRequest requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;

                IInvoiceAdd InvoiceAddRq = requestMsgSet.AppendInvoiceAddRq();
                Program.WriteToFile($"Adding invoice number: {msInvoice.sInvoiceNumber}");
                InvoiceAddRq.RefNumber.SetValue(msInvoice.sInvoiceNumber);

                Program.WriteToFile($"Adding transaction date: {msInvoice.dtmDate.ToShortDateString()}");
                InvoiceAddRq.TxnDate.SetValue(msInvoice.dtmDate);

                Program.WriteToFile($"Adding due date: {msInvoice.dtmDueDate.ToShortDateString()}");
                InvoiceAddRq.DueDate.SetValue(msInvoice.dtmDueDate);

                // The customer must exist before CustomerRef can name it. If it cannot be added,
                // the method returns before the request is sent.
                if (!QueryCustomer(msInvoice.CustomerBillTo.sSearchBy))
                {
                    if (!AddCustomer(msInvoice.CustomerBillTo, msInvoice.CustomerShipTo))
                        return false;
                }

                InvoiceAddRq.CustomerRef.FullName.SetValue(msInvoice.CustomerBillTo.sSearchBy);

                // With an attention name, the bill-to lines shift down by one: attention, company,
                // address 1, address 2. Without one, company starts at Addr1.
                if (!String.IsNullOrEmpty(msInvoice.CustomerBillTo.sAttention))
                {
                    Program.WriteToFile($"Adding Invoice Billing address: {msInvoice.CustomerBillTo.sAttention}");
                    InvoiceAddRq.BillAddress.Addr1.SetValue(msInvoice.CustomerBillTo.sAttention);

                    Program.WriteToFile($"Adding Invoice Billing address: {msInvoice.CustomerBillTo.sCompanyName}");
                    InvoiceAddRq.BillAddress.Addr2.SetValue(msInvoice.CustomerBillTo.sCompanyName);

                    Program.WriteToFile($"Adding Invoice Billing address: {msInvoice.CustomerBillTo.sAddress1}");
                    InvoiceAddRq.BillAddress.Addr3.SetValue(msInvoice.CustomerBillTo.sAddress1);

                    Program.WriteToFile($"Adding Invoice Billing address: {msInvoice.CustomerBillTo.sAddress2}");
                    InvoiceAddRq.BillAddress.Addr4.SetValue(msInvoice.CustomerBillTo.sAddress2);
                }
                else
                {
                    Program.WriteToFile($"Adding Invoice Billing address: {msInvoice.CustomerBillTo.sCompanyName}");
                    InvoiceAddRq.BillAddress.Addr1.SetValue(msInvoice.CustomerBillTo.sCompanyName);

                    Program.WriteToFile($"Adding Invoice Billing address: {msInvoice.CustomerBillTo.sAddress1}");
                    InvoiceAddRq.BillAddress.Addr2.SetValue(msInvoice.CustomerBillTo.sAddress1);

                    Program.WriteToFile($"Adding Invoice Billing address: {msInvoice.CustomerBillTo.sAddress2}");
                    InvoiceAddRq.BillAddress.Addr3.SetValue(msInvoice.CustomerBillTo.sAddress2);
                }

                Program.WriteToFile($"Adding Invoice Billing address: {msInvoice.CustomerBillTo.sCity}");
                InvoiceAddRq.BillAddress.City.SetValue(msInvoice.CustomerBillTo.sCity);

                Program.WriteToFile($"Adding Invoice Billing address: {msInvoice.CustomerBillTo.sState}");
                InvoiceAddRq.BillAddress.State.SetValue(msInvoice.CustomerBillTo.sState);

                Program.WriteToFile($"Adding Invoice Billing address: {msInvoice.CustomerBillTo.sZipCode}");
                InvoiceAddRq.BillAddress.PostalCode.SetValue(msInvoice.CustomerBillTo.sZipCode);

                Program.WriteToFile($"Adding Invoice Billing address: {msInvoice.CustomerBillTo.sCountry}");
                InvoiceAddRq.BillAddress.Country.SetValue(msInvoice.CustomerBillTo.sCountry);

                // Ship-to always carries company and address 1. Addr3 and Addr4 are set only when
                // address 2 or attention is present, so attention always lands in Addr4 even when
                // Addr3 is empty.
                Program.WriteToFile($"Adding Invoice Shipping address: {msInvoice.CustomerShipTo.sCompanyName}");
                InvoiceAddRq.ShipAddress.Addr1.SetValue(msInvoice.CustomerShipTo.sCompanyName);

                Program.WriteToFile($"Adding Invoice Shipping address: {msInvoice.CustomerShipTo.sAddress1}");
                InvoiceAddRq.ShipAddress.Addr2.SetValue(msInvoice.CustomerShipTo.sAddress1);
                
                if (!String.IsNullOrEmpty(msInvoice.CustomerShipTo.sAddress2))
                {
                    Program.WriteToFile($"Adding Invoice Shipping address: {msInvoice.CustomerShipTo.sAddress2}");
                    InvoiceAddRq.ShipAddress.Addr3.SetValue(msInvoice.CustomerShipTo.sAddress2);
                }

                if (!String.IsNullOrEmpty(msInvoice.CustomerShipTo.sAttention))
                {
                    Program.WriteToFile($"Adding Invoice Shipping address: {msInvoice.CustomerShipTo.sAttention}");
                    InvoiceAddRq.ShipAddress.Addr4.SetValue(msInvoice.CustomerShipTo.sAttention);
                }

                Program.WriteToFile($"Adding Invoice Shipping address: {msInvoice.CustomerShipTo.sCity}");
                InvoiceAddRq.ShipAddress.City.SetValue(msInvoice.CustomerShipTo.sCity);

                Program.WriteToFile($"Adding Invoice Shipping address: {msInvoice.CustomerShipTo.sState}");
                InvoiceAddRq.ShipAddress.State.SetValue(msInvoice.CustomerShipTo.sState);

                Program.WriteToFile($"Adding Invoice Shipping address: {msInvoice.CustomerShipTo.sZipCode}");
                InvoiceAddRq.ShipAddress.PostalCode.SetValue(msInvoice.CustomerShipTo.sZipCode);

                Program.WriteToFile($"Adding Invoice Shipping address: {msInvoice.CustomerShipTo.sCountry}");
                InvoiceAddRq.ShipAddress.Country.SetValue(msInvoice.CustomerShipTo.sCountry);

                // The AR account is set only outside multiple-currency mode. It is created if
                // missing, and a failed create aborts the invoice.
                if (!DB.oAccountingPref.bMultipleCurrencyMode)
                {
                    sAccount = DB.getAccount("N", "Accounts Receivable", "");
                    if (!QueryAccount(sAccount))
                    {
                        if (!AddAccount(sAccount, ENAccountType.atAccountsReceivable))
                            return false;
                    }
                    Program.WriteToFile($"Adding AR account: {sAccount}");
                    InvoiceAddRq.ARAccountRef.FullName.SetValue(sAccount);
                }

                if (!String.IsNullOrEmpty(msInvoice.sCustomerPO))
                {
                    Program.WriteToFile($"Adding customer PO number: {msInvoice.sCustomerPO}");
                    InvoiceAddRq.PONumber.SetValue(msInvoice.sCustomerPO);
                }

                // bFlag is reused by each optional reference below. A term that cannot be added
                // only logs a warning, and the invoice goes ahead without TermsRef.
                if (!String.IsNullOrEmpty(msInvoice.sPaymentTerms))
                {
                    bFlag = true;
                    if (!QueryPaymentTerm(msInvoice.sPaymentTerms))
                    {
                        if (!AddPaymentTerm(msInvoice.sPaymentTerms))
                        {
                            Program.WriteToFile($"Warning: Payment term {msInvoice.sPaymentTerms} is not added");
                            bFlag = false;
                        }
                    }
                    if (bFlag)
                    {
                        Program.WriteToFile($"Adding payment term: {msInvoice.sPaymentTerms}");
                        InvoiceAddRq.TermsRef.FullName.SetValue(msInvoice.sPaymentTerms);
                    }
                }

                // The sales rep is referenced by the initials from DB.GetInitials, not by the full
                // name. If the rep is missing and cannot be added, SalesRepRef is left unset.
                if (!String.IsNullOrEmpty(msInvoice.sSalesman))
                {
                    bFlag = true;
                    Program.WriteToFile($"Getting Sales person initial for: {msInvoice.sSalesman}");
                    string sSalesPersonInitial = DB.GetInitials(msInvoice.sSalesman);
                    Program.WriteToFile($"Sales person initial is: {sSalesPersonInitial}");
                    if (!QuerySalesPersonWithName(msInvoice.sSalesman, sSalesPersonInitial))
                    {
                        bFlag = AddSalesperson(msInvoice.sSalesman, sSalesPersonInitial);
                    }
                    if (bFlag)
                    {
                        Program.WriteToFile($"Adding sales person: {msInvoice.sSalesman}");
                        InvoiceAddRq.SalesRepRef.FullName.SetValue(sSalesPersonInitial);
                    }
                }

                if (!String.IsNullOrEmpty(msInvoice.sComments))
                {
                    Program.WriteToFile("Adding invoice comments");
                    InvoiceAddRq.Memo.SetValue(msInvoice.sComments);
                }

                // The customer message is sent only when the program-wide bExportCustomerMsg
                // switch is on, and a failed add leaves it blank.
                if (Program.bExportCustomerMsg)
                {
                    if (!String.IsNullOrEmpty(msInvoice.sCustomerMsg))
                    {
                        bFlag = true;
                        if (!QueryCustomerMsg(msInvoice.sCustomerMsg))
                        {
                            if (!AddCustomerMsg(msInvoice.sCustomerMsg))
                            {
                                Program.WriteToFile("Warning: There was an error pulling the customer message.  Customer message will be blank on invoice.");
                                bFlag = false;
                            }
                        }
                        if (bFlag)
                        {
                            Program.WriteToFile("Adding customer message");
                            InvoiceAddRq.CustomerMsgRef.FullName.SetValue(msInvoice.sCustomerMsg);
                        }
                    }
                }

                // The item named by ITEM_SALESTAX_FOR_0_TAXRATE is set only when not running
                // version 12 and not in the UK edition.
                if (!DB.oAccountingPref.bRunVersion12 && !DB.oAccountingPref.sCountryEdition.Equals("UK"))
                {
                    Program.WriteToFile("Adding sales tax calculated on invoice");
                    InvoiceAddRq.ItemSalesTaxRef.FullName.SetValue(ITEM_SALESTAX_FOR_0_TAXRATE);
                }

                // The class comes from sGroupType and is used only when the QB class preference is
                // on. A class that cannot be added is skipped with a warning.
                if (DB.oAccountingPref.bQBClass)
                {
                    if (!String.IsNullOrEmpty(msInvoice.sGroupType))
                    {
                        bFlag = true;
                        if (!QueryClass(msInvoice.sGroupType))
                        {
                            if (!AddClass(msInvoice.sGroupType))
                            {
                                Program.WriteToFile($"Warning: Class {msInvoice.sGroupType} is not added");
                                bFlag = false;
                            }
                        }
                        if (bFlag)
                        {
                            Program.WriteToFile($"Adding QB class {msInvoice.sGroupType}");
                            InvoiceAddRq.ClassRef.FullName.SetValue(msInvoice.sGroupType);
                        }
                    }
                }

                // Lines must be appended before the request is sent. A failure here returns before
                // DoRequests, so no invoice is written.
                if (!AddInvLinesToReqSet(msInvoice, InvoiceAddRq, iLicenseId, bMultiSubtotal))
                {
                    Program.WriteToFile($"Could not complete invoice {msInvoice.sInvoiceNumber}");
                    return false;
                }

                // Invoice-level taxes are added only when bMultiSubtotal is false. They are also
                // skipped for type "PB" invoices when bAllShipToTaxes is set.
                if (!bMultiSubtotal)
                {
                    bool bIsPlacePreset = false;
                    if (msInvoice.sType.Equals("PB"))
                    {
                        if (DB.oPref.bAllShipToTaxes)
                           bIsPlacePreset =  true;
                    }

                    if (!bIsPlacePreset)
                    {
                        if (!AddInvLinesTaxesToReqSet(msInvoice.lineTaxes, InvoiceAddRq, iLicenseId, bMultiSubtotal))
                        {
                            Program.WriteToFile($"Could not complete invoice {msInvoice.sInvoiceNumber}");
                            return false;
                        }
                    }
                }

                // The set holds one InvoiceAdd request, so only the response at index 0 is
                // examined.
                IMsgSetResponse responseMsgSet = sessionManager.DoRequests(requestMsgSet);

                if (responseMsgSet != null)
                {
                    IResponseList responseList = responseMsgSet.ResponseList;
                    if (responseList != null)
                    {
                        IResponse response = responseList.GetAt(0);
                        // A non-negative status code together with a non-null Detail is treated as
                        // success. Otherwise the status is logged and the method falls through to
                        // false.
                        if (response.StatusCode >= 0)
                        {
                            if (response.Detail != null)
                            {
                                // Expense costs are updated only after QuickBooks accepts the
                                // invoice, and only when the preference is on and the invoice has
                                // expenses.
                                if (DB.oAccountingPref.bUpdateExpenseJE && msInvoice.hasExpenses)
                                {
                                    UpdateExpenseCost(msInvoice);
                                }
                                return true;
                            }
                            Program.WriteToFile($"AddInvToReqSet: {response.StatusCode} {response.StatusMessage}");
                        }
                    }
                }

                // Reached when the response, its list or its Detail is missing, or when the status
                // code is negative.
                return false;
            }
            catch (Exception e)
            {
                Program.WriteToFile($"AddInvToReqSet: Error { e.Message }");
                return false;
            }
        }



    }
}
