/*
 * Builds one QuickBooks credit memo add request from an MSCreditMemo and sends it through the
 * shared sessionManager. The header is filled first: number, date, customer, receivables account,
 * bill and ship addresses, and the optional PO number, sales rep, memo and tax item. The same
 * request object then goes to AddCreditMemoLinesToReqSet and AddCreditMemoLinesTaxesToReqSet,
 * which append lines to it. The request is sent only if both helpers succeed. Success means the
 * first response has a non-negative status and a Detail object. Any exception is logged and turned
 * into false.
 */
using System;
using Interop.QBFC13;

namespace QuickBooksDesktop
{
    partial class QB
    {
        /// <summary>
        /// Returns true only when QuickBooks answers with a Detail object for the added memo. Every
        /// other path returns false, whether a line helper failed, the response was empty or an
        /// exception was thrown.
        /// </summary>
        private static bool AddCreditMemoToReqSet(MSCreditMemo msCreditMemo, int iLicenseId)
        {
            try
            {
                bool bExec = false;

                Program.WriteToFile("Creating credit memo");

                // The country and the major QBFC version come from the stored accounting
                // preferences, and the minor version is 0. Every request in this class is built
                // the same way.
                IMsgSetRequest requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                // roeStop makes QuickBooks stop at the first failing request in the set. This set
                // holds one request, so any error is reported on that one.
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;

                ICreditMemoAdd creditMemoAddRq = requestMsgSet.AppendCreditMemoAddRq();

                Program.WriteToFile(string.Format("Adding credit number: {0}", msCreditMemo.sCreditNumber));
                creditMemoAddRq.RefNumber.SetValue(msCreditMemo.sCreditNumber);

                Program.WriteToFile(string.Format("Adding transaction date: {0}", msCreditMemo.dtmDate.ToShortDateString()));
                creditMemoAddRq.TxnDate.SetValue(msCreditMemo.dtmDate);

                Program.WriteToFile(string.Format("Adding customer: {0}", msCreditMemo.CustomerBillTo.sSearchBy));
                // The customer is referenced by full name through sSearchBy, so it must already
                // exist under exactly that name. The method does not look the customer up or
                // create it.
                creditMemoAddRq.CustomerRef.FullName.SetValue(msCreditMemo.CustomerBillTo.sSearchBy);

                Program.WriteToFile(string.Format("Adding accounts receivable account: {0}", msCreditMemo.sAccountsReceivable));
                creditMemoAddRq.ARAccountRef.FullName.SetValue(msCreditMemo.sAccountsReceivable);

                // The address lines shift by one depending on sAttention. With an attention value:
                // Addr1 is attention, Addr2 is company, Addr3 is address1 and Addr4 is address2.
                // Without one: Addr1 is company, Addr2 is address1 and Addr3 is address2, and
                // Addr4 stays unset.
                if (!string.IsNullOrEmpty(msCreditMemo.CustomerBillTo.sAttention))
                {
                    Program.WriteToFile(string.Format("Adding Credit Memo Billing address: {0}", msCreditMemo.CustomerBillTo.sAttention));
                    creditMemoAddRq.BillAddress.Addr1.SetValue(msCreditMemo.CustomerBillTo.sAttention);
                    Program.WriteToFile(string.Format("Adding Credit Memo Billing address: {0}", msCreditMemo.CustomerBillTo.sCompanyName));
                    creditMemoAddRq.BillAddress.Addr2.SetValue(msCreditMemo.CustomerBillTo.sCompanyName);
                    Program.WriteToFile(string.Format("Adding Credit Memo Billing address: {0}", msCreditMemo.CustomerBillTo.sAddress1));
                    creditMemoAddRq.BillAddress.Addr3.SetValue(msCreditMemo.CustomerBillTo.sAddress1);
                    Program.WriteToFile(string.Format("Adding Credit Memo Billing address: {0}", msCreditMemo.CustomerBillTo.sAddress2));
                    creditMemoAddRq.BillAddress.Addr4.SetValue(msCreditMemo.CustomerBillTo.sAddress2);
                }
                else
                {
                    Program.WriteToFile(string.Format("Adding Credit Memo Billing address: {0}", msCreditMemo.CustomerBillTo.sCompanyName));
                    creditMemoAddRq.BillAddress.Addr1.SetValue(msCreditMemo.CustomerBillTo.sCompanyName);
                    Program.WriteToFile(string.Format("Adding Credit Memo Billing address: {0}", msCreditMemo.CustomerBillTo.sAddress1));
                    creditMemoAddRq.BillAddress.Addr2.SetValue(msCreditMemo.CustomerBillTo.sAddress1);
                    Program.WriteToFile(string.Format("Adding Credit Memo Billing address: {0}", msCreditMemo.CustomerBillTo.sAddress2));
                    creditMemoAddRq.BillAddress.Addr3.SetValue(msCreditMemo.CustomerBillTo.sAddress2);
                }

                // City, state, postal code and country are set whichever branch above ran.
                Program.WriteToFile(string.Format("Adding Credit Memo Billing address: {0}", msCreditMemo.CustomerBillTo.sCity));
                creditMemoAddRq.BillAddress.City.SetValue(msCreditMemo.CustomerBillTo.sCity);
                Program.WriteToFile(string.Format("Adding Credit Memo Billing address: {0}", msCreditMemo.CustomerBillTo.sState));
                creditMemoAddRq.BillAddress.State.SetValue(msCreditMemo.CustomerBillTo.sState);
                Program.WriteToFile(string.Format("Adding Credit Memo Billing address: {0}", msCreditMemo.CustomerBillTo.sZipCode));
                creditMemoAddRq.BillAddress.PostalCode.SetValue(msCreditMemo.CustomerBillTo.sZipCode);
                Program.WriteToFile(string.Format("Adding Credit Memo Billing address: {0}", msCreditMemo.CustomerBillTo.sCountry));
                creditMemoAddRq.BillAddress.Country.SetValue(msCreditMemo.CustomerBillTo.sCountry);


                // Company and address1 are always set on the ship address. Address2 and attention
                // are set only when non-empty, and attention always goes to Addr4, even when Addr3
                // was left empty.
                Program.WriteToFile(string.Format("Adding Credit Memo Shipping address: {0}", msCreditMemo.CustomerShipTo.sCompanyName));
                creditMemoAddRq.ShipAddress.Addr1.SetValue(msCreditMemo.CustomerShipTo.sCompanyName);
                Program.WriteToFile(string.Format("Adding Credit Memo Shipping address: {0}", msCreditMemo.CustomerShipTo.sAddress1));
                creditMemoAddRq.ShipAddress.Addr2.SetValue(msCreditMemo.CustomerShipTo.sAddress1);
                if (!string.IsNullOrEmpty(msCreditMemo.CustomerShipTo.sAddress2))
                {
                    Program.WriteToFile(string.Format("Adding Credit Memo Shipping address: {0}", msCreditMemo.CustomerShipTo.sAddress2));
                    creditMemoAddRq.ShipAddress.Addr3.SetValue(msCreditMemo.CustomerShipTo.sAddress2);
                }
                if (!string.IsNullOrEmpty(msCreditMemo.CustomerShipTo.sAttention))
                {
                    Program.WriteToFile(string.Format("Adding Credit Memo Shipping address: {0}", msCreditMemo.CustomerShipTo.sAttention));
                    creditMemoAddRq.ShipAddress.Addr4.SetValue(msCreditMemo.CustomerShipTo.sAttention);
                }
                Program.WriteToFile(string.Format("Adding Credit Memo Shipping address: {0}", msCreditMemo.CustomerShipTo.sCity));
                creditMemoAddRq.ShipAddress.City.SetValue(msCreditMemo.CustomerShipTo.sCity);
                Program.WriteToFile(string.Format("Adding Credit Memo Shipping address: {0}", msCreditMemo.CustomerShipTo.sState));
                creditMemoAddRq.ShipAddress.State.SetValue(msCreditMemo.CustomerShipTo.sState);
                Program.WriteToFile(string.Format("Adding Credit Memo Shipping address: {0}", msCreditMemo.CustomerShipTo.sZipCode));
                creditMemoAddRq.ShipAddress.PostalCode.SetValue(msCreditMemo.CustomerShipTo.sZipCode);
                Program.WriteToFile(string.Format("Adding Credit Memo Shipping address: {0}", msCreditMemo.CustomerShipTo.sCountry));
                creditMemoAddRq.ShipAddress.Country.SetValue(msCreditMemo.CustomerShipTo.sCountry);

                if (!string.IsNullOrEmpty(msCreditMemo.sPONumber))
                {
                    Program.WriteToFile(string.Format("Adding PO number: {0}", msCreditMemo.sPONumber));
                    creditMemoAddRq.PONumber.SetValue(msCreditMemo.sPONumber);
                }

                // bExec tracks whether a sales rep can be referenced. It starts true when the rep
                // already exists, and otherwise takes the result of AddSalesperson. If creation
                // fails, the memo is still built, just without a rep.
                if (!string.IsNullOrEmpty(msCreditMemo.sSalesman))
                {
                    bExec = true;
                    Program.WriteToFile(string.Format("Getting Sales person initial for: {0}", msCreditMemo.sSalesman));
                    // The rep is looked up, created and referenced by these initials, not by the
                    // full sSalesman value. The full value is only passed alongside and logged.
                    String sSalesPerson = DB.GetInitials(msCreditMemo.sSalesman);
                    Program.WriteToFile(string.Format("Sales person initial is: {0}", sSalesPerson));

                    if (!QuerySalesPersonWithName(msCreditMemo.sSalesman, sSalesPerson))
                    {
                        bExec = AddSalesperson(msCreditMemo.sSalesman, sSalesPerson);
                    }

                    if (bExec)
                    {
                        Program.WriteToFile(string.Format("Adding sales person: {0}", msCreditMemo.sSalesman));
                        // SalesRepRef takes the initials, because they are what
                        // QuerySalesPersonWithName and AddSalesperson were given above.
                        creditMemoAddRq.SalesRepRef.FullName.SetValue(sSalesPerson);
                    }
                }

                if (!string.IsNullOrEmpty(msCreditMemo.sComments))
                {
                    Program.WriteToFile("Adding comments");
                    creditMemoAddRq.Memo.SetValue(msCreditMemo.sComments);
                }

                // The sales tax item is set only when bRunVersion12 is false and the country
                // edition is not exactly "UK".
                if ((DB.oAccountingPref.bRunVersion12 == false) && (!DB.oAccountingPref.sCountryEdition.Equals("UK")))
                {
                    Program.WriteToFile("Adding sales tax calculated on invoice");
                    creditMemoAddRq.ItemSalesTaxRef.FullName.SetValue(ITEM_SALESTAX_FOR_0_TAXRATE);
                }

                // Lines are appended before line taxes, both to the same request. A failure in
                // either returns false before DoRequests, so QuickBooks receives no memo. A sales
                // rep created above stays in QuickBooks even then.
                if (!AddCreditMemoLinesToReqSet(msCreditMemo, creditMemoAddRq, iLicenseId))
                {
                    Program.WriteToFile(string.Format("Could not complete credit memo {0}", msCreditMemo.sCreditNumber));
                    return false;
                }

                if (!AddCreditMemoLinesTaxesToReqSet(msCreditMemo.lineTaxes, creditMemoAddRq, iLicenseId))
                {
                    Program.WriteToFile(string.Format("Could not complete credit memo {0}", msCreditMemo.sCreditNumber));
                    return false;
                }

                // The call blocks until QuickBooks answers. Only the first response is read,
                // because the set holds a single add request.
                IMsgSetResponse responseMsgSet = sessionManager.DoRequests(requestMsgSet);
                if (null != responseMsgSet)
                {
                    IResponseList responseList = responseMsgSet.ResponseList;
                    if (null != responseList)
                    {
                        IResponse response = responseList.GetAt(0);
                        // A non-negative status with a non-null Detail is success. A null Detail
                        // is logged with its status code and message. Every other case falls
                        // through to the final false without a log entry.
                        if (response.StatusCode >= 0)
                        {

                            if (response.Detail != null)
                            {
                                return true;
                            }
                            else
                                Program.WriteToFile(string.Format("AddCreditMemoToReqSet: {0} {1}", response.StatusCode, response.StatusMessage));
                        }
                    }
                }

                return false;
            }
            catch (Exception e)
            {
                // Exceptions from the interop calls or the helpers end up here. The message is
                // logged and reported as a plain false, the same result as a rejected memo.
                Program.WriteToFile(string.Format("AddCreditMemoToReqSet: Error {0}", e.Message));
                return false;
            }
        }
    }
}
