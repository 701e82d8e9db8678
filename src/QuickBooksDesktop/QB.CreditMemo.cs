/*
 * Builds a credit memo for export from database rows and queues it through AddCreditMemoToReqSet.
 * One header query joins the memo to its warehouse, its ship-to and bill-to customers and its
 * salesman. Two further queries read the returned line items, first the ordinary lines and then
 * the other-charge lines, and set tax codes on each unless the country edition is UK. The line
 * list must be in place before header taxes are copied from it. The memo is flagged as exported
 * only when queuing succeeds; every failure or exception is logged and returns false.
 */
using System;
using System.Collections.Generic;

namespace QuickBooksDesktop
{
    partial class QB
    {
        public static bool createCreditMemo(string sNumber, int iLicenseId)
        {
            string sql = "";
            // Declared outside the try so the catch block can close whichever reader is still open
            // when an exception is thrown.
            System.Data.SqlClient.SqlDataReader reader = null;

            try
            {
                MSCreditMemo creditMemo = new MSCreditMemo();
                List<MSCreditLineItem> lineItems = new List<MSCreditLineItem>();
                // A null number becomes empty, and each apostrophe is doubled so the value fits
                // inside the quoted SQL literals below, e.g. O'Brien becomes O''Brien; all three
                // queries reuse this value.
                string sSafeNumber = (sNumber ?? "").Replace("'", "''");

                // Both customer joins are INNER, so a memo whose ship-to or bill-to customer is
                // missing returns no header row; warehouse and salesman are LEFT joins and may
                // come back as DBNull.
                sql = string.Format(
                    @"SELECT tblCreditMemo.strCreditNumber, tblWarehouses.WarehouseName, tblWarehouses.WarehouseID, tblCreditMemo.memComments, tblCreditMemo.strCustomerPO, 
                    tblCreditMemo.dtmDate, tblCreditMemo.dblSubtotal, tblCreditMemo.dblDiscount, tblCreditMemo.dblTax, tblCreditMemo.strType, 
                    tblCustomers.CustomerID, tblCustomers.CompanyName, tblCustomers.Address1, tblCustomers.Address2, tblCustomers.City, 
                    tblCustomers.ZipCode, tblCustomers.Country, tblCustomers.State, tblCustomers_1.CustomerID AS BCustomerID, 
                    tblCustomers_1.CompanyName AS BCompanyName, tblCustomers_1.Address1 AS BAddress1, tblCustomers_1.Address2 AS BAddress2,
                    tblCustomers_1.City AS BCity, tblCustomers_1.ZipCode AS BZipCode, tblCustomers_1.Country AS BCountry, 
                    tblCustomers_1.State AS BState, tblCustomers_1.strAttention as BAttention, Salesman.Salesman 
                    FROM (((tblCreditMemo LEFT JOIN tblWarehouses ON 
                    tblCreditMemo.lngWarehouseID = tblWarehouses.lngWarehouseId) 
                    INNER JOIN tblCustomers ON tblCreditMemo.lShipToID = tblCustomers.lngCustomerID) 
                    INNER JOIN tblCustomers AS tblCustomers_1 ON tblCreditMemo.lBillToID = tblCustomers_1.lngCustomerID) 
                    LEFT JOIN Salesman ON tblCreditMemo.lngSalesmanKeyID = Salesman.SalesmanKeyID 
                    WHERE strCreditNumber = '{0}'",
                    sSafeNumber);

                reader = DB.getDataReader(DB.dbCommand, sql);
                // Read is called once without checking its result, and HasRows decides whether
                // header fields are filled; with no row the memo keeps its default header values
                // but the line queries and export still run.
                reader.Read();

                if (reader.HasRows == true)
                {
                    // The caller's original number is stored, not the escaped one.
                    creditMemo.sCreditNumber = sNumber;
                    creditMemo.sAccountsReceivable = DB.getAccount("N", "Accounts Receivable", "");
                    creditMemo.dtmDate = Convert.ToDateTime(reader["dtmDate"]);
                    creditMemo.sPONumber = reader["strCustomerPO"].ToString();
                    creditMemo.sComments = reader["memComments"].ToString();
                    creditMemo.sSalesman = reader["Salesman"].ToString();
                    creditMemo.sWarehouseID = reader["WarehouseID"].ToString();
                    creditMemo.sWarehouseName = reader["WarehouseName"].ToString();

                    MSCustomer custBillTo = new MSCustomer();
                    custBillTo.sCustomerId = reader["BCustomerID"].ToString();
                    custBillTo.sCompanyName = reader["BCompanyName"].ToString();
                    custBillTo.sAddress1 = reader["BAddress1"].ToString();
                    custBillTo.sAddress2 = reader["BAddress2"].ToString();
                    custBillTo.sCity = reader["BCity"].ToString();
                    custBillTo.sZipCode = reader["BZipCode"].ToString();
                    custBillTo.sState = reader["BState"].ToString();
                    custBillTo.sCountry = reader["BCountry"].ToString();
                    custBillTo.sAttention = reader["BAttention"].ToString();
                    // The customer lookup key is the company name or the customer ID, depending on
                    // the accounting preference; the ship-to customer below uses the same rule.
                    custBillTo.sSearchBy = DB.oAccountingPref.bByCompanyName ? 
                        reader["BCompanyName"].ToString() : reader["BCustomerID"].ToString();

                    creditMemo.CustomerBillTo = custBillTo;

                    MSCustomer custShipTo = new MSCustomer();
                    custShipTo.sCustomerId = reader["CustomerID"].ToString();
                    custShipTo.sCompanyName = reader["CompanyName"].ToString();
                    custShipTo.sAddress1 = reader["Address1"].ToString();
                    custShipTo.sAddress2 = reader["Address2"].ToString();
                    custShipTo.sCity = reader["City"].ToString();
                    custShipTo.sZipCode = reader["ZipCode"].ToString();
                    custShipTo.sState = reader["State"].ToString();
                    custShipTo.sCountry = reader["Country"].ToString();
                    custShipTo.sSearchBy = DB.oAccountingPref.bByCompanyName ?
                        reader["CompanyName"].ToString() : reader["CustomerID"].ToString();

                    creditMemo.CustomerShipTo = custShipTo;

                }
                // Each reader is closed before the next query opens a new reader on the same
                // DB.dbCommand.
                reader.Close();

                List<MSTaxLine> lineTaxes = new List<MSTaxLine>();
                
                // Ordinary lines are those with ysnOC = 0; only lines with a positive returned
                // quantity are exported.
                sql = string.Format("SELECT * FROM tblCreditMemoLineItem WHERE strCreditNumber ='{0}' AND dblQtyReturned > 0 AND ysnOC=0",
                        sSafeNumber);
                reader = DB.getDataReader(DB.dbCommand, sql);
                while (reader.Read())
                {
                    MSCreditLineItem lineItem = new MSCreditLineItem();
                    lineItem.iLineNumber = Convert.ToInt32(reader["lngLineNumber"]);
                    lineItem.dQS = Convert.ToDouble(reader["dblQtyReturned"]);
                    lineItem.sItem = reader["strItemNumber"].ToString();
                    // An empty or DBNull description becomes "No Description".
                    lineItem.sDescription = string.IsNullOrEmpty(reader["strDescription"].ToString()) ? 
                        "No Description" : reader["strDescription"].ToString();
                    lineItem.dTax = Convert.ToDouble(reader["dblTax"]);
                    lineItem.dPrice = Convert.ToDouble(reader["dblPrice"]);
                    // The line total is quantity times unit price, e.g. 2 returned at 12.50 gives
                    // 25.00.
                    lineItem.dLineTotal = lineItem.dQS * lineItem.dPrice;

                    // With per-item warehouses on, every line takes the memo's header warehouse
                    // ID.
                    if (DB.oAccountingPref.bItemWarehouse)
                    {
                        lineItem.sWarehouse = creditMemo.sWarehouseID;
                        //This licence wants warehouse names instead of warehouse IDs
                        if (iLicenseId == 3179)
                        {
                            lineItem.sWarehouse = creditMemo.sWarehouseName;
                        }

                    }

                    // For the UK edition, neither a tax code nor line taxes are set on the line.
                    if (DB.oAccountingPref.sCountryEdition.Equals("UK"))
                    {
                    }
                    else
                    {
                        // Any positive tax amount marks the line taxable; with the version 12
                        // preference the code is looked up as an account, otherwise the literal
                        // "TAX" is used; untaxed lines get "NON".
                        if (lineItem.dTax > 0)
                        { 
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
                        // Line taxes are fetched by line number and line type under the "CR"
                        // transaction kind.
                        lineTaxes = DB.addLineTax(lineItem.iLineNumber, lineItem.iLineType, "CR");
                        lineItem.lineTaxes = lineTaxes;
                    }


                    lineItems.Add(lineItem);
                }

                reader.Close();

                // Other-charge lines (ysnOC nonzero) are added after all ordinary lines, so they
                // always follow them in the list.
                sql = string.Format(
                    "SELECT * FROM tblCreditMemoLineItem WHERE strCreditNumber ='{0}' AND dblQtyReturned > 0 AND ysnOC<>0",
                    sSafeNumber);
                reader = DB.getDataReader(DB.dbCommand, sql);
                while (reader.Read())
                {
                    bool bOvcTaxed;
                    MSCreditLineItem lineItem = new MSCreditLineItem();
                    lineItem.iLineNumber = Convert.ToInt32(reader["lngLineNumber"]);
                    // These lines all use the item that DB.getQBItem returns for ITEM_OC, not the
                    // item number stored on the row.
                    lineItem.sItem = DB.getQBItem(ITEM_OC);
                    lineItem.sDescription = reader["strDescription"].ToString();
                    // dblPrice is taken as the line total and its negation becomes the price, e.g.
                    // a stored 15.00 gives a total of 15.00 and a price of -15.00.
                    lineItem.dLineTotal = Convert.ToDouble(reader["dblPrice"]);
                    lineItem.sAccountRevenue  =DB.getAccount("N", "Other Revenue", "");
                    lineItem.iLineType = TransactionLineTypeEnum.OtherCharge;
                    lineItem.dPrice = -lineItem.dLineTotal;
                    // The line's revenue goes to the "Other Revenue" account instead of the item's
                    // own account.
                    lineItem.bOverrideItemAccountRef = true;
                    lineItem.sOverrideAccount = lineItem.sAccountRevenue;

                    if (DB.oAccountingPref.sCountryEdition.Equals("UK"))
                    {
                    }
                    else
                    {

                        bOvcTaxed = Convert.ToDouble(reader["dblTax"]) > 0;

                        if (bOvcTaxed)
                        {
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

                        // The type is passed explicitly here, matching the OtherCharge type set
                        // above.
                        lineItem.lineTaxes = DB.addLineTax(lineItem.iLineNumber, TransactionLineTypeEnum.OtherCharge, "CR");
                    }

                    lineItems.Add(lineItem);
                }
                reader.Close();
                creditMemo.lineItems = lineItems;
                // Header taxes are derived from the memo, so lineItems must be assigned first.
                creditMemo.lineTaxes = DB.copyCreditMemoLineTaxes(creditMemo);

                // The export flag is updated only after the memo is accepted; on failure it is
                // left unchanged so the memo can be picked up again.
                if (AddCreditMemoToReqSet(creditMemo, iLicenseId))
                {
                    DB.updateExportFlag("CR", sNumber);
                }
                else
                {
                    Program.WriteToFile(string.Format("There was a problem exporting credit memo: {0}", sNumber));
                    return false;
                }

                return true;

            }
            catch (Exception ex)
            {
                // Any exception, including a failed conversion of a DBNull column, ends here: the
                // open reader is closed, the message is logged and the memo is not flagged.
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }
                Program.WriteToFile(string.Format("createCreditMemo: Error {0}", ex.Message));
                return false;
            }
        }
    }
}
