/*
 * Turns a consolidated invoice group into one export invoice and sends it, and exports a single
 * customer together with its bill-to details. createConsolidatedInvoice first reads the member
 * invoice numbers of the group. It takes the header, customer and due date from the first member
 * found, then walks every member and appends its product lines, discounts, other charges and
 * expenses to one shared line list. Account and tax codes for each line are picked from the
 * accounting preferences. Only after all members are read is the invoice handed to AddInvToReqSet;
 * a missing member, a failed send or an exception returns false. createCustomer merges a customer
 * record with its bill-to record and adds it only when a lookup by its search name finds nothing.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Collections.Generic;

namespace QuickBooksDesktop
{
    internal partial class QB
    {
        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal, e.g. it's
        /// becomes it''s; a null value comes back as null.
        /// </summary>
        private static string EscapeSql(string sValue)
        {
            return sValue == null ? null : sValue.Replace("'", "''");
        }

        /// <summary>
        /// Builds and exports one invoice for the consolidated number sConsolidatedNumber;
        /// iLicenseId is passed to the period-by-location helper and to AddInvToReqSet, and it also
        /// changes the warehouse lookup. Returns true only when every member invoice was found and
        /// AddInvToReqSet succeeded; every other path logs a message and returns false.
        /// </summary>
        public static Boolean createConsolidatedInvoice(string sConsolidatedNumber, int iLicenseId)
        {
            // The readers are declared outside the try block so the catch handler can close
            // whichever of them is still open when an exception is thrown.
            SqlDataReader SQLreader2 = null, SQLreader = null, SQLreaderD = null;
            try
            {
                
                // One invoice object gets its header from the first member and its lines from
                // every member; lineItems is shared across all members, so lines keep the order in
                // which members and their tables are read.
                MSInvoice invoice = new MSInvoice();
                List<MSInvoiceLineItem> lineItems = new List<MSInvoiceLineItem>();
                // Holds one entry per joined header/detail row, that is one per member invoice
                // number; all of them are read before any member is processed, so the first reader
                // can be closed and reused.
                List<DB.ConsolidatedInvoice> myConsolidatedInvoices = new List<DB.ConsolidatedInvoice>();

                string sInvNumber = "";
                // Set for each member from the multi-subtotal preference of its type; when true,
                // each built line is followed by a tax placeholder line and the invoice-level tax
                // copy at the end is skipped.
                bool taxFound = false;
                // Starts false and becomes true once the first member with rows has filled the
                // invoice header, so header and customer data come from that member only.
                bool firstTimeThru = false;
                string sServiceTaskNumber = "";
                string sLabourRateID = "";
                string sTravelRateID = "";
                string sLineInfo = "";
                // Contract id of the current member, left null when its lngSECID column is empty.
                int? lSECID;


                // Inner join, so a consolidated header with no detail rows yields no members and
                // the member loop below does not run.
                string SQL = string.Format("SELECT tblInvoiceConsolidated.lngConsolidateID, tblInvoiceConsolidated.strConsolidateNumber, tblInvoiceConsolidated.memConsolidatedText, tblInvoiceConsolidated.dtmDate, tblInvoiceConsolidated.sCustomerPO, tblInvoiceConsolidatedDetail.strInvoiceNumber FROM tblInvoiceConsolidated INNER JOIN tblInvoiceConsolidatedDetail ON tblInvoiceConsolidated.lngConsolidateID = tblInvoiceConsolidatedDetail.lngConsolidateID WHERE tblInvoiceConsolidated.strConsolidateNumber = '{0}'", EscapeSql(sConsolidatedNumber));


                SQLreader2 = DB.getDataReader(DB.dbCommand4, SQL);

                //Get Invoices Numbers
                while (SQLreader2.Read())
                {

                    DB.ConsolidatedInvoice myConsolidatedInvoice = new DB.ConsolidatedInvoice();
                    // A direct unboxing cast, so the column must come back as a 32-bit integer or
                    // an exception ends the export.
                    myConsolidatedInvoice.lConsolidateID = (int)SQLreader2["lngConsolidateID"];
                    myConsolidatedInvoice.sInvoiceText = SQLreader2["memConsolidatedText"].ToString();
                    myConsolidatedInvoice.sCon_Invoice = SQLreader2["strConsolidateNumber"].ToString();
                    myConsolidatedInvoice.sCon_PONumber = SQLreader2["sCustomerPO"].ToString();
                    myConsolidatedInvoice.dtmCon_Date = Convert.ToDateTime(SQLreader2["dtmDate"]);
                    myConsolidatedInvoice.sInvoiceNumber = SQLreader2["strInvoiceNumber"].ToString();
                    myConsolidatedInvoices.Add(myConsolidatedInvoice);
                }
                // Closed before the loop because SQLreader2 is reused for the customer, line and
                // charge readers below.
                SQLreader2.Close();


                // Header fields are only set for the first member, but the identifier, account
                // prefixes and taxFound are recomputed for every member and keep the last member's
                // values afterwards.
                foreach (DB.ConsolidatedInvoice itemConsolidatedInvoice in myConsolidatedInvoices)
                {
                    sInvNumber = itemConsolidatedInvoice.sInvoiceNumber;
                    // Reset so a member without a contract id does not carry over the previous
                    // member's value.
                    lSECID = null;
                    // Payment terms are joined with an inner join, so an invoice whose term has no
                    // match in tblPaymentTerms returns no row and is treated as not found. The
                    // service task, requester and transaction type are outer-joined, so an invoice
                    // with no service task still returns a row with null task columns.
                    SQL = string.Format(@"SELECT tblInvoice.*, tblPaymentTerms.sngNumDays, tblServiceTask.memWorkPerformed, strServiceTaskNumber, dtmServiceTaskEndDate, tblRequester.FirstName, tblRequester.LastName, tblTransactionTypes.strDescription AS GroupType, tblServiceTask.strLabourRateID, tblServiceTask.strTravelRateID FROM tblTransactionTypes RIGHT OUTER JOIN tblInvoice INNER JOIN tblPaymentTerms ON tblInvoice.strPaymentTerms = tblPaymentTerms.PaymentTerm ON tblTransactionTypes.lngTransactionTypeID = tblInvoice.lngTransactionTypeID LEFT OUTER JOIN tblServiceRequest INNER JOIN tblServiceTask ON tblServiceRequest.lngServiceRequestID = tblServiceTask.lngServiceRequestID LEFT OUTER JOIN tblRequester ON tblServiceRequest.lngRequesterID = tblRequester.RequesterID ON tblInvoice.strInvoiceNumber = tblServiceTask.strInvoiceNumber WHERE tblInvoice.strInvoiceNumber = '{0}'", EscapeSql(sInvNumber));

                    SQLreader = DB.getDataReader(DB.dbCommand4, SQL);
                    // Only the first row is used; HasRows then tells whether the member exists at
                    // all.
                    SQLreader.Read();
                    if (SQLreader.HasRows)
                    {

                        if (!firstTimeThru)
                        {
                            firstTimeThru = true;

                            // The export invoice carries the consolidated number, date, PO and
                            // text instead of those of the member invoice.
                            invoice.sInvoiceNumber = sConsolidatedNumber;
                            invoice.dtmDate = itemConsolidatedInvoice.dtmCon_Date;
                            // The due date is the consolidated date plus the term's day count; a
                            // term of 30 days puts the due date 30 days after the consolidated
                            // date.
                            invoice.dtmDueDate = invoice.dtmDate.AddDays(Convert.ToDouble(SQLreader["sngNumDays"]));
                            invoice.sPaymentTerms = SQLreader["strPaymentTerms"].ToString();

                            invoice.sCustomerPO = itemConsolidatedInvoice.sCon_PONumber;

                            invoice.sSalesman = SQLreader["strSalesman"].ToString();
                            invoice.sType = SQLreader["strType"].ToString();
                            invoice.sComments = itemConsolidatedInvoice.sInvoiceText;
                            // lngSECID and lngSEID are assigned only when not empty, so a null
                            // column leaves the ids unchanged; the export-type switch below
                            // compares them with 0.
                            if (!String.IsNullOrEmpty(SQLreader["lngSECID"].ToString()))
                                invoice.iSECID = Convert.ToInt32(SQLreader["lngSECID"]);
                            if (!String.IsNullOrEmpty(SQLreader["lngSEID"].ToString()))
                                invoice.iSEID = Convert.ToInt32(SQLreader["lngSEID"]);
                            invoice.sBillTo = SQLreader["strBillTo"].ToString();

                            invoice.lConsolidatedID = itemConsolidatedInvoice.lConsolidateID;

                   

                            SQL = "SELECT CompanyName, Address1, Address2, City, ZipCode, State, Country, strAttention, CompanyName, TypeofCustomer, EMail, tblTaxGroups.GroupCode, Active, tblCustomers.Comments, strDefaultPaymentTerm, Phone, Fax, OtherPhone, CreditLimit, strSalesperson FROM tblCustomers INNER JOIN tblTaxGroups ON tblCustomers.TaxGroupID = tblTaxGroups.GroupID ";
                            // Looks up the bill-to customer on DB.dbCommand2 while SQLreader is
                            // still open on DB.dbCommand4.
                            SQLreader2 = DB.getDataReader(DB.dbCommand2, string.Format("{0} WHERE CustomerID = '{1}'", SQL, EscapeSql(invoice.sBillTo)));
                            SQLreader2.Read();
                            // When the bill-to id has no customer row, or its tax group has no
                            // match in the inner join, CustomerBillTo is not assigned here.
                            if (SQLreader2.HasRows)
                            {
                                MSCustomer oCustomerBillTo = new MSCustomer();

                                oCustomerBillTo.sCustomerId = invoice.sBillTo;
                                oCustomerBillTo.sCompanyName = SQLreader2["CompanyName"].ToString();
                                oCustomerBillTo.sAddress1 = SQLreader2["Address1"].ToString();
                                oCustomerBillTo.sAddress2 = SQLreader2["Address2"].ToString();
                                oCustomerBillTo.sCity = SQLreader2["City"].ToString();
                                oCustomerBillTo.sZipCode = SQLreader2["ZipCode"].ToString();
                                oCustomerBillTo.sState = SQLreader2["State"].ToString();
                                oCustomerBillTo.sCountry = SQLreader2["Country"].ToString();
                                oCustomerBillTo.sAttention = SQLreader2["strAttention"].ToString();
                                // The search name is the company name or the customer id,
                                // depending on bByCompanyName; createCustomer uses the same rule.
                                oCustomerBillTo.sSearchBy = DB.oAccountingPref.bByCompanyName ? SQLreader2["CompanyName"].ToString() : invoice.sBillTo;
                                oCustomerBillTo.sTypeofCustomer = SQLreader2["TypeofCustomer"].ToString();
                                oCustomerBillTo.sEmail = SQLreader2["EMail"].ToString();
                                oCustomerBillTo.sTaxGroup = SQLreader2["GroupCode"].ToString();
                                oCustomerBillTo.sComments = SQLreader2["Comments"].ToString();
                                oCustomerBillTo.sDefaultPaymentTerm = SQLreader2["strDefaultPaymentTerm"].ToString();
                                oCustomerBillTo.sPhone = SQLreader2["Phone"].ToString();
                                oCustomerBillTo.sFax = SQLreader2["Fax"].ToString();
                                oCustomerBillTo.sOtherPhone = SQLreader2["OtherPhone"].ToString();
                                oCustomerBillTo.sSalesperson = SQLreader2["strSalesperson"].ToString();
                                oCustomerBillTo.dCreditLimit = Convert.ToDouble(SQLreader2["CreditLimit"]);
                                oCustomerBillTo.bActive = Convert.ToBoolean(SQLreader2["Active"]);
                                invoice.CustomerBillTo = oCustomerBillTo;
                            }
                            SQLreader2.Close();

                            // Ship-to is set from bill-to; no separate ship-to lookup is made.
                            invoice.CustomerShipTo = invoice.CustomerBillTo;
                        }

                        // Per-member contract id, unlike invoice.iSECID, which was fixed by the
                        // first member; it feeds the line suffix and the period-by-location call.
                        if (!String.IsNullOrEmpty(SQLreader["lngSECID"].ToString()))
                        {
                            lSECID = Convert.ToInt32(SQLreader["lngSECID"]);
                        }
                        sServiceTaskNumber = SQLreader["strServiceTaskNumber"].ToString();
                        sLabourRateID = SQLreader["strLabourRateID"].ToString();
                        sTravelRateID =  SQLreader["strTravelRateID"].ToString();
                        // sLineInfo tags every line with its source: for an SB member invoice 1001
                        // with task 7 it is (Invoice#1001 Task#7), otherwise (Invoice#1001
                        // Contract#n) with n = 0 when lSECID is null. The test uses invoice.sType,
                        // which comes from the first member.
                        if (invoice.sType.Equals("SB"))
                        {
                            sLineInfo = string.Format("(Invoice#{0} Task#{1})", sInvNumber, sServiceTaskNumber);
                        } else
                        {
                            sLineInfo = string.Format("(Invoice#{0} Contract#{1})", sInvNumber, lSECID ?? 0);
                        }
                       
                    }
                    else
                    {
                        // One missing member aborts the whole consolidated export before anything
                        // is sent.
                        SQLreader.Close();
                        Program.WriteToFile(string.Format("Invoice {0} not found", sInvNumber));
                        return false;
                    }
                    SQLreader.Close();

                    //Get Identifier 
                    invoice.sIdentifier = "";
                    // The identifier and account prefixes are reset for each member before the
                    // export type may override them; with any other export type they stay empty, R
                    // and ER.
                    invoice.sAccntRev = "R";
                    invoice.sAccntExpRev = "ER";
                    invoice.sAccntExpenseExp = "EEXP";
                    switch (DB.oAccountingPref.iAccountExportType)
                    {
                        // Contract mode fetches the contract's strContractID and switches to the
                        // CR and CER prefixes only when the invoice has a contract id.
                        case (int)AccountMethodEnum.SECTemplate: //Contract type 
                            if (invoice.iSECID != 0)
                            {
                                invoice.sIdentifier = DB.getDataFieldOnNewCommand(string.Format("SELECT strContractID FROM tblServiceEquipmentContract WHERE lngSECID={0}", invoice.iSECID));
                                invoice.sAccntRev = "CR";
                                invoice.sAccntExpRev = "CER";
                            }
                            break;
                        // Location mode sets the MR and MER prefixes even without an equipment id;
                        // in that case the identifier stays empty.
                        case (int)AccountMethodEnum.MCMN: //Location type
                            if (invoice.iSEID != 0)
                            {
                                invoice.sIdentifier = DB.getDataFieldOnNewCommand(string.Format(@"SELECT tblMCMN.strModelClass + ' ' +  tblMCMN.strModelNumber as MCMN FROM tblMCMN INNER JOIN tblServiceEquipment ON tblMCMN.lngMCMNID = tblServiceEquipment.lngMCMNID WHERE (tblServiceEquipment.lngSEID = {0})", invoice.iSEID));
                            }
                            invoice.sAccntRev = "MR";
                            invoice.sAccntExpRev = "MER";
                            break;
                    }
                    // For a type other than SB or PB, taxFound keeps the previous member's value,
                    // which is false for the first member.
                    if (invoice.sType.Equals("SB"))
                        taxFound = DB.oAccountingPref.bMultiSubtotalSB;
                    else if (invoice.sType.Equals("PB"))
                        taxFound = DB.oAccountingPref.bMultiSubTotalPB;

                    // Taxes of the latest standard line, reused by its tax placeholder; in the UK
                    // edition it stays this empty list.
                    List<MSTaxLine> groupLineTaxes = new List<MSTaxLine>();

                    // Only lines with a shown amount and a positive quantity are exported.
                    SQL = string.Format("SELECT lngLineNumber, dblQS, strItemNumber, dblTax, strDescription, lngSEMID, iLineType, lLabourRateID, dblPrice, tblLaborRate.LaborCode FROM tblInvoiceLineItem LEFT OUTER JOIN tblLaborRate ON tblInvoiceLineItem.lLabourRateID = tblLaborRate.lngID WHERE ysnShowAmount <> 0 AND dblQS > 0 AND strInvoiceNumber ='{0}'", EscapeSql(sInvNumber));

                    // Lines are read on DB.dbCommand, while the per-line lookups below go through
                    // DB.dbCommand2 or getDataFieldOnNewCommand as this reader stays open.
                    SQLreader2 = DB.getDataReader(DB.dbCommand, SQL);
                    while (SQLreader2.Read())
                    {
                        // The line total is the sum of quantity times price over the line's detail
                        // rows, e.g. 2 x 10 plus 1 x 5 gives 25; COALESCE makes a line with no
                        // detail rows total 0 instead of failing the conversion.
                        double dLineTotal = Convert.ToDouble(DB.getDataFieldOnNewCommand(string.Format("SELECT COALESCE(SUM(dblQuantity*dblPrice),0) AS QS FROM tblInvoiceLineItemDetail WHERE (lngLineNumber = {0})", Convert.ToInt32(SQLreader2["lngLineNumber"]))));
                       
                        // There are three paths. Location-mode PB period charges, and no-export PB
                        // period-charge lines when bAllShipToTaxes is set, are expanded by helper
                        // calls into ready-made lines, with the taxed state passed as dblTax > 0.
                        // Every other line is built here. The helper paths skip the rental,
                        // discount and tax placeholder handling below.
                        if (DB.oAccountingPref.iAccountExportType == (int)AccountMethodEnum.MCMN &&  //if location export and PB and Per Meter Charge
                            invoice.sType.Equals("PB") && SQLreader2["strDescription"].ToString().Contains("Period Charge"))
                        {
                            lineItems.AddRange(DB.addMCMNAccount_Period(Convert.ToInt32(SQLreader2["lngLineNumber"]), invoice,dLineTotal, (Convert.ToDouble(SQLreader2["dblTax"]) > 0)));
                        }
                        else
                        if (DB.oAccountingPref.iAccountExportType == (int)AccountMethodEnum.None &&  //No export 
                            invoice.sType.Equals("PB") && DB.oPref.bAllShipToTaxes && (TransactionLineTypeEnum)SQLreader2["iLineType"] == TransactionLineTypeEnum.PeriodCharge)
                        {
                            // lSECID falls back to 0 when the member has no contract.
                            lineItems.AddRange(DB.addPeriodInvoicebyLocation(Convert.ToInt32(SQLreader2["lngLineNumber"]), sInvNumber, lSECID ?? 0, dLineTotal, (Convert.ToDouble(SQLreader2["dblTax"]) > 0), iLicenseId));
                        } else
                        {
                            MSInvoiceLineItem oLineItem = new MSInvoiceLineItem();
                            oLineItem.iLineNumber = Convert.ToInt32(SQLreader2["lngLineNumber"]);
                            oLineItem.dQS = Convert.ToDouble(SQLreader2["dblQS"]);
                            oLineItem.sItem = SQLreader2["strItemNumber"].ToString();
                            // An empty source description becomes No Description without the
                            // source suffix; otherwise the suffix is appended.
                            oLineItem.sDescription = String.IsNullOrEmpty(SQLreader2["strDescription"].ToString()) ? "No Description" : string.Format("{0} {1}", SQLreader2["strDescription"].ToString(), sLineInfo);
                            oLineItem.dTax = Convert.ToDouble(SQLreader2["dblTax"]);
                            oLineItem.dPrice = Convert.ToDouble(SQLreader2["dblPrice"]);
                            // Null ids map to 0; a zero lSEMID later means the line has no meter.
                            oLineItem.lSEMID = (!String.IsNullOrEmpty(SQLreader2["lngSEMID"].ToString())) ? Convert.ToInt32(SQLreader2["lngSEMID"]) : 0;
                            oLineItem.lLabourRateID = (!String.IsNullOrEmpty(SQLreader2["lLabourRateID"].ToString())) ? Convert.ToInt32(SQLreader2["lLabourRateID"]) : 0;
                            oLineItem.sRateID = SQLreader2["LaborCode"].ToString();
                            // Parses the line type from the column text and falls back to Unknown
                            // when the column is null.
                            oLineItem.iLineType = (TransactionLineTypeEnum)((!String.IsNullOrEmpty(SQLreader2["iLineType"].ToString()))? Enum.Parse(typeof(TransactionLineTypeEnum), SQLreader2["iLineType"].ToString()): TransactionLineTypeEnum.Unknown);
                            oLineItem.dLineTotal = dLineTotal;

                            // With warehouse tracking, the line's warehouse id is taken from its
                            // detail; license 3179 sends the warehouse name looked up from that id
                            // instead.
                            if (DB.oAccountingPref.bItemWarehouse)
                            {
                                string sWarehouse = DB.getDataField(DB.dbCommand2, String.Format("SELECT strWarehouseID FROM tblInvoiceLineItemDetail WHERE lngLineNumber={0}", oLineItem.iLineNumber));
                                if (iLicenseId == 3179)
                                {
                                    sWarehouse = DB.getDataField(DB.dbCommand2, String.Format("SELECT WarehouseName FROM tblWarehouses WHERE WarehouseID='{0}'", EscapeSql(sWarehouse)));
                                }
                                oLineItem.sWarehouse = sWarehouse;
                            }

                            // Rental quantity is subtracted so that only the remainder is
                            // exported, e.g. 5 on the line with 2 rented leaves 3. When nothing is
                            // left, the line is skipped entirely, with no discount or tax
                            // placeholder.
                            if (DB.oPref.bUpdateRentalStatus)
                            {
                                double dRentQty = Convert.ToDouble(DB.getDataField(DB.dbCommand2, String.Format("SELECT COALESCE(SUM(dblQuantity),0) AS QS FROM tblInvoiceLineItemDetail WHERE(ysnRental <> 0) AND (lngLineNumber = {0})", oLineItem.iLineNumber)));
                                oLineItem.dQS = oLineItem.dQS - dRentQty;

                                if (oLineItem.dQS <= 0)
                                {
                                    Program.WriteToFile(String.Format("Skip line as line Qty for item {0} (Qty - Rental Qty) is zero", sInvNumber));
                                    continue;
                                }
                            }

                            // Inventory lines keep their item, and the revenue account comes from
                            // the member's prefix, the item and the identifier.
                            if (!String.IsNullOrEmpty(oLineItem.sItem))//if we have an inventory item
                            {
                                MSItem inventoryItem = DB.GetMSItem(oLineItem.sItem);
                                oLineItem.inventoryItem = inventoryItem;

                                // SB lines take the inventory item's own description plus the
                                // suffix; other types keep the line text with CR and LF removed.
                                if(invoice.sType.Equals("SB"))
                                {
                                    oLineItem.sDescription = string.Format("{0} {1}", inventoryItem.sDescription, sLineInfo);
                                }
                                else
                                {
                                    oLineItem.sDescription = oLineItem.sDescription.Replace("\n", "").Replace("\r", "");//We have to remove any line break characters from the description
                                }
                                oLineItem.sAccountRevenue = DB.getAccount(invoice.sAccntRev, oLineItem.sItem, invoice.sIdentifier);
                                oLineItem.iAccountType = ACC_INCOME;
                                oLineItem.bInventoryItem = true;
                                oLineItem.sItemFormatted = inventoryItem.sItemFormatted;
                            }
                            else //Non Inventory item
                            {
                                // Non-inventory lines are mapped to configured item names: PB
                                // lines to period billing items, SB lines to labor or travel
                                // items. Lines of any other type keep their item and get no
                                // account here.
                                if (invoice.sType.Equals("PB"))
                                {
                                    oLineItem.iAccountType = ACC_INCOME;
                                    //if we are in MCMN mode, we need to map the Per meter Item and the current description override
                                    oLineItem.sNewItemDescription = DB.getQBItemDesc(ITEM_PB);

                                    // For location-mode meter totals, a line without a meter id
                                    // uses the generic period item and the fixed period billing
                                    // account. A line with a meter id uses an item, description
                                    // and account keyed by that meter's model class and number.
                                    if (DB.oAccountingPref.iAccountExportType == (int)AccountMethodEnum.MCMN && oLineItem.sDescription.Contains("Total Meter Charge"))
                                    {
                                        if (oLineItem.lSEMID == 0)
                                        {
                                            oLineItem.sItem = DB.getQBItem(ITEM_PB);
                                            oLineItem.sDescription = DB.getQBItemDesc(ITEM_PB);
                                            oLineItem.sAccountRevenue = DB.getAccount("N", "Period Billing Revenue", "");
                                        }
                                        else
                                        {
                                            string sMCMN = DB.getMeterMCMN(oLineItem.lSEMID);
                                            oLineItem.sItem = DB.getQBItem(string.Format("{0} ({1})", ITEM_MCMN, sMCMN));
                                            oLineItem.sDescription = DB.getQBItemDesc(string.Format("{0} ({1})", ITEM_MCMN, sMCMN));
                                            oLineItem.sAccountRevenue = DB.getAccount(invoice.sAccntRev, "", sMCMN);
                                        }
                                    }
                                    else //All other items
                                    {
                                        //if we are in Contracts Mode
                                        if (DB.oAccountingPref.iAccountExportType == (int)AccountMethodEnum.SECTemplate)
                                        {
                                            oLineItem.sAccountRevenue = DB.getAccount(invoice.sAccntRev, "", invoice.sIdentifier);
                                            oLineItem.sItem = DB.getQBItem(string.Format("{0} ({1})", ITEM_PB, invoice.sIdentifier));
                                            if (oLineItem.sDescription.Contains("Total Meter Charge") && oLineItem.lSEMID != 0)
                                            {
                                                string sMeterInfo = DB.getMeterInfo(oLineItem.lSEMID);
                                                oLineItem.sDescription = DB.getQBItemDesc(string.Format("{0} ({1})", ITEM_PB, invoice.sIdentifier)) + sMeterInfo;
                                            }
                                            else
                                                oLineItem.sDescription = DB.getQBItemDesc(string.Format("{0} ({1})", ITEM_PB, invoice.sIdentifier));
                                        }

                                        //No mapping needed for Account. 
                                        else
                                        {
                                            // Any other mode uses the generic period billing item
                                            // and the fixed period billing revenue account.
                                            oLineItem.sItem = DB.getQBItem(ITEM_PB);
                                            oLineItem.sDescription = DB.getQBItemDesc(ITEM_PB);
                                            oLineItem.sAccountRevenue = DB.getAccount("N", "Period Billing Revenue", "");
                                        }
                                    }
                                    // Every PB non-inventory line ends with the member suffix.
                                    oLineItem.sDescription = oLineItem.sDescription + " " + sLineInfo;
                                }
                                else
                                if (invoice.sType.Equals("SB"))
                                {
                                    oLineItem.iAccountType = ACC_INCOME;

                                    // Labor and travel totals are recognised by their description
                                    // prefix and mapped with the task's rate ids. With
                                    // bRateByTechnician, lines typed Labor or Travel use the
                                    // line's own labor code instead. Any other SB line keeps its
                                    // item and gets no revenue account here.
                                    if (oLineItem.sDescription.StartsWith("Total Labor :")|| oLineItem.sDescription.StartsWith("Total Labor Used on this call :"))
                                    {
                                        oLineItem.sItem = DB.getQBItem(string.Format("{0} ({1})", ITEM_SB_LABOR, sLabourRateID));
                                        oLineItem.sDescription = DB.getQBItemDesc(string.Format("{0} ({1})", ITEM_SB_LABOR, sLabourRateID));
                                        oLineItem.sAccountRevenue = DB.getAccount("LR", "", sLabourRateID);
                                    }
                                    else
                                    if (oLineItem.sDescription.StartsWith("Total Travel :") || oLineItem.sDescription.StartsWith("Total Travel Used on this call :"))
                                    {
                                        oLineItem.sItem = DB.getQBItem(string.Format("{0} ({1})", ITEM_SB_TRAVEL, sTravelRateID));
                                        oLineItem.sDescription = DB.getQBItemDesc(string.Format("{0} ({1})", ITEM_SB_TRAVEL, sTravelRateID));
                                        oLineItem.sAccountRevenue = DB.getAccount("TR", "", sTravelRateID);
                                    }
                                    else
                                    if (DB.oPref.bRateByTechnician && oLineItem.iLineType == TransactionLineTypeEnum.Labor)
                                    {
                                        oLineItem.sItem = DB.getQBItem(string.Format("{0} ({1})", ITEM_SB_LABOR, oLineItem.sRateID));
                                        oLineItem.sDescription = DB.getQBItemDesc(string.Format("{0} ({1})", ITEM_SB_LABOR, oLineItem.sRateID));
                                        oLineItem.sAccountRevenue = DB.getAccount("LR", "", oLineItem.sRateID);
                                    }
                                    else
                                    if (DB.oPref.bRateByTechnician && oLineItem.iLineType == TransactionLineTypeEnum.Travel)
                                    {
                                        oLineItem.sItem = DB.getQBItem(string.Format("{0} ({1})", ITEM_SB_TRAVEL, oLineItem.sRateID));
                                        oLineItem.sDescription = DB.getQBItemDesc(string.Format("{0} ({1})", ITEM_SB_TRAVEL, oLineItem.sRateID));
                                        oLineItem.sAccountRevenue = DB.getAccount("TR", "", oLineItem.sRateID);
                                    }

                                    // sNewItemDescription keeps the mapped text without the
                                    // suffix, and then the suffix is added to the line
                                    // description.
                                    oLineItem.sNewItemDescription = oLineItem.sDescription;
                                    oLineItem.sDescription = oLineItem.sDescription + " " + sLineInfo;
                                }
                            }
                            // The UK edition takes the sales tax code from the tax id on the
                            // line's detail and attaches no line taxes. Other editions choose TAX
                            // or NON from dTax, or the ZT account code when bRunVersion12 is set,
                            // and attach the line's tax rows.
                            if (DB.oAccountingPref.sCountryEdition.Equals("UK"))
                            {
                                int lngLineTaxID = Convert.ToInt32(DB.getDataField(DB.dbCommand2, String.Format("SELECT lngTaxID FROM tblInvoiceLineItemDetail WHERE (lngLineNumber = {0})", oLineItem.iLineNumber)));
                                oLineItem.SalesTaxCodeRef = DB.getAccount("T", lngLineTaxID.ToString(), "Tax Collected");
                            }
                            else
                            {
                                if (oLineItem.dTax > 0)
                                {
                                    if (DB.oAccountingPref.bRunVersion12)
                                    {
                                        oLineItem.SalesTaxCodeRef = DB.getAccount("ZT", "", "");
                                    }
                                    else
                                    {
                                        oLineItem.SalesTaxCodeRef = "TAX";
                                    }
                                }
                                else
                                    oLineItem.SalesTaxCodeRef = "NON";

                                groupLineTaxes = DB.addLineTax(oLineItem.iLineNumber, oLineItem.iLineType, "INV");
                                oLineItem.lineTaxes = groupLineTaxes;
                            }
                            // The line is added before its discounts and placeholder, so each
                            // discount follows the line it reduces.
                            lineItems.Add(oLineItem);





                            //Adding Line Discount
                            SQLreaderD = DB.getDataReader(DB.dbCommand2, String.Format("SELECT * FROM tblInvoiceLineItemDiscount WHERE lngLineNumber ={0}", oLineItem.iLineNumber));
                            // Each discount row gives the rate times the line total, rounded to
                            // two places with Math.Round's to-even midpoint rule, e.g. 0.1 x 200 =
                            // 20 becomes a line of -20. Zero or negative results add nothing.
                            while (SQLreaderD.Read())
                            {
                                double dDiscount =Math.Round(oLineItem.dLineTotal * Convert.ToDouble(SQLreaderD["dblRate"]),2);
                                if(dDiscount > 0 )
                                {                        
                                    MSInvoiceLineItem oLineDiscount = new MSInvoiceLineItem();

                                    oLineDiscount.sItem = DB.getQBItem(ITEM_DISC_INV);
                                    oLineDiscount.sNewItemDescription = DB.getQBItemDesc(ITEM_DISC_INV);
                                    oLineDiscount.sDescription = SQLreaderD["strDescription"].ToString();
                                    // Stored as a negative total, with the fixed expense account
                                    // also set as the override account.
                                    oLineDiscount.dLineTotal = - dDiscount;
                                    oLineDiscount.sAccountExpense = DB.getAccount("N", "Expense", "");
                                    oLineDiscount.iAccountType = ACC_EXP;
                                    oLineDiscount.iLineType = TransactionLineTypeEnum.Discount;

                                    oLineDiscount.bOverrideItemAccountRef = true;
                                    oLineDiscount.sOverrideAccount = oLineDiscount.sAccountExpense;

                                // The discount inherits the taxable state of its parent line; in
                                // the UK edition no tax code is set on it.
                                if (DB.oAccountingPref.sCountryEdition.Equals("UK"))
                                {

                                }
                                else
                                {
                                    if (oLineItem.dTax > 0)
                                    {
                                        if (DB.oAccountingPref.bRunVersion12)
                                        {
                                            oLineDiscount.SalesTaxCodeRef = DB.getAccount("ZT", "", "");
                                        }
                                        else
                                        {
                                            oLineDiscount.SalesTaxCodeRef = "TAX";
                                        }
                                    }
                                    else
                                        oLineDiscount.SalesTaxCodeRef = "NON";
                                }
                                lineItems.Add(oLineDiscount);
                                }
                                
                            }
                            SQLreaderD.Close();

                            // The placeholder follows the line and its discounts and carries
                            // groupLineTaxes, the taxes of the line just built.
                            if (taxFound)
                            {
                                MSInvoiceLineItem oTaxPlaceHolder = new MSInvoiceLineItem();
                                oTaxPlaceHolder.iLineType = TransactionLineTypeEnum.TaxPlaceHolder;
                                oTaxPlaceHolder.lineTaxes = groupLineTaxes;
                                lineItems.Add(oTaxPlaceHolder);
                            }
                        }
                    }
                    // Assigns the same shared list on each pass; after the last member it holds
                    // all members' lines.
                    invoice.lineItems = lineItems;
                    SQLreader2.Close();

                    // The member's other charges become lines on the fixed other-charge item. Each
                    // line's total is the charge amount, no quantity is set, and the other revenue
                    // account is set as the override.
                    SQLreader2 = DB.getDataReader(DB.dbCommand, string.Format("SELECT * FROM tblInvoiceOC WHERE strInvoiceNumber ='{0}'", EscapeSql(sInvNumber)));
                    while (SQLreader2.Read())
                    {
                        bool isLineTaxable = false;
                        MSInvoiceLineItem oLineItem = new MSInvoiceLineItem();
                        oLineItem.sItem = DB.getQBItem(ITEM_OC);
                        oLineItem.sNewItemDescription = DB.getQBItemDesc(ITEM_OC);
                        oLineItem.sDescription = SQLreader2["strDescription"].ToString();
                        oLineItem.dLineTotal = Convert.ToDouble(SQLreader2["dblAmount"]);
                        oLineItem.sAccountRevenue = DB.getAccount("N", "Other Revenue", "");
                        oLineItem.iLineType = TransactionLineTypeEnum.OtherCharge;
                        oLineItem.bOverrideItemAccountRef = true;
                        oLineItem.sOverrideAccount = oLineItem.sAccountRevenue;

                        if (DB.oAccountingPref.sCountryEdition.Equals("UK"))
                        {

                        }
                        else
                        {
                            // Taxability and tax rows come from the charge id; the UK edition
                            // leaves both unset.
                            isLineTaxable = DB.isLineTaxable((int)SQLreader2["lngOCID"], TransactionLineTypeEnum.OtherCharge);
                            if (isLineTaxable)
                            {
                                if (DB.oAccountingPref.bRunVersion12)
                                {
                                    oLineItem.SalesTaxCodeRef = DB.getAccount("ZT", "", "");
                                }
                                else
                                {
                                    oLineItem.SalesTaxCodeRef = "TAX";
                                }
                            }
                            else
                                oLineItem.SalesTaxCodeRef = "NON";


                            oLineItem.lineTaxes = DB.addLineTax((int)SQLreader2["lngOCID"], TransactionLineTypeEnum.OtherCharge, "INV");
                        }

                        lineItems.Add(oLineItem);

                        if (taxFound)
                        {
                            MSInvoiceLineItem oTaxPlaceHolder = new MSInvoiceLineItem();
                            oTaxPlaceHolder.iLineType = TransactionLineTypeEnum.TaxPlaceHolder;
                            oTaxPlaceHolder.lineTaxes = oLineItem.lineTaxes;
                            lineItems.Add(oTaxPlaceHolder);
                        }
                    }
                    SQLreader2.Close();

                    // Expenses become lines with quantity 1, the price as total and the cost kept.
                    // Revenue and expense accounts come from the member's expense prefixes, the
                    // expense type id and the identifier.
                    SQLreader2 = DB.getDataReader(DB.dbCommand, string.Format("SELECT * FROM tblInvoiceExpenses WHERE strInvoiceNumber ='{0}'", EscapeSql(sInvNumber)));
                    while (SQLreader2.Read())
                    {
                        bool isLineTaxable = false;
                        MSInvoiceLineItem oLineItem = new MSInvoiceLineItem();
                        // Both the item name and its description are read from tblExpenseTypes by
                        // the row's expense type id.
                        oLineItem.sItem = DB.getDataFieldOnNewCommand(string.Format("SELECT strName FROM tblExpenseTypes WHERE lngExpenseTypeID={0}", SQLreader2["lngExpenseTypeID"]));
                        oLineItem.sNewItemDescription = DB.getDataFieldOnNewCommand(string.Format("SELECT strDescription FROM tblExpenseTypes WHERE lngExpenseTypeID={0}", SQLreader2["lngExpenseTypeID"]));
                        oLineItem.sDescription = string.Format("{0} {1}", SQLreader2["strDescription"].ToString(), sLineInfo);
                        oLineItem.dLineTotal = Convert.ToDouble(SQLreader2["dblPrice"]);
                        oLineItem.sAccountRevenue = DB.getAccount(invoice.sAccntExpRev, SQLreader2["lngExpenseTypeID"].ToString(), invoice.sIdentifier);
                        oLineItem.sAccountExpense = DB.getAccount(invoice.sAccntExpenseExp, SQLreader2["lngExpenseTypeID"].ToString(), invoice.sIdentifier);
                        oLineItem.dQS = 1;
                        oLineItem.iLineType = TransactionLineTypeEnum.Expense;
                        oLineItem.dCost = Convert.ToDouble(SQLreader2["dblCost"]);
                        oLineItem.bOverrideItemAccountRef = true;
                        oLineItem.sOverrideAccount = oLineItem.sAccountRevenue;

                        if (DB.oAccountingPref.sCountryEdition.Equals("UK"))
                        {

                        }
                        else
                        {
                            // As with other charges, taxability and tax rows come from the expense
                            // id, and the UK edition sets neither.
                            isLineTaxable = DB.isLineTaxable((int)SQLreader2["lngExpID"], TransactionLineTypeEnum.Expense);
                            if (isLineTaxable)
                            {
                                if (DB.oAccountingPref.bRunVersion12)
                                {
                                    oLineItem.SalesTaxCodeRef = DB.getAccount("ZT", "", "");
                                }
                                else
                                {
                                    oLineItem.SalesTaxCodeRef = "TAX";
                                }
                            }
                            else
                                oLineItem.SalesTaxCodeRef = "NON";

                            oLineItem.lineTaxes = DB.addLineTax((int)SQLreader2["lngExpID"], TransactionLineTypeEnum.Expense, "INV");
                        }
                        lineItems.Add(oLineItem);

                        if (taxFound)
                        {
                            MSInvoiceLineItem oTaxPlaceHolder = new MSInvoiceLineItem();
                            oTaxPlaceHolder.iLineType = TransactionLineTypeEnum.TaxPlaceHolder;
                            oTaxPlaceHolder.lineTaxes = oLineItem.lineTaxes;
                            lineItems.Add(oTaxPlaceHolder);
                        }

                    }
                    SQLreader2.Close();

                    // Without per-line placeholders, the invoice-level taxes are recomputed after
                    // each member, so the value left is the one computed after the last member.
                    if (!taxFound)
                    {
                        invoice.lineTaxes = DB.copyInvoiceLineTaxes(invoice);
                    }
                    SQLreader2.Close();
                }

                // Sent once after all members. On success the consolidated id is flagged with C,
                // and the backend table receives sInvNumber, which by then holds the last member's
                // number. An empty group still reaches this call with the header never filled.
                if (AddInvToReqSet(invoice, iLicenseId, taxFound))
                {
                    DB.updateExportFlag("C", invoice.lConsolidatedID.ToString());
                    DB.addToBackendTable(sInvNumber, invoice.sType, invoice.lConsolidatedID.ToString());
                }
                else
                {
                    Program.WriteToFile(String.Format("There was a problem exporting invoice: {0}", sInvNumber));
                    return false;
                }


            }
            catch (Exception ex)
            {
                // Closes whichever readers are still open before logging; an exception anywhere in
                // the export ends with false.
                foreach (SqlDataReader reader in new[] { SQLreader2, SQLreader, SQLreaderD })
                {
                    if (reader != null && !reader.IsClosed)
                    {
                        reader.Close();
                    }
                }
                Program.WriteToFile(string.Format("createConsolidatedInvoice: Error {0}", ex.Message));
                return false;
            }
            return true;
        }
        /// <summary>
        /// Exports customer sNumber with billing fields from sBillToNumber, which defaults to the
        /// BillToID stored for the customer in tblBillTo. Returns true when the customer already
        /// exists or was added, and false on a failed add or an exception.
        /// </summary>
        public static Boolean createCustomer(string sNumber, string sBillToNumber=null)
        {
            SqlDataReader SQLreader = null;

            try
            {
                MSCustomer oCustomer = new MSCustomer();

                if( String.IsNullOrEmpty(sBillToNumber))
                {
                    sBillToNumber = DB.getDataField(DB.dbCommand, String.Format("SELECT BillToID FROM tblBillTo WHERE CustomerID='{0}'", EscapeSql(sNumber)));
                }

                // The same customer query as the bill-to lookup in createConsolidatedInvoice; the
                // inner join to tax groups makes a customer whose tax group is missing read as not
                // found.
                string SQL = "SELECT CompanyName, Address1, Address2, City, ZipCode, Country, strAttention, CompanyName, TypeofCustomer, EMail, tblTaxGroups.GroupCode, Active, tblCustomers.Comments, strDefaultPaymentTerm, Phone, Fax, OtherPhone, CreditLimit, strSalesperson, State FROM tblCustomers INNER JOIN tblTaxGroups ON tblCustomers.TaxGroupID = tblTaxGroups.GroupID ";
                SQLreader = DB.getDataReader(DB.dbCommand, string.Format("{0} WHERE CustomerID = '{1}'", SQL, EscapeSql(sNumber)));
                SQLreader.Read();
                // A missing customer row leaves oCustomer's fields unset, including sSearchBy,
                // which the lookup below uses.
                if (SQLreader.HasRows)
                {

                    oCustomer.sCustomerId = sNumber;
                    oCustomer.sCompanyName = SQLreader["CompanyName"].ToString();
                    oCustomer.sAddress1 = SQLreader["Address1"].ToString();
                    oCustomer.sAddress2 = SQLreader["Address2"].ToString();
                    oCustomer.sCity = SQLreader["City"].ToString();
                    oCustomer.sState = SQLreader["State"].ToString();
                    oCustomer.sZipCode = SQLreader["ZipCode"].ToString();
                    oCustomer.sCountry = SQLreader["Country"].ToString();
                    oCustomer.sAttention = SQLreader["strAttention"].ToString();
                    oCustomer.sSearchBy = DB.oAccountingPref.bByCompanyName ? SQLreader["CompanyName"].ToString() : sNumber;
                    oCustomer.sTypeofCustomer = SQLreader["TypeofCustomer"].ToString();
                    oCustomer.sEmail = SQLreader["EMail"].ToString();
                    oCustomer.sTaxGroup = SQLreader["GroupCode"].ToString();
                    oCustomer.sComments = SQLreader["Comments"].ToString();
                    oCustomer.sDefaultPaymentTerm = SQLreader["strDefaultPaymentTerm"].ToString();
                    oCustomer.sPhone = SQLreader["Phone"].ToString();
                    oCustomer.sFax = SQLreader["Fax"].ToString();
                    oCustomer.sOtherPhone = SQLreader["OtherPhone"].ToString();
                    oCustomer.sSalesperson = SQLreader["strSalesperson"].ToString();
                    oCustomer.dCreditLimit = Convert.ToDouble(SQLreader["CreditLimit"].ToString());
                    oCustomer.bActive = Convert.ToBoolean(SQLreader["Active"]);
                }
                SQLreader.Close();

                // The bill-to record is read with the same query. When found, sCustomerId is
                // replaced by the bill-to id, while sSearchBy still names the customer itself.
                SQLreader = DB.getDataReader(DB.dbCommand, string.Format("{0} WHERE CustomerID = '{1}'", SQL, EscapeSql(sBillToNumber)));
                SQLreader.Read();
                if (SQLreader.HasRows)
                {
                    oCustomer.sCustomerId = sBillToNumber;
                    oCustomer.sBillingCustomerName = SQLreader["CompanyName"].ToString();
                    oCustomer.sBillingAddress1 = SQLreader["Address1"].ToString();
                    oCustomer.sBillingAddress2 = SQLreader["Address2"].ToString();
                    oCustomer.sBillingCity = SQLreader["City"].ToString();
                    oCustomer.sBillingState = SQLreader["State"].ToString();
                    oCustomer.sBillingZipCode = SQLreader["ZipCode"].ToString();
                    oCustomer.sBillingCountry = SQLreader["Country"].ToString();
                    oCustomer.sBillingSearchBy = DB.oAccountingPref.bByCompanyName ? SQLreader["CompanyName"].ToString() : sBillToNumber;
                }
                SQLreader.Close();

                // Only a customer not found by its search name is added and then flagged CUST
                // under sNumber; an existing one returns true without any update.
                if (!QueryCustomer(oCustomer.sSearchBy))
                {
                    if (!AddCustomer(oCustomer))
                    {
                        return false;
                    }
                    DB.updateExportFlag("CUST", sNumber);
                }
            }
            catch (Exception ex)
            {
                // Closes the reader if the exception left it open.
                if (SQLreader != null && !SQLreader.IsClosed)
                {
                    SQLreader.Close();
                }
                Program.WriteToFile(string.Format("createCustomer: Error {0}", ex.Message));
                return false;
            }
            return true;
        }

    }
}
