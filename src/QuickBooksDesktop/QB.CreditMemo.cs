using System;
using System.Collections.Generic;

namespace QuickBooksDesktop
{
    partial class QB
    {
        public static bool createCreditMemo(string sNumber, int iLicenseId)
        {
            string sql = "";
            System.Data.SqlClient.SqlDataReader cmd = null;

            try
            {
                MSCreditMemo creditMemo = new MSCreditMemo();
                List<MSCreditLineItem> lineItems = new List<MSCreditLineItem>();
                string sSafeNumber = (sNumber ?? "").Replace("'", "''");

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

                cmd = DB.getDataReader(DB.dbCommand, sql);
                cmd.Read();

                if (cmd.HasRows == true)
                {
                    creditMemo.sCreditNumber = sNumber;
                    creditMemo.sAccountsReceivable = DB.getAccount("N", "Accounts Receivable", "");
                    creditMemo.dtmDate = Convert.ToDateTime(cmd["dtmDate"]);
                    creditMemo.sPONumber = cmd["strCustomerPO"].ToString();
                    creditMemo.sComments = cmd["memComments"].ToString();
                    creditMemo.sSalesman = cmd["Salesman"].ToString();
                    creditMemo.sWarehouseID = cmd["WarehouseID"].ToString();
                    creditMemo.sWarehouseName = cmd["WarehouseName"].ToString();

                    MSCustomer custBillTo = new MSCustomer();
                    custBillTo.sCustomerId = cmd["BCustomerID"].ToString();
                    custBillTo.sCompanyName = cmd["BCompanyName"].ToString();
                    custBillTo.sAddress1 = cmd["BAddress1"].ToString();
                    custBillTo.sAddress2 = cmd["BAddress2"].ToString();
                    custBillTo.sCity = cmd["BCity"].ToString();
                    custBillTo.sZipCode = cmd["BZipCode"].ToString();
                    custBillTo.sState = cmd["BState"].ToString();
                    custBillTo.sCountry = cmd["BCountry"].ToString();
                    custBillTo.sAttention = cmd["BAttention"].ToString();
                    custBillTo.sSearchBy = DB.oAccountingPref.bByCompanyName ? 
                        cmd["BCompanyName"].ToString() : cmd["BCustomerID"].ToString();

                    creditMemo.CustomerBillTo = custBillTo;

                    MSCustomer custShipTo = new MSCustomer();
                    custShipTo.sCustomerId = cmd["CustomerID"].ToString();
                    custShipTo.sCompanyName = cmd["CompanyName"].ToString();
                    custShipTo.sAddress1 = cmd["Address1"].ToString();
                    custShipTo.sAddress2 = cmd["Address2"].ToString();
                    custShipTo.sCity = cmd["City"].ToString();
                    custShipTo.sZipCode = cmd["ZipCode"].ToString();
                    custShipTo.sState = cmd["State"].ToString();
                    custShipTo.sCountry = cmd["Country"].ToString();
                    custShipTo.sSearchBy = DB.oAccountingPref.bByCompanyName ?
                        cmd["CompanyName"].ToString() : cmd["CustomerID"].ToString();

                    creditMemo.CustomerShipTo = custShipTo;

                }
                cmd.Close();

                List<MSTaxLine> lineTaxes = new List<MSTaxLine>();
                
                sql = string.Format("SELECT * FROM tblCreditMemoLineItem WHERE strCreditNumber ='{0}' AND dblQtyReturned > 0 AND ysnOC=0",
                        sSafeNumber);
                cmd = DB.getDataReader(DB.dbCommand, sql);
                while (cmd.Read())
                {
                    MSCreditLineItem lineItem = new MSCreditLineItem();
                    lineItem.iLineNumber = Convert.ToInt32(cmd["lngLineNumber"]);
                    lineItem.dQS = Convert.ToDouble(cmd["dblQtyReturned"]);
                    lineItem.sItem = cmd["strItemNumber"].ToString();
                    lineItem.sDescription = string.IsNullOrEmpty(cmd["strDescription"].ToString()) ? 
                        "No Description" : cmd["strDescription"].ToString();
                    lineItem.dTax = Convert.ToDouble(cmd["dblTax"]);
                    lineItem.dPrice = Convert.ToDouble(cmd["dblPrice"]);
                    lineItem.dLineTotal = lineItem.dQS * lineItem.dPrice;

                    if (DB.oAccountingPref.bItemWarehouse)
                    {
                        lineItem.sWarehouse = creditMemo.sWarehouseID;
                        //This licence wants warehouse names instead of warehouse IDs
                        if (iLicenseId == 3179)
                        {
                            lineItem.sWarehouse = creditMemo.sWarehouseName;
                        }

                    }

                    if (DB.oAccountingPref.sCountryEdition.Equals("UK"))
                    {
                    }
                    else
                    {
                        if (lineItem.dTax > 0)
                        { 
                            if (DB.oAccountingPref.bRunVersion12)
                            {
                                string sTaxAgencyId = DB.getAccount("ZT", "", "");
                                lineItem.SalesTaxCodeRef = sTaxAgencyId;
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
                        lineTaxes = DB.addLineTax(lineItem.iLineNumber, lineItem.iLineType, "CR");
                        lineItem.lineTaxes = lineTaxes;
                    }


                    lineItems.Add(lineItem);
                }

                cmd.Close();

                sql = string.Format(
                    "SELECT * FROM tblCreditMemoLineItem WHERE strCreditNumber ='{0}' AND dblQtyReturned > 0 AND ysnOC<>0",
                    sSafeNumber);
                cmd = DB.getDataReader(DB.dbCommand, sql);
                while (cmd.Read())
                {
                    bool bOvcTaxed;
                    MSCreditLineItem lineItem = new MSCreditLineItem();
                    lineItem.iLineNumber = Convert.ToInt32(cmd["lngLineNumber"]);
                    lineItem.sItem = DB.getQBItem(ITEM_OC);
                    lineItem.sDescription = cmd["strDescription"].ToString();
                    lineItem.dLineTotal = Convert.ToDouble(cmd["dblPrice"]);
                    lineItem.sAccountRevenue  =DB.getAccount("N", "Other Revenue", "");
                    lineItem.iLineType = TransactionLineTypeEnum.OtherCharge;
                    lineItem.dPrice = -lineItem.dLineTotal;
                    lineItem.bOverrideItemAccountRef = true;
                    lineItem.sOverrideAccount = lineItem.sAccountRevenue;

                    if (DB.oAccountingPref.sCountryEdition.Equals("UK"))
                    {
                    }
                    else
                    {

                        bOvcTaxed = Convert.ToDouble(cmd["dblTax"]) > 0;

                        if (bOvcTaxed)
                        {
                            if (DB.oAccountingPref.bRunVersion12)
                            {
                                string sTaxAgencyId = DB.getAccount("ZT", "", "");
                                lineItem.SalesTaxCodeRef = sTaxAgencyId;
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

                        lineItem.lineTaxes = DB.addLineTax(lineItem.iLineNumber, TransactionLineTypeEnum.OtherCharge, "CR");
                    }

                    lineItems.Add(lineItem);
                }
                cmd.Close();
                creditMemo.lineItems = lineItems;
                creditMemo.lineTaxes = DB.copyCreditMemoLineTaxes(creditMemo);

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
                if (cmd != null && !cmd.IsClosed)
                {
                    cmd.Close();
                }
                Program.WriteToFile(string.Format("createCreditMemo: Error {0}", ex.Message));
                return false;
            }
        }
    }
}
