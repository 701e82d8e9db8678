/*
 * Builds one invoice from the service database and passes it to AddInvToReqSet for export.
 * createInvoice first reads the invoice header. It then picks revenue account codes and an
 * identifier from the account export preference. Next it collects line items in a fixed order:
 * invoice lines with their per-line discounts, then other charges, then expenses. Each of these
 * may be followed by a tax placeholder line when bCalculateTax is on. Bill-to and ship-to
 * customers are loaded next, and the invoice is flagged as exported only after AddInvToReqSet
 * succeeds. Each failure path logs through Program.WriteToFile and returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Interop.QBFC13;
using System.Data.SqlClient;

namespace QuickBooksDesktop
{
    partial class QB
    {
        /// <summary>
        /// Returns true only when the invoice was found, assembled and accepted by AddInvToReqSet;
        /// a missing invoice, a rejected request or any exception logs a message and returns false
        /// instead of throwing. iLicenseId is compared against fixed values below to switch on
        /// per-license variants of comments, identifiers, tax handling and line splitting.
        /// </summary>
        public static bool createInvoice(String sNumber, int iLicenseId)
        {
            // Declared outside the try so the catch block can close whichever reader is still
            // open. oReader is reused for each top-level query on DB.dbCommand; oReaderR only
            // reads line discounts on DB.dbCommand2.
            SqlDataReader oReader = null, oReaderR = null;
            try
            {
                MSInvoice oInvoice = new MSInvoice();
                List<MSInvoiceLineItem> oLines = new List<MSInvoiceLineItem>();
                // Decides whether a tax placeholder line is appended after every exported line;
                // when it stays false, the invoice-level tax list is copied instead near the end.
                bool bCalculateTax = false;
                // Guards the location-tax period-charge branch so that only the first matching
                // line goes through addPeriodInvoicebyLocation.
                bool bLocationTaxExported = false;

                String sQuery;
                // Inner join to tblPaymentTerms means an invoice whose payment term has no
                // matching row returns nothing and is reported as not found. The service task and
                // requester come in through outer joins on the invoice number, so a non-service
                // invoice still returns a row with nulls there. If several tasks share the invoice
                // number, only the first row read is used. Single quotes in sNumber are doubled so
                // the value stays inside the quoted literal.
                sQuery = String.Format(@"SELECT tblInvoice.*, tblPaymentTerms.sngNumDays, 
                                tblServiceTask.memWorkPerformed, strServiceTaskNumber, dtmServiceTaskEndDate, 
                                tblRequester.FirstName, tblRequester.LastName, 
                                tblTransactionTypes.strDescription AS GroupType, 
                                tblServiceTask.strLabourRateID, tblServiceTask.strTravelRateID 
                                FROM tblTransactionTypes 
                                RIGHT OUTER JOIN tblInvoice INNER JOIN tblPaymentTerms ON tblInvoice.strPaymentTerms = tblPaymentTerms.PaymentTerm ON tblTransactionTypes.lngTransactionTypeID = tblInvoice.lngTransactionTypeID 
                                LEFT OUTER JOIN tblServiceRequest INNER JOIN tblServiceTask ON tblServiceRequest.lngServiceRequestID = tblServiceTask.lngServiceRequestID 
                                LEFT OUTER JOIN tblRequester ON tblServiceRequest.lngRequesterID = tblRequester.RequesterID ON tblInvoice.strInvoiceNumber = tblServiceTask.strInvoiceNumber
                                WHERE tblInvoice.strInvoiceNumber = '{0}'", (sNumber ?? "").Replace("'", "''"));

                oReader = DB.getDataReader(DB.dbCommand, sQuery);
                // Only one Read is made; HasRows then tells whether that row exists before any
                // column is touched.
                oReader.Read();
                if (oReader.HasRows)
                {
                    oInvoice.sInvoiceNumber = sNumber;
                    // Total is subtotal + other charges + expenses − discount + tax; for example
                    // 100 + 10 + 5 − 15 + 8 gives 108. This total later decides whether tax
                    // placeholders are used.
                    oInvoice.dTotalAmount = Convert.ToDouble(oReader["dblSubtotal"]) + Convert.ToDouble(oReader["dblOC"]) + Convert.ToDouble(oReader["dblExpense"]) - Convert.ToDouble(oReader["dblDiscount"]) + Convert.ToDouble(oReader["dblTax"]);
                    oInvoice.sType = oReader["strType"].ToString();
                    oInvoice.dSubTotal = Convert.ToDouble(oReader["dblSubtotal"]);
                    oInvoice.dTax = Convert.ToDouble(oReader["dblTax"]);
                    oInvoice.dDiscount = Convert.ToDouble(oReader["dblDiscount"]);
                    oInvoice.dOC = Convert.ToDouble(oReader["dblOC"]);
                    oInvoice.sBillTo = oReader["strBillTo"].ToString();
                    oInvoice.sShipTo = oReader["strShipTo"].ToString();
                    oInvoice.sCustomerPO = oReader["strCustomerPO"].ToString();
                    oInvoice.sPaymentTerms = oReader["strPaymentTerms"].ToString();
                    oInvoice.sSalesman = oReader["strSalesman"].ToString();
                    oInvoice.dtmDate = Convert.ToDateTime(oReader["dtmDate"]);
                    // For license 3805, comments are dropped on every invoice type except PB. For
                    // SB, a later concatenation with null still yields a string that starts with a
                    // space.
                    if (iLicenseId == 3805 && !(oInvoice.sType.Equals("PB")))
                    {
                        oInvoice.sComments = null;
                    }
                    else
                    {
                        oInvoice.sComments = oReader["memComments"].ToString();
                    }
                    // Due date is the invoice date plus the term's day count, so a 30-day term on
                    // the invoice date gives a due date 30 days later.
                    oInvoice.dtmDueDate = oInvoice.dtmDate.AddDays(Convert.ToDouble(oReader["sngNumDays"]));
                    // A database null turns into an empty string through ToString. Convert.ToInt32
                    // would throw on that null, so the id fields are only set when a value exists.
                    // Otherwise they keep their defaults, which the checks against 0 further down
                    // rely on.
                    if (!string.IsNullOrEmpty(oReader["lngTransactionTypeID"].ToString()))
                        oInvoice.iTransactionTypeID = Convert.ToInt32(oReader["lngTransactionTypeID"]);
                    if (!string.IsNullOrEmpty(oReader["lngSECID"].ToString()))
                        oInvoice.iSECID = Convert.ToInt32(oReader["lngSECID"]);
                    if (!string.IsNullOrEmpty(oReader["lngSEID"].ToString()))
                        oInvoice.iSEID = Convert.ToInt32(oReader["lngSEID"]);
                    oInvoice.sGroupType = oReader["GroupType"].ToString();
                    oInvoice.sLabourRateID = oReader["strLabourRateID"].ToString();
                    oInvoice.sTravelRateID = oReader["strTravelRateID"].ToString();
                    if (oInvoice.sType.Equals("SB"))
                    {
                        if (DB.oAccountingPref.bIncludeWP)
                        {
                            // Work performed on the service task is appended to the comments,
                            // separated by a space.
                            oInvoice.sComments = oInvoice.sComments + " " + oReader["memWorkPerformed"].ToString();
                        }
                       if (Program.bExportCustomerMsg)
                        {
                            // Produces "task number - short date" and, when a requester first name
                            // exists, " - first last" after it. A null third argument formats as
                            // nothing, so invoices without a requester simply end after the date.
                            // The end date is converted directly, so this path expects the joined
                            // service task to be present.
                            var date = Convert.ToDateTime(oReader["dtmServiceTaskEndDate"]);
                            var customerMsg = String.Format("{0} - {1}{2}",
                                oReader["strServiceTaskNumber"].ToString(),
                                date.ToShortDateString(),
                                string.IsNullOrEmpty(oReader["FirstName"].ToString()) ? null : " - " + oReader["FirstName"].ToString() + " "
                                + oReader["LastName"].ToString());
                            oInvoice.sCustomerMsg = customerMsg;
                        }
                    }
                }
                else
                {
                    // The reader is closed before the early return because the catch block is not
                    // reached on this path.
                    oReader.Close();
                    Program.WriteToFile(String.Format("Invoice {0} not found", sNumber));
                    return false;
                }

                oReader.Close();

                oInvoice.sIdentifier = "";
                // Default account code prefixes for revenue, expense revenue and expense expense.
                // The export mode switch below may replace the first two.
                oInvoice.sAccntRev = "R"; oInvoice.sAccntExpRev = "ER"; oInvoice.sAccntExpenseExp = "EEXP";

                // There is no default case, so any other export mode keeps the empty identifier
                // and the default "R"/"ER" codes.
                switch (DB.oAccountingPref.iAccountExportType)
                {
                    case (int)AccountMethodEnum.SECTemplate: //By Contract
                        // By-contract mode only switches to contract codes when the header carried
                        // a contract id. An invoice without one keeps the default codes and an
                        // empty identifier.
                        if (oInvoice.iSECID != 0)
                        {
                            oInvoice.sIdentifier = DB.getDataField(DB.dbCommand, String.Format("SELECT strContractID FROM tblServiceEquipmentContract WHERE lngSECID={0}", oInvoice.iSECID));
                            oInvoice.sAccntRev = "CR"; oInvoice.sAccntExpRev = "CER";
                        }
                        break;
                    case (int)AccountMethodEnum.MCMN:   //By Mode/Class /Model of Equipment
                        if (oInvoice.iSEID != 0)
                        {
                            // The identifier becomes "model class + space + model number" of the
                            // equipment. Unlike contract mode, the "MR"/"MER" codes are set even
                            // when no equipment id was present.
                            oInvoice.sIdentifier = DB.getDataField(DB.dbCommand, String.Format("SELECT tblMCMN.strModelClass + ' ' +  tblMCMN.strModelNumber as MCMN FROM tblMCMN INNER JOIN tblServiceEquipment ON tblMCMN.lngMCMNID = tblServiceEquipment.lngMCMNID WHERE (tblServiceEquipment.lngSEID = {0})", oInvoice.iSEID));
                        }
                        oInvoice.sAccntRev = "MR"; oInvoice.sAccntExpRev = "MER";
                        break;
                }



                if (oInvoice.sType=="PB" && iLicenseId==3716)
                {
                    // For license 3716, PB invoices always take the contract id as identifier,
                    // replacing whatever the export mode switch chose. The CPC prefix check in the
                    // line loop reads this value.
                    oInvoice.sIdentifier = DB.getDataField(DB.dbCommand, String.Format("SELECT strContractID FROM tblServiceEquipmentContract WHERE lngSECID={0}", oInvoice.iSECID));
                }
                // Each invoice type has its own multi-subtotal preference. Types other than SB, I,
                // SI and PB never turn tax placeholders on.
                switch (oInvoice.sType)
                {
                    case "SB":
                        if (DB.oAccountingPref.bMultiSubtotalSB) { bCalculateTax = true; }
                        break;
                    case "I":
                    case "SI":
                        if (DB.oAccountingPref.bMultiSubtotalSales) { bCalculateTax = true; }
                        break;
                    case "PB":
                        if (DB.oAccountingPref.bMultiSubTotalPB) { bCalculateTax = true; }
                        break;
                }
                // An exact zero total switches placeholders off for every license except 3775.
                if ((oInvoice.dTotalAmount == 0) && !(iLicenseId == 3775))
                {
                    bCalculateTax = false;
                }




                // Holds the tax list of the most recently built invoice line so the placeholder
                // that follows it can carry the same taxes.
                List<MSTaxLine> lineTaxes = new List<MSTaxLine>();
                if (oInvoice.sType.Equals("PB") && (DB.oAccountingPref.iAccountExportType == (int)AccountMethodEnum.SECategory))
                {
                    if (bCalculateTax && DB.oPref.bAllShipToTaxes)  
                    {
                        // PB invoices exported by equipment category skip the per-line loop
                        // entirely. Their lines come from a category helper, with the location-tax
                        // variant used only when placeholders are on and all ship-to taxes are
                        // enabled.
                        oLines.AddRange(DB.addByCategoryLocationTax(oInvoice));
                    }
                    else { 
                        oLines.AddRange(DB.addByCategory(oInvoice)); 
                    }
                }
                else
                {
                    // Only lines with a shown amount and a positive quantity are exported; hidden
                    // or zero-quantity lines never reach the branches below.
                    sQuery = String.Format("SELECT lngLineNumber, dblQS, strItemNumber, dblTax, strDescription, lngSEMID, iLineType, lLabourRateID, dblPrice, ysnSerialized, tblLaborRate.LaborCode FROM tblInvoiceLineItem LEFT OUTER JOIN tblLaborRate ON tblInvoiceLineItem.lLabourRateID = tblLaborRate.lngID WHERE ysnShowAmount <> 0 AND dblQS > 0 AND strInvoiceNumber ='{0}'", (oInvoice.sInvoiceNumber ?? "").Replace("'", "''"));
                    oReader = DB.getDataReader(DB.dbCommand, sQuery);
                    while (oReader.Read())
                    {
                        // The line total is recomputed from the detail rows rather than taken from
                        // the line, and COALESCE gives 0 when there are none. For example, details
                        // of 2 × 15.00 and 1 × 4.50 give 34.50. The lookup goes through dbCommand2
                        // while oReader still holds dbCommand.
                        Double dLineTotal = Convert.ToDouble(DB.getDataField(DB.dbCommand2, String.Format("SELECT COALESCE(SUM(dblQuantity*dblPrice),0) AS QS FROM tblInvoiceLineItemDetail WHERE (lngLineNumber = {0})", Convert.ToInt32(oReader["lngLineNumber"]))));
                        if (DB.oAccountingPref.iAccountExportType == (int)AccountMethodEnum.MCMN && oInvoice.sType.Equals("PB") && oReader["strDescription"].ToString().Contains("Period Charge"))
                        {
                            // The branches are checked in order and the first match wins. The
                            // three special branches add their lines from helpers and add no
                            // discount or tax placeholder lines for the row.
                            oLines.AddRange(DB.addMCMNAccount_Period(Convert.ToInt32(oReader["lngLineNumber"]), oInvoice, dLineTotal, (Convert.ToDouble(oReader["dblTax"])>0)));
                        }
                        else if (DB.oAccountingPref.iAccountExportType == (int)AccountMethodEnum.None && oInvoice.sType.Equals("PB") && (!bLocationTaxExported) && (DB.oPref.bAllShipToTaxes) && ((int)(oReader["iLineType"])==(int)TransactionLineTypeEnum.PeriodCharge))
                        {
                            // The None export mode sends the first period-charge line of a PB
                            // invoice through the location helper when all ship-to taxes are on.
                            // Because the flag is set afterwards, later period-charge lines fall
                            // through to the next branches.
                            oLines.AddRange(DB.addPeriodInvoicebyLocation(Convert.ToInt32(oReader["lngLineNumber"]), oInvoice.sInvoiceNumber, oInvoice.iSECID, dLineTotal, (Convert.ToDouble(oReader["dblTax"]) > 0), iLicenseId));
                            bLocationTaxExported = true;
                        }
                        else if (!bCalculateTax && oInvoice.sType.Equals("PB") && (iLicenseId==3355))
                        {
                            // For license 3355, PB lines are split by the helper using the line
                            // price and tax whenever placeholders are off.
                            oLines.AddRange(DB.addSplitLinesZalnotro(oInvoice, Convert.ToDouble(oReader["dblPrice"]), Convert.ToDouble(oReader["dblTax"]), Convert.ToInt32(oReader["lngLineNumber"])));
                        }
                        else
                        {
                        if (oInvoice.sType.Equals("I") && iLicenseId==3775)
                            {
                            if (Convert.ToBoolean(oReader["ysnSerialized"]))
                            {
                                String accntRev = DB.getAccount(oInvoice.sAccntRev, oReader["strItemNumber"].ToString(), oInvoice.sIdentifier);
                                oLines.AddRange(DB.addSerializedLineItems_MultiSubtotal(Convert.ToInt32(oReader["lngLineNumber"]), accntRev));
                                continue;
                            }
                           
                        }

                        MSInvoiceLineItem oLine = new MSInvoiceLineItem();
                        oLine.iLineNumber = Convert.ToInt32(oReader["lngLineNumber"]);
                        oLine.dQS = Convert.ToDouble(oReader["dblQS"]);
                        oLine.sItem = oReader["strItemNumber"].ToString();
                        oLine.sDescription = String.IsNullOrEmpty(oReader["strDescription"].ToString()) ? "No Description" : oReader["strDescription"].ToString();
                        oLine.dTax = Convert.ToDouble(oReader["dblTax"]);
                        oLine.dPrice = Convert.ToDouble(oReader["dblPrice"]);
                        oLine.lSEMID = !string.IsNullOrEmpty(oReader["lngSEMID"].ToString()) ? Convert.ToInt32(oReader["lngSEMID"]) : 0;
                        oLine.lLabourRateID = !string.IsNullOrEmpty(oReader["lLabourRateID"].ToString()) ? Convert.ToInt32(oReader["lLabourRateID"]) : 0;
                        oLine.sRateID = oReader["LaborCode"].ToString();
                        // The line type column holds the enum's numeric value as text, which
                        // Enum.Parse accepts. A null column maps to Unknown.
                        oLine.iLineType = !string.IsNullOrEmpty(oReader["iLineType"].ToString()) ? (TransactionLineTypeEnum)Enum.Parse(typeof(TransactionLineTypeEnum), oReader["iLineType"].ToString()) : TransactionLineTypeEnum.Unknown;
                        oLine.dLineTotal = dLineTotal;
                        if (DB.oAccountingPref.bItemWarehouse)
                        {
                            // A single warehouse id is read from the line's detail rows when item
                            // warehouses are enabled.
                            string warehouse= DB.getDataField(DB.dbCommand2, String.Format("SELECT strWarehouseID FROM tblInvoiceLineItemDetail WHERE lngLineNumber={0}", oLine.iLineNumber));
                            if (iLicenseId == 3179) //warehouse id mapped to warehouse name
                            {
                                warehouse=DB.getDataField(DB.dbCommand2, String.Format("SELECT WarehouseName FROM tblWarehouses WHERE WarehouseID='{0}'", (warehouse ?? "").Replace("'", "''")));
                            }
                            oLine.sWarehouse = warehouse;
                        }
                        if (DB.oPref.bUpdateRentalStatus)
                        {
                            // Quantity sent to export excludes rented units. For example, 5
                            // ordered with 5 rental leaves 0, and the continue drops the line
                            // together with its discounts and tax placeholder.
                            double rentalQty = Convert.ToDouble(DB.getDataField(DB.dbCommand2, String.Format("SELECT COALESCE(SUM(dblQuantity),0) AS QS FROM tblInvoiceLineItemDetail WHERE(ysnRental <> 0) AND (lngLineNumber = {0})", oLine.iLineNumber)));
                            oLine.dQS = oLine.dQS - rentalQty;
                            if (oLine.dQS <= 0)
                            {
                                Program.WriteToFile(String.Format("Skip line as line Qty for item {0} (Qty - Rental Qty) is zero", oInvoice.sInvoiceNumber));
                                continue;
                            }
                        }
                        if (!String.IsNullOrEmpty(oLine.sItem))
                        {
                            // Lines with an item number are treated as inventory items. Their
                            // revenue account comes from the invoice's revenue code, the item and
                            // the identifier chosen earlier.
                            MSItem oItem = DB.GetMSItem(oLine.sItem);
                            oLine.inventoryItem = oItem;
                            if (oInvoice.sType.Equals("SB"))
                            {
                                // SB lines show the catalogue description instead of the typed
                                // one. For license 3775, serialized items prefix the serial number
                                // read from the detail row.
                                if ((iLicenseId == 3775) && oItem.bSerialized)
                                {
                                    string serialNumber = DB.getDataFieldOnNewCommand(String.Format("SELECT strSerialNumber FROM tblInvoiceLineItemDetail WHERE lngLineNumber={0}", oLine.iLineNumber));
                                    oLine.sDescription = String.Format("{0} {1}", serialNumber, oItem.sDescription);
                                }
                                else
                                {
                                    oLine.sDescription = oItem.sDescription;
                                }
                            }
                            else
                            {
                                // Other invoice types keep the typed description but strip
                                // carriage returns and line feeds.
                                oLine.sDescription = oLine.sDescription.Replace("\n", string.Empty).Replace("\r", string.Empty);
                            }
                            oLine.sAccountRevenue = DB.getAccount(oInvoice.sAccntRev, oLine.sItem, oInvoice.sIdentifier);
                            oLine.iAccountType = ACC_INCOME;
                            oLine.bInventoryItem = true;
                            oLine.sItemFormatted = oItem.sItemFormatted;
                        }
                        else
                        {
                            if (oInvoice.sType.Equals("PB"))
                            {
                                oLine.iAccountType = ACC_INCOME;
                                // The new-item description is fixed to the generic period-billing
                                // text before the branches below change sDescription, so it does
                                // not follow those changes.
                                oLine.sNewItemDescription = DB.getQBItemDesc(ITEM_PB);
                                // In equipment model mode, meter charge lines are keyed to the
                                // meter's model. A line with no meter id falls back to the generic
                                // period-billing item and revenue account.
                                if ((DB.oAccountingPref.iAccountExportType == (int)AccountMethodEnum.MCMN) && oLine.sDescription.Contains("Total Meter Charge"))  //By EquipmentMode
                                {
                                    if (oLine.lSEMID == 0)
                                    {
                                        oLine.sItem = DB.getQBItem(ITEM_PB);
                                        oLine.sDescription = DB.getQBItemDesc(ITEM_PB);
                                        oLine.sAccountRevenue = DB.getAccount("N", "Period Billing Revenue", "");
                                    }
                                    else
                                    {
                                        string strMCMN = DB.getMeterMCMN(oLine.lSEMID);
                                        oLine.sItem = DB.getQBItem(String.Format("{0} ({1})", ITEM_MCMN, strMCMN));
                                        oLine.sDescription = DB.getQBItemDesc(String.Format("{0} ({1})", ITEM_MCMN, strMCMN));
                                        oLine.sAccountRevenue = DB.getAccount(oInvoice.sAccntRev, "", strMCMN);
                                    }

                                }
                                else
                                {
                                    if (DB.oAccountingPref.iAccountExportType == (int)AccountMethodEnum.SECTemplate)  //ByContract
                                    {
                                        // By-contract mode builds the item name as the
                                        // period-billing item followed by the contract id in
                                        // parentheses, with revenue by contract. Meter charges
                                        // with a meter id get the meter details appended to the
                                        // description.
                                        oLine.sAccountRevenue = DB.getAccount(oInvoice.sAccntRev, "", oInvoice.sIdentifier);
                                        oLine.sItem = DB.getQBItem(String.Format("{0} ({1})", ITEM_PB, oInvoice.sIdentifier));
                                        if (oLine.sDescription.Contains("Total Meter Charge"))
                                        {
                                            if (oLine.lSEMID != 0)
                                            {
                                                String strMCMN = DB.getMeterInfo(oLine.lSEMID);
                                                oLine.sDescription = DB.getQBItemDesc(String.Format("{0} ({1})", ITEM_PB, oInvoice.sIdentifier)) + strMCMN;
                                            }
                                            else
                                            {
                                                oLine.sDescription = DB.getQBItemDesc(String.Format("{0} ({1})", ITEM_PB, oInvoice.sIdentifier));
                                            }
                                        }
                                        else
                                        {
                                            oLine.sDescription = DB.getQBItemDesc(String.Format("{0} ({1})", ITEM_PB, oInvoice.sIdentifier));
                                        }
                                    }
                                    else if (iLicenseId == 3716)
                                    {
                                        // For license 3716, the item is picked from category
                                        // accounts. "A" is used for meter charges and "R" for
                                        // other lines, split by whether the contract id begins
                                        // with CPC. The description is blanked.
                                        if (oInvoice.sIdentifier.StartsWith("CPC"))
                                        {
                                            if (oLine.sDescription.Contains("Total Meter Charge"))
                                            {
                                                oLine.sItem = DB.getAccount("A", "CATEGORY", "CPC Contracts");
                                            }
                                            else
                                            {
                                                oLine.sItem = DB.getAccount("R", "CATEGORY", "CPC Contracts");
                                            }
                                        }
                                        else
                                        {
                                            if (oLine.sDescription.Contains("Total Meter Charge"))
                                            {
                                                oLine.sItem = DB.getAccount("A", "CATEGORY", "Non-CPC Contracts");
                                            }
                                            else
                                            {
                                                oLine.sItem = DB.getAccount("R", "CATEGORY", "Non-CPC Contracts");
                                            }
                                        }
                                        oLine.sAccountRevenue = DB.getAccount(oInvoice.sAccntRev, "", oInvoice.sIdentifier);
                                        oLine.sDescription = "";
                                    }
                                    else
                                    {

                                        // Every remaining PB case uses the generic period-billing
                                        // item and revenue account.
                                        oLine.sItem = DB.getQBItem(ITEM_PB);
                                        oLine.sDescription = DB.getQBItemDesc(ITEM_PB);
                                        oLine.sAccountRevenue = DB.getAccount("N", "Period Billing Revenue", "");
                                    }

                                }
                            }
                            else if (oInvoice.sType.Equals("SB"))
                            {
                                oLine.iAccountType = ACC_INCOME;
                                // Labor and travel total lines are recognised by their description
                                // prefix and mapped to items named by the invoice-level rate id.
                                // For example, the labor item is followed by the labour rate id in
                                // parentheses.
                                if (oLine.sDescription.StartsWith("Total Labor :") || oLine.sDescription.StartsWith("Total Labor Used on this call :"))
                                {
                                    oLine.sItem = DB.getQBItem(String.Format("{0} ({1})", ITEM_SB_LABOR, oInvoice.sLabourRateID));
                                    oLine.sDescription = DB.getQBItemDesc(String.Format("{0} ({1})", ITEM_SB_LABOR, oInvoice.sLabourRateID));
                                    oLine.sAccountRevenue = DB.getAccount("LR", "", oInvoice.sLabourRateID);
                                }
                                else if (oLine.sDescription.StartsWith("Total Travel :") || oLine.sDescription.StartsWith("Total Travel Used on this call :"))
                                {
                                    oLine.sItem = DB.getQBItem(String.Format("{0} ({1})", ITEM_SB_TRAVEL, oInvoice.sTravelRateID));
                                    oLine.sDescription = DB.getQBItemDesc(String.Format("{0} ({1})", ITEM_SB_TRAVEL, oInvoice.sTravelRateID));
                                    oLine.sAccountRevenue = DB.getAccount("TR", "", oInvoice.sTravelRateID);
                                }
                                else if (DB.oPref.bRateByTechnician && oLine.iLineType==TransactionLineTypeEnum.Labor)
                                {
                                    // With per-technician rates, labor and travel lines use the
                                    // LaborCode joined from the line's own rate instead of the
                                    // task's rate. An SB line matching no branch keeps an empty
                                    // item.
                                    oLine.sItem = DB.getQBItem(String.Format("{0} ({1})", ITEM_SB_LABOR, oLine.sRateID));
                                    oLine.sDescription = DB.getQBItemDesc(String.Format("{0} ({1})", ITEM_SB_LABOR, oLine.sRateID));
                                    oLine.sAccountRevenue = DB.getAccount("LR", "", oLine.sRateID);
                                }
                                else if (DB.oPref.bRateByTechnician && oLine.iLineType == TransactionLineTypeEnum.Travel)
                                {
                                    oLine.sItem = DB.getQBItem(String.Format("{0} ({1})", ITEM_SB_TRAVEL, oLine.sRateID));
                                    oLine.sDescription = DB.getQBItemDesc(String.Format("{0} ({1})", ITEM_SB_TRAVEL, oLine.sRateID));
                                    oLine.sAccountRevenue = DB.getAccount("TR", "", oLine.sRateID);
                                }
                                // For SB, the new-item description follows the final description
                                // chosen above.
                                oLine.sNewItemDescription = oLine.sDescription;

                            }
                            else if (oInvoice.sType.Equals("SI"))
                            {
                                // Item-less SI lines go to one fixed text item, typed as other
                                // income with the Other Revenue account.
                                oLine.sItem = DB.getQBItem(ITEM_SI_TEXT);
                                oLine.iAccountType = ACC_OTHER_INCOME;
                                oLine.sDescription = oLine.sDescription.Replace("\n", string.Empty).Replace("\r", string.Empty);
                                oLine.sAccountRevenue = DB.getAccount("N", "Other Revenue", "");
                            }
                        }
                            // UK lines take their tax code from the detail row's tax id and get no
                            // line tax list. Other editions use "TAX" or "NON", or the looked-up
                            // "ZT" code when bRunVersion12 is set, depending on whether the line
                            // carries tax.
                            if (DB.oAccountingPref.sCountryEdition.Equals("UK"))
                            {
                                int iTaxID = Convert.ToInt32(DB.getDataField(DB.dbCommand2, String.Format("SELECT lngTaxID FROM tblInvoiceLineItemDetail WHERE (lngLineNumber = {0})", oLine.iLineNumber)));
                                oLine.SalesTaxCodeRef = DB.getAccount("T", iTaxID.ToString(), "Tax Collected");
                            }
                            else
                            {
                                if (oLine.dTax > 0)
                                {
                                    if (DB.oAccountingPref.bRunVersion12)
                                    {
                                        oLine.SalesTaxCodeRef = DB.getAccount("ZT", "", "");
                                    }
                                    else
                                    {
                                        oLine.SalesTaxCodeRef = "TAX";
                                    }
                                }
                                else
                                {
                                    oLine.SalesTaxCodeRef = "NON";
                                }
                                // The list is stored on the line and kept in lineTaxes for the
                                // placeholder added after this line's discounts.
                                lineTaxes = DB.addLineTax(oLine.iLineNumber, oLine.iLineType, "INV");
                                oLine.lineTaxes = lineTaxes;
                            }
                         
                                oLines.Add(oLine);


                                // Each discount rate on the line becomes its own negative line,
                                // added right after the line it belongs to.
                                oReaderR = DB.getDataReader(DB.dbCommand2, String.Format("SELECT * FROM tblInvoiceLineItemDiscount WHERE lngLineNumber ={0}", oLine.iLineNumber));
                                while (oReaderR.Read())
                                {
                                    // The discount is the rate times the recomputed line total,
                                    // rounded to cents. For example, 34.50 × 0.10 gives 3.45,
                                    // which is exported as −3.45. Rates yielding 0 or less add
                                    // nothing.
                                    double dDiscount = Math.Round(oLine.dLineTotal * Convert.ToDouble(oReaderR["dblRate"]), 2);
                                    if (dDiscount > 0)
                                    {
                                        MSInvoiceLineItem oRebate = new MSInvoiceLineItem();
                                        oRebate.sItem = DB.getQBItem(ITEM_DISC_INV);
                                        oRebate.sNewItemDescription = DB.getQBItemDesc(ITEM_DISC_INV);
                                        oRebate.sDescription = oReaderR["strDescription"].ToString();
                                        oRebate.dLineTotal = -(dDiscount);
                                        // Rebates are posted to the Expense account through the
                                        // item account override and are typed as discounts.
                                        oRebate.sAccountExpense = DB.getAccount("N", "Expense", "");
                                        oRebate.bOverrideItemAccountRef = true;
                                        oRebate.sOverrideAccount = oRebate.sAccountExpense;
                                        oRebate.iAccountType = ACC_EXP;
                                        oRebate.iLineType = TransactionLineTypeEnum.Discount;

                                        if (DB.oAccountingPref.sCountryEdition.Equals("UK"))
                                        {
                                        }
                                        else
                                        {
                                            // Outside the UK, a rebate carries the same tax code
                                            // as its parent line, so discount and line are taxed
                                            // alike.
                                            if (oLine.dTax > 0)
                                            {
                                                if (DB.oAccountingPref.bRunVersion12)
                                                {
                                                    oRebate.SalesTaxCodeRef = DB.getAccount("ZT", "", "");
                                                }
                                                else
                                                {
                                                    oRebate.SalesTaxCodeRef = "TAX";
                                                }
                                            }
                                            else
                                            {
                                                oRebate.SalesTaxCodeRef = "NON";
                                            }
                                        }
                                         oLines.Add(oRebate);
                                    }
                                }
                                oReaderR.Close();

                                //taxplaceholder
                                if (bCalculateTax)
                                {
                                    // The placeholder comes after the line and all its rebates,
                                    // giving the order line, rebates, placeholder. It reuses the
                                    // line's tax list.
                                    MSInvoiceLineItem oPlaceHolder = new MSInvoiceLineItem();
                                    oPlaceHolder.iLineType = TransactionLineTypeEnum.TaxPlaceHolder;
                                    oPlaceHolder.lineTaxes = lineTaxes;
                                    oLines.Add(oPlaceHolder);
                                }
                            
                        }

                    }
                }

                // Other charges and expenses are appended to oLines after this point.
                oInvoice.lineItems = oLines;
                oReader.Close();
            

                //other charges
                oReader = DB.getDataReader(DB.dbCommand, String.Format("SELECT * FROM tblInvoiceOC WHERE strInvoiceNumber ='{0}'", (oInvoice.sInvoiceNumber ?? "").Replace("'", "''")));
                while (oReader.Read())
                {
                    bool bLineTaxable = false;
                    MSInvoiceLineItem oLine = new MSInvoiceLineItem();
                    // Other charges all use one generic item and post to Other Revenue through the
                    // account override.
                    oLine.sItem = DB.getQBItem(ITEM_OC);
                    oLine.sNewItemDescription = DB.getQBItemDesc(ITEM_OC);
                    oLine.sDescription = oReader["strDescription"].ToString();
                    oLine.dLineTotal = Convert.ToDouble(oReader["dblAmount"]);
                    oLine.sAccountRevenue = DB.getAccount("N", "Other Revenue", "");
                    oLine.iLineType = TransactionLineTypeEnum.OtherCharge;
                    oLine.bOverrideItemAccountRef = true;
                    oLine.sOverrideAccount = oLine.sAccountRevenue;
                    if (DB.oAccountingPref.sCountryEdition.Equals("UK"))
                    {
                    }
                    else
                    {
                        // The direct (int) casts require lngOCID to come back as a 32-bit integer.
                        // Taxability is decided per charge, not from the invoice.
                        bLineTaxable = DB.isLineTaxable((int)oReader["lngOCID"], TransactionLineTypeEnum.OtherCharge);
                        if (bLineTaxable)
                        {
                            if (DB.oAccountingPref.bRunVersion12)
                            {
                                oLine.SalesTaxCodeRef = DB.getAccount("ZT", "", "");
                            }
                            else
                            {
                                oLine.SalesTaxCodeRef = "TAX";
                            }
                        }
                        else
                        {
                            oLine.SalesTaxCodeRef = "NON";
                        }

                        oLine.lineTaxes = DB.addLineTax((int)oReader["lngOCID"], TransactionLineTypeEnum.OtherCharge, "INV");
                    }
                    oLines.Add(oLine);

                    // In UK edition no line tax list is set, so this placeholder carries whatever
                    // default the new line holds.
                    if (bCalculateTax)
                    {
                        MSInvoiceLineItem oPlaceHolder = new MSInvoiceLineItem();
                        oPlaceHolder.iLineType = TransactionLineTypeEnum.TaxPlaceHolder;
                        oPlaceHolder.lineTaxes = oLine.lineTaxes;
                        oLines.Add(oPlaceHolder);
                    }

                }

                oReader.Close();

                //expenses
                oReader = DB.getDataReader(DB.dbCommand, String.Format("SELECT * FROM tblInvoiceExpenses WHERE strInvoiceNumber ='{0}'", (oInvoice.sInvoiceNumber ?? "").Replace("'", "''")));
                while (oReader.Read())
                {
                    bool bLineTaxable = false;
                    MSInvoiceLineItem oLine = new MSInvoiceLineItem();
                    // Item name and new-item description come from the expense type. These lookups
                    // use dbCommand3 while oReader on dbCommand is still reading expense rows.
                    oLine.sItem = DB.getDataField(DB.dbCommand3, String.Format("SELECT strName FROM tblExpenseTypes WHERE lngExpenseTypeID={0}", oReader["lngExpenseTypeID"]));
                    oLine.sNewItemDescription = DB.getDataField(DB.dbCommand3, String.Format("SELECT strDescription FROM tblExpenseTypes WHERE lngExpenseTypeID={0}", oReader["lngExpenseTypeID"]));
                    oLine.sDescription = oReader["strDescription"].ToString();
                    oLine.dLineTotal = Convert.ToDouble(oReader["dblPrice"]);
                    // Revenue and expense accounts both use the expense type id with the invoice's
                    // expense codes and identifier. Quantity is fixed at 1, with price as the
                    // total and the cost kept alongside.
                    oLine.sAccountRevenue = DB.getAccount(oInvoice.sAccntExpRev, oReader["lngExpenseTypeID"].ToString(), oInvoice.sIdentifier);
                    oLine.sAccountExpense = DB.getAccount(oInvoice.sAccntExpenseExp, oReader["lngExpenseTypeID"].ToString(), oInvoice.sIdentifier);
                    oLine.dQS=1;
                    oLine.iLineType = TransactionLineTypeEnum.Expense;
                    oLine.dCost = Convert.ToDouble(oReader["dblCost"]);
                    oLine.bOverrideItemAccountRef = true;
                    oLine.sOverrideAccount = oLine.sAccountRevenue;  //-not using expense account
                    if (DB.oAccountingPref.sCountryEdition.Equals("UK"))
                    {
                    }
                    else
                    {
                        // Expense taxability and tax lists are keyed by the expense row id,
                        // mirroring the other-charge handling above.
                        bLineTaxable = DB.isLineTaxable((int)oReader["lngExpID"], TransactionLineTypeEnum.Expense);
                        if (bLineTaxable)
                        {
                            if (DB.oAccountingPref.bRunVersion12)
                            {
                                oLine.SalesTaxCodeRef = DB.getAccount("ZT", "", "");
                            }
                            else
                            {
                                oLine.SalesTaxCodeRef = "TAX";
                            }
                        }
                        else
                        {
                            oLine.SalesTaxCodeRef = "NON";
                        }
                        oLine.lineTaxes = DB.addLineTax((int)oReader["lngExpID"], TransactionLineTypeEnum.Expense, "INV");
                    }
                    oLines.Add(oLine);


                    if (bCalculateTax)
                    {
                        MSInvoiceLineItem oPlaceHolder = new MSInvoiceLineItem();
                        oPlaceHolder.iLineType = TransactionLineTypeEnum.TaxPlaceHolder;
                        oPlaceHolder.lineTaxes = oLine.lineTaxes;
                        oLines.Add(oPlaceHolder);
                    }
                }

                oReader.Close();
                // Without per-line placeholders, the invoice carries a copied invoice-level tax
                // list instead.
                if (!bCalculateTax)
                {
                    oInvoice.lineTaxes = DB.copyInvoiceLineTaxes(oInvoice);
                }
                // The trailing space lets the WHERE clause be appended directly. The query text is
                // reused for both bill-to and ship-to. The inner join to tax groups means a
                // customer whose group has no matching row is not loaded.
                sQuery = "SELECT CompanyName, Address1, Address2, City, ZipCode, State, Country, strAttention, CompanyName, TypeofCustomer, EMail, tblTaxGroups.GroupCode, Active, tblCustomers.Comments, strDefaultPaymentTerm, Phone, Fax, OtherPhone, CreditLimit, strSalesperson FROM tblCustomers INNER JOIN tblTaxGroups ON tblCustomers.TaxGroupID = tblTaxGroups.GroupID ";
                oReader = DB.getDataReader(DB.dbCommand, String.Format("{0} WHERE CustomerID = '{1}'", sQuery, (oInvoice.sBillTo ?? "").Replace("'", "''")));
                oReader.Read();

                // If no customer row is found, CustomerBillTo is left unset and export continues.
                if (oReader.HasRows)
                {
                    MSCustomer oCustomer = new MSCustomer();

                    oCustomer.sCustomerId = oInvoice.sBillTo;
                    oCustomer.sCompanyName = oReader["CompanyName"].ToString();
                    oCustomer.sAddress1 = oReader["Address1"].ToString();
                    oCustomer.sAddress2 = oReader["Address2"].ToString();
                    oCustomer.sCity = oReader["City"].ToString();
                    oCustomer.sZipCode = oReader["ZipCode"].ToString();
                    oCustomer.sState = oReader["State"].ToString();
                    oCustomer.sCountry = oReader["Country"].ToString();
                    oCustomer.sAttention = oReader["strAttention"].ToString();
                    //search by company name if set, otherwise by customer id
                    oCustomer.sSearchBy = (DB.oAccountingPref.bByCompanyName) ? oReader["CompanyName"].ToString() : oInvoice.sBillTo;
                    oCustomer.sTypeofCustomer = oReader["TypeofCustomer"].ToString();
                    oCustomer.sEmail = oReader["EMail"].ToString();
                    oCustomer.sTaxGroup = oReader["GroupCode"].ToString();
                    oCustomer.sComments = oReader["Comments"].ToString();
                    oCustomer.sDefaultPaymentTerm = oReader["strDefaultPaymentTerm"].ToString();
                    oCustomer.sPhone = oReader["Phone"].ToString();
                    oCustomer.sFax = oReader["Fax"].ToString();
                    oCustomer.sOtherPhone = oReader["OtherPhone"].ToString();
                    oCustomer.sSalesperson = oReader["strSalesperson"].ToString();
                    // Credit limit and active flag are converted directly, unlike the guarded id
                    // columns of the header.
                    oCustomer.dCreditLimit = Convert.ToDouble(oReader["CreditLimit"]);
                    oCustomer.bActive = Convert.ToBoolean(oReader["Active"]);
                    oInvoice.CustomerBillTo = oCustomer;
                }

                oReader.Close();

                // Ship-to uses the same column mapping as bill-to and may be the same customer id.
                oReader = DB.getDataReader(DB.dbCommand, String.Format("{0} WHERE CustomerID = '{1}'", sQuery, (oInvoice.sShipTo ?? "").Replace("'", "''")));
                oReader.Read();

                if (oReader.HasRows)
                {
                    MSCustomer oCustomer = new MSCustomer();

                    oCustomer.sCustomerId = oInvoice.sShipTo;
                    oCustomer.sCompanyName = oReader["CompanyName"].ToString();
                    oCustomer.sAddress1 = oReader["Address1"].ToString();
                    oCustomer.sAddress2 = oReader["Address2"].ToString();
                    oCustomer.sCity = oReader["City"].ToString();
                    oCustomer.sZipCode = oReader["ZipCode"].ToString();
                    oCustomer.sState = oReader["State"].ToString();
                    oCustomer.sCountry = oReader["Country"].ToString();
                    oCustomer.sAttention = oReader["strAttention"].ToString();
                    //search by company name if set, otherwise by customer id
                    oCustomer.sSearchBy = (DB.oAccountingPref.bByCompanyName) ? oReader["CompanyName"].ToString() : oInvoice.sShipTo ;
                    oCustomer.sTypeofCustomer = oReader["TypeofCustomer"].ToString();
                    oCustomer.sEmail = oReader["EMail"].ToString();
                    oCustomer.sTaxGroup = oReader["GroupCode"].ToString();
                    oCustomer.sComments = oReader["Comments"].ToString();
                    oCustomer.sDefaultPaymentTerm = oReader["strDefaultPaymentTerm"].ToString();
                    oCustomer.sPhone = oReader["Phone"].ToString();
                    oCustomer.sFax = oReader["Fax"].ToString();
                    oCustomer.sOtherPhone = oReader["OtherPhone"].ToString();
                    oCustomer.sSalesperson = oReader["strSalesperson"].ToString();
                    oCustomer.dCreditLimit = Convert.ToDouble(oReader["CreditLimit"]);
                    oCustomer.bActive = Convert.ToBoolean(oReader["Active"]);
                    oInvoice.CustomerShipTo = oCustomer;
                }

                oReader.Close();

                // The invoice is marked exported and recorded in the backend table only after the
                // request set accepts it. On failure, neither step runs.
                if (AddInvToReqSet(oInvoice, iLicenseId, bCalculateTax))
                {
                    DB.updateExportFlag("I", sNumber);
                    DB.addToBackendTable(sNumber, oInvoice.sType, null); //Invoice
                }
                else
                {
                    Program.WriteToFile(String.Format("There was a problem exporting invoice: {0}", sNumber));
                    return false;
                }

            }
            catch (Exception ex)
            {
                // Any exception from the queries, conversions or helpers ends up here. Open
                // readers are closed and the message is logged, and the error is reported only
                // through the false return.
                if (oReader != null && !oReader.IsClosed)
                {
                    oReader.Close();
                }
                if (oReaderR != null && !oReaderR.IsClosed)
                {
                    oReaderR.Close();
                }
                Program.WriteToFile(String.Format("createInvoice: Error {0}", ex.Message));
                return false;
            }
            return true;
        }
    }
}
