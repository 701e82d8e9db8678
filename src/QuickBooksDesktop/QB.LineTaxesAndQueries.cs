/*
 * Builds QuickBooks Desktop credit memo and invoice line requests through the QBFC13 interop, and
 * checks whether named list records exist in the company file. AddCreditMemoLinesToReqSet walks a
 * credit memo's lines and makes sure each other-charge item exists, creating it when missing. It
 * hands tax placeholder lines to AddCreditMemoLinesTaxesToReqSet, which, like
 * AddInvLinesTaxesToReqSet for invoices, folds tax lines into one line per tax id and may put a
 * subtotal line first. Each Query* method sends one standalone request through the shared
 * sessionManager, with the lookup style chosen by DB.oAccountingPref.iQBFCVersion, and returns a
 * boolean. Every method logs through Program.WriteToFile and turns any exception into false, and
 * all of them read shared DB settings that must be set before they run.
 */
using Interop.QBFC13;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuickBooksDesktop
{
    partial class QB
    {
        /// <summary>
        /// Appends one credit memo line per source line to creditMemoAdd and returns true only if
        /// every line was handled. A false return can come after some lines have already been
        /// appended, because nothing is removed on failure, so the caller must not send a partly
        /// built request. iLicenseId is only passed on to the tax helper.
        /// </summary>
        private static bool AddCreditMemoLinesToReqSet(MSCreditMemo msCreditMemo, ICreditMemoAdd creditMemoAdd, int iLicenseId)
        {
            try
            {
                // Lines are appended in list order, so the order of msCreditMemo.lineItems is the
                // order of lines on the credit memo, including where the tax lines land.
                foreach (MSCreditLineItem lineItem in msCreditMemo.lineItems)
                {
                    // An other-charge item must already exist in the company file before a line
                    // can reference it by full name, so its existence is checked first, with a
                    // separate request sent before this line is appended.
                    if (lineItem.iLineType == TransactionLineTypeEnum.OtherCharge)
                    {
                        // QueryOtherCharge also returns false when its request throws, so a lookup
                        // error leads here to an attempt to create the item as well.
                        if (!QueryOtherCharge(lineItem.sItem))
                        {
                            // try adding item if not exists
                            if (!AddOtherChargeItem(lineItem.sItem, lineItem.sDescription, lineItem.sAccountRevenue, lineItem.SalesTaxCodeRef == "TAX"))
                            {
                                // Failing to create the missing item stops the whole memo, leaving
                                // any lines already appended in creditMemoAdd.
                                return false;
                            }
                        }
                    }
                    else if (lineItem.iLineType == TransactionLineTypeEnum.TaxPlaceHolder)
                    {
                        // A tax placeholder adds no item line of its own; its lineTaxes are
                        // expanded by the helper into a subtotal line and per-tax lines at this
                        // position in the memo.
                        if (!AddCreditMemoLinesTaxesToReqSet(lineItem.lineTaxes, creditMemoAdd, iLicenseId))
                            return false;
                        // Skips the generic line-building below, which would otherwise append an
                        // extra line with the placeholder's item name.
                        continue;
                    }
                    // Every other line type gets exactly one appended line, including other-charge
                    // items that were confirmed or created above.
                    IORCreditMemoLineAdd creditMemoLineAdd = creditMemoAdd.ORCreditMemoLineAddList.Append();
                    Program.WriteToFile(String.Format("Adding line item: {0}", lineItem.sItem));
                    creditMemoLineAdd.CreditMemoLineAdd.ItemRef.FullName.SetValue(lineItem.sItem);
                    // Quantity is left unset for discount and other-charge lines, so only the rate
                    // and amount below describe them.
                    if (lineItem.iLineType != TransactionLineTypeEnum.Discount && lineItem.iLineType != TransactionLineTypeEnum.OtherCharge)
                    {
                        Program.WriteToFile(String.Format("Adding quantity: {0}", lineItem.dQS));
                        creditMemoLineAdd.CreditMemoLineAdd.Quantity.SetValue(lineItem.dQS);
                    }
                    creditMemoLineAdd.CreditMemoLineAdd.Desc.SetValue(lineItem.sDescription);
                    // Both the rate and the amount are rounded to two places with Math.Round's
                    // default to-even rule, so a price of 12.125 is sent as 12.12, not 12.13.
                    Program.WriteToFile(String.Format("Adding Price: {0}", Math.Round(lineItem.dPrice, 2)));
                    creditMemoLineAdd.CreditMemoLineAdd.ORRatePriceLevel.Rate.SetValue(Math.Round(lineItem.dPrice, 2));
                    Program.WriteToFile(String.Format("Adding Amount: {0}", Math.Round(lineItem.dLineTotal, 2)));
                    // The amount is taken from dLineTotal, not computed as quantity times rate, so
                    // the sent amount can differ from the rounded rate multiplied by the quantity.
                    creditMemoLineAdd.CreditMemoLineAdd.Amount.SetValue(Math.Round(lineItem.dLineTotal, 2));
                    Program.WriteToFile(String.Format("Adding Date: {0}", msCreditMemo.dtmDate.ToString()));
                    // Every line's service date is the memo's own date, not a date held per line.
                    creditMemoLineAdd.CreditMemoLineAdd.ServiceDate.SetValue(msCreditMemo.dtmDate);
                    Program.WriteToFile(String.Format("Adding Tax Code: {0}", lineItem.SalesTaxCodeRef));
                    // The tax code is set on every line by full name, and that same "TAX" value
                    // decides the taxable flag when a missing other-charge item is created above.
                    creditMemoLineAdd.CreditMemoLineAdd.SalesTaxCodeRef.FullName.SetValue(lineItem.SalesTaxCodeRef);
                    // The item's default account is replaced only when the line asks for it;
                    // otherwise sOverrideAccount is ignored.
                    if (lineItem.bOverrideItemAccountRef)
                    {
                        Program.WriteToFile(String.Format("Adding Account: {0}", lineItem.sOverrideAccount));
                        creditMemoLineAdd.CreditMemoLineAdd.OverrideItemAccountRef.FullName.SetValue(lineItem.sOverrideAccount);
                    }

                    // The inventory site is set only when the item warehouse preference is on and
                    // the line names a warehouse, so an empty sWarehouse leaves the site unset
                    // rather than sending an empty name.
                    if (DB.oAccountingPref.bItemWarehouse)
                    {
                        if (!String.IsNullOrEmpty(lineItem.sWarehouse))
                        {
                            Program.WriteToFile(String.Format("Adding Warehouse: {0}", lineItem.sWarehouse));
                            creditMemoLineAdd.CreditMemoLineAdd.InventorySiteRef.FullName.SetValue(lineItem.sWarehouse);
                        }
                    }

                }
                // Reached only after every line was appended, meaning the request set is fully
                // built and ready for the caller to send.
                return true;
            }
            catch (Exception ex)
            {
                // Any interop or data error is logged and reported as false, with earlier appended
                // lines left in place.
                Program.WriteToFile(String.Format("AddCreditMemoLinesToReqSet: Error {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Appends invoice tax lines built from lineTaxes, optionally after a subtotal line, and
        /// returns false only on an exception. A null lineTaxes appends nothing and still returns
        /// true. bMultiSubtotal is read only in the non-3677 branch, where it adds a subtotal line
        /// after each tax line.
        /// </summary>
        private static bool AddInvLinesTaxesToReqSet(List<MSTaxLine> lineTaxes, IInvoiceAdd invoiceAdd, int iLicenseId, bool bMultiSubtotal)
        {
            try
            {
                // The subtotal item name and description come from DB lookups under ITEM_SUBTOTAL
                // and are read even when no subtotal line is added.
                var subtotalItem = DB.getQBItem(ITEM_SUBTOTAL);
                var subtotalDesc = DB.getQBItemDesc(ITEM_SUBTOTAL);
                // numSubtotal starts at zero in every call, so the check below always passes and
                // at most one leading subtotal line is added per call.
                int numSubtotal = 0;
                if (lineTaxes != null)
                {
                    if (numSubtotal == 0)
                    {
                        // The leading subtotal line is skipped when bRunVersion12 is true or the
                        // country edition is "UK". A null sCountryEdition would throw here and
                        // make the method return false.
                        if (DB.oAccountingPref.bRunVersion12 == false && !DB.oAccountingPref.sCountryEdition.Equals("UK"))
                        {
                            Program.WriteToFile(String.Format("Adding Subtotal line"));
                            var invoiceLineAdd = invoiceAdd.ORInvoiceLineAddList.Append();
                            invoiceLineAdd.InvoiceLineAdd.ItemRef.FullName.SetValue(subtotalItem);
                            invoiceLineAdd.InvoiceLineAdd.Desc.SetValue(subtotalDesc);
                            numSubtotal = 1;
                        }
                    }

                    // Invoices for license id 3677 take their own branch, which handles a tax
                    // named "Misc" differently and never adds per-tax subtotal lines.
                    if (iLicenseId == 3677)
                    {
                        // GroupBy keeps groups in the order their first tax id appears, so the tax
                        // lines follow the order of the first occurrence of each iTaxID in
                        // lineTaxes.
                        var groupedTaxLines = lineTaxes.GroupBy(u => u.iTaxID);
                        foreach (var taxline in groupedTaxLines)
                        {
                            // The name and rate come from the first entry of each group, while the
                            // amounts are summed. Two entries with iTaxID 5 and dTax 1.10 and 2.35
                            // give one line with amount 3.45, named and described from the first
                            // entry.
                            var taxName = taxline.Select(t => t.sTaxName).FirstOrDefault();
                            var taxValue = taxline.Sum(t => t.dTax);
                            var taxRate = taxline.Select(t => t.dTaxRate).FirstOrDefault();
                            var invoiceLineAdd = invoiceAdd.ORInvoiceLineAddList.Append();
                            Program.WriteToFile(String.Format("Adding the tax item name: {0}", taxName));
                            invoiceLineAdd.InvoiceLineAdd.ItemRef.FullName.SetValue(taxName);
                            // The summed tax is rounded to cents only after adding, so the
                            // rounding is applied once per tax id and not once per source entry.
                            Program.WriteToFile(String.Format("Adding the tax item amount: {0}", Math.Round(taxValue, 2)));
                            invoiceLineAdd.InvoiceLineAdd.Amount.SetValue(Math.Round(taxValue, 2));
                            Program.WriteToFile(String.Format("Adding the tax item description: {0}", taxName + " " + String.Format("{0:P2}", taxRate)));
                            // taxName is compared with Equals, so a null name from the first entry
                            // throws and the method returns false.
                            if (taxName.Equals("Misc"))
                            {
                                // A tax named "Misc" gets the "NON" sales tax code and no
                                // description, although the log line above still records a
                                // description.
                                invoiceLineAdd.InvoiceLineAdd.SalesTaxCodeRef.FullName.SetValue("NON");
                            }
                            else
                            {
                                // The description joins the tax name and the rate formatted with
                                // P2, which multiplies by 100 and keeps two decimals. A rate of
                                // 0.0825 gives "<name> 8.25%" under an en-US culture.
                                invoiceLineAdd.InvoiceLineAdd.Desc.SetValue(taxName + " " + String.Format("{0:P2}", taxRate));
                            }
                        }
                    }
                    else
                    {
                        // Builds the same grouped tax lines as the 3677 branch, except that every
                        // tax, including one named "Misc", gets a description, and no tax code is
                        // set on it.
                        var groupedTaxLines = lineTaxes.GroupBy(u => u.iTaxID);
                        foreach (var taxline in groupedTaxLines)
                        {
                            var taxName = taxline.Select(t => t.sTaxName).FirstOrDefault();
                            var taxValue = taxline.Sum(t => t.dTax);
                            var taxRate = taxline.Select(t => t.dTaxRate).FirstOrDefault();
                            var invoiceLineAdd = invoiceAdd.ORInvoiceLineAddList.Append();
                            Program.WriteToFile(String.Format("Adding the tax item name: {0}", taxName));
                            invoiceLineAdd.InvoiceLineAdd.ItemRef.FullName.SetValue(taxName);
                            Program.WriteToFile(String.Format("Adding the tax item amount: {0}", Math.Round(taxValue, 2)));
                            invoiceLineAdd.InvoiceLineAdd.Amount.SetValue(Math.Round(taxValue, 2));
                            Program.WriteToFile(String.Format("Adding the tax item description: {0}", taxName + " " + String.Format("{0:P2}", taxRate)));
                            // The P2 output depends on the current culture, so the description
                            // text can vary with machine settings.
                            invoiceLineAdd.InvoiceLineAdd.Desc.SetValue(taxName + " " + String.Format("{0:P2}", taxRate));
                            // With bMultiSubtotal on, a subtotal line follows each tax line. Three
                            // tax ids give one leading subtotal (when the edition checks allow
                            // it), then tax, subtotal, tax, subtotal, tax, subtotal.
                            if (bMultiSubtotal)
                            {
                                var invoiceSubtotal = invoiceAdd.ORInvoiceLineAddList.Append();
                                invoiceSubtotal.InvoiceLineAdd.ItemRef.FullName.SetValue(subtotalItem);
                                invoiceSubtotal.InvoiceLineAdd.Desc.SetValue(subtotalDesc);
                            }
                        }
                    }
                }
                // Returned even when lineTaxes is null or empty, so an invoice with no taxes is
                // not treated as a failure.
                return true;
            }
            catch (Exception ex)
            {
                // The logged prefix here is "AddInvLinesToReqSet", which is not this method's
                // name.
                Program.WriteToFile(String.Format("AddInvLinesToReqSet: Error {0}", ex.Message));
                return false;
            }
        }
        /// <summary>
        /// Credit memo counterpart of AddInvLinesTaxesToReqSet, called from
        /// AddCreditMemoLinesToReqSet for each tax placeholder line. It has no license-specific
        /// branch and no per-tax subtotal option, and iLicenseId is not read. A null lineTaxes
        /// appends nothing and returns true.
        /// </summary>
        private static bool AddCreditMemoLinesTaxesToReqSet(List<MSTaxLine> lineTaxes, ICreditMemoAdd creditMemoAdd, int iLicenseId)
        {
            try
            {
                var subtotalItem = DB.getQBItem(ITEM_SUBTOTAL);
                var subtotalDesc = DB.getQBItemDesc(ITEM_SUBTOTAL);
                int numSubtotal = 0;
                // Because the subtotal check lives inside this method, each tax placeholder on one
                // memo can add its own leading subtotal line.
                if (lineTaxes != null)
                {
                    if (numSubtotal == 0)
                    {
                        // Same rule as for invoices: the subtotal line is added only when
                        // bRunVersion12 is false and the edition is not "UK".
                        if (DB.oAccountingPref.bRunVersion12 == false && !DB.oAccountingPref.sCountryEdition.Equals("UK"))
                        {
                            Program.WriteToFile(String.Format("Adding Subtotal line"));
                            var creditMemoLineAdd = creditMemoAdd.ORCreditMemoLineAddList.Append();
                            creditMemoLineAdd.CreditMemoLineAdd.ItemRef.FullName.SetValue(subtotalItem);
                            creditMemoLineAdd.CreditMemoLineAdd.Desc.SetValue(subtotalDesc);
                            numSubtotal = 1;
                        }
                    }
                    // Lines sharing an iTaxID become one credit memo line, using the first entry's
                    // name and rate and the summed tax, in order of first appearance.
                    var groupedTaxLines = lineTaxes.GroupBy(u => u.iTaxID);
                    foreach (var taxline in groupedTaxLines)
                    {
                        var taxName = taxline.Select(t => t.sTaxName).FirstOrDefault();
                        // The sum is taken before rounding, so entries of 0.004 and 0.004 give
                        // 0.008, which rounds to 0.01, whereas rounding each entry first would
                        // give 0.00.
                        var taxValue = taxline.Sum(t => t.dTax);
                        var taxRate = taxline.Select(t => t.dTaxRate).FirstOrDefault();
                        var creditMemoLineAdd = creditMemoAdd.ORCreditMemoLineAddList.Append();
                        Program.WriteToFile(String.Format("Adding the tax item name: {0}", taxName));
                        creditMemoLineAdd.CreditMemoLineAdd.ItemRef.FullName.SetValue(taxName);
                        Program.WriteToFile(String.Format("Adding the tax item amount: {0}", Math.Round(taxValue, 2)));
                        creditMemoLineAdd.CreditMemoLineAdd.Amount.SetValue(Math.Round(taxValue, 2));
                        Program.WriteToFile(String.Format("Adding the tax item description: {0}", taxName + " " + String.Format("{0:P2}", taxRate)));
                        // Unlike the invoice path, every tax line here gets a description, with no
                        // special case for "Misc" and no tax code set.
                        creditMemoLineAdd.CreditMemoLineAdd.Desc.SetValue(taxName + " " + String.Format("{0:P2}", taxRate));
                    }
                }
                // Success covers the null and empty cases, so the caller goes on to the next memo
                // line.
                return true;
            }
            catch (Exception ex)
            {
                // The prefix logged here is the same as AddCreditMemoLinesToReqSet's, so a logged
                // failure may come from either method.
                Program.WriteToFile(String.Format("AddCreditMemoLinesToReqSet: Error {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Sends a one-request customer query and returns whether the result is accepted by
        /// IsNameAnswered. Any exception, including one from a closed session, is logged and
        /// reported as not found.
        /// </summary>
        private static bool QueryCustomer(string sValue)
        {
            try
            {
                bool bFound = false;
                Program.WriteToFile(String.Format("Searching for customer {0}", sValue));
                // A fresh message set is built for each lookup, using the configured country and
                // QBFC version, so it does not share a request with the transaction being
                // assembled.
                IMsgSetRequest requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                // With roeStop, processing halts at the first failed request. Only one request is
                // appended here, so it governs only that query.
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;
                ICustomerQuery customerQuery = requestMsgSet.AppendCustomerQueryRq();
                // With version 13 the lookup is by exact full name; other versions use a name
                // "contains" filter, which can return several customers and is why the names are
                // passed on to IsNameAnswered.
                if (DB.oAccountingPref.iQBFCVersion == 13)
                {
                    customerQuery.ORCustomerListQuery.FullNameList.Add(sValue);
                }
                else
                {
                    customerQuery.ORCustomerListQuery.CustomerListFilter.ORNameFilter.NameFilter.MatchCriterion.SetValue(ENMatchCriterion.mcContains);
                    customerQuery.ORCustomerListQuery.CustomerListFilter.ORNameFilter.NameFilter.Name.SetValue(sValue);
                }
                // DoRequests is a synchronous round trip to QuickBooks, so each Query* call costs
                // one full request.
                IMsgSetResponse responseMsgSet = sessionManager.DoRequests(requestMsgSet);
                if (responseMsgSet != null)
                {
                    IResponseList responseList = responseMsgSet.ResponseList;
                    if (responseList != null)
                    {
                        // The set holds a single request, so its response is always at index 0.
                        IResponse response = responseList.GetAt(0);
                        // Only non-negative status codes are read further; a negative code leaves
                        // bFound false without an exception.
                        if (response.StatusCode >= 0)
                        {
                            // A response can pass the status check yet carry no detail list, which
                            // is also treated as not found.
                            if (response.Detail != null)
                            {
                                ICustomerRetList customerRetList = (ICustomerRetList)response.Detail;
                                // The found flag is delegated to IsNameAnswered, given the number
                                // of returned customers, an accessor for the i-th customer's
                                // FullName, and the searched value.
                                bFound = IsNameAnswered(customerRetList.Count, i => customerRetList.GetAt(i).FullName, sValue);
                            }
                        }
                    }
                }
                // Each lookup logs its outcome once, whether or not a match was found.
                Program.WriteToFile(String.Format("Customer {0} {1}", sValue, bFound ? " found" : " not found"));
                return bFound;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and become false, so a caller cannot tell a failed query
                // from a missing customer.
                Program.WriteToFile(String.Format("QueryCustomer: Error {0}", ex.Message));
                return false;
            }
        }
        /// <summary>
        /// Looks up an employee by name and reports found whenever the response carries a detail
        /// list; the returned names are not compared with sValue. With the "contains" filter of
        /// non-13 versions, any employee whose name contains sValue gives true.
        /// </summary>
        private static bool QueryEmployee(string sValue)
        {
            try
            {
                bool bFound = false;
                Program.WriteToFile(String.Format("Searching for employee {0}", sValue));
                IMsgSetRequest requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;
                IEmployeeQuery employeeQuery = requestMsgSet.AppendEmployeeQueryRq();
                // Employees use the generic list query, so the filter path differs from the
                // customer query but the version switch is the same.
                if (DB.oAccountingPref.iQBFCVersion == 13)
                {
                    employeeQuery.ORListQuery.FullNameList.Add(sValue);
                }
                else
                {
                    employeeQuery.ORListQuery.ListFilter.ORNameFilter.NameFilter.MatchCriterion.SetValue(ENMatchCriterion.mcContains);
                    employeeQuery.ORListQuery.ListFilter.ORNameFilter.NameFilter.Name.SetValue(sValue);
                }
                IMsgSetResponse responseMsgSet = sessionManager.DoRequests(requestMsgSet);
                if (responseMsgSet != null)
                {
                    IResponseList responseList = responseMsgSet.ResponseList;
                    if (responseList != null)
                    {
                        IResponse response = responseList.GetAt(0);
                        if (response.StatusCode >= 0)
                        {
                            if (response.Detail != null)
                            {
                                // Any non-null detail counts as found, without checking the count
                                // or the names of the returned employees.
                                bFound = true;
                            }
                        }
                    }
                }
                Program.WriteToFile(String.Format("Employee {0} {1}", sValue, bFound ? " found" : " not found"));
                return bFound;
            }
            catch (Exception ex)
            {
                Program.WriteToFile(String.Format("QueryEmployee: Error {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Checks a customer type name with the same request and version switch as QueryCustomer,
        /// letting IsNameAnswered decide from the returned full names.
        /// </summary>
        private static bool QueryCustomerType(string sValue)
        {
            try
            {
                bool bFound = false;
                Program.WriteToFile(String.Format("Searching for customer type {0}", sValue));
                IMsgSetRequest requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;
                ICustomerTypeQuery customerTypeQuery = requestMsgSet.AppendCustomerTypeQueryRq();
                if (DB.oAccountingPref.iQBFCVersion == 13)
                {
                    customerTypeQuery.ORListQuery.FullNameList.Add(sValue);
                }
                else
                {
                    customerTypeQuery.ORListQuery.ListFilter.ORNameFilter.NameFilter.MatchCriterion.SetValue(ENMatchCriterion.mcContains);
                    customerTypeQuery.ORListQuery.ListFilter.ORNameFilter.NameFilter.Name.SetValue(sValue);
                }
                IMsgSetResponse responseMsgSet = sessionManager.DoRequests(requestMsgSet);
                if (responseMsgSet != null)
                {
                    IResponseList responseList = responseMsgSet.ResponseList;
                    if (responseList != null)
                    {
                        IResponse response = responseList.GetAt(0);
                        if (response.StatusCode >= 0)
                        {
                            if (response.Detail != null)
                            {
                                ICustomerTypeRetList customerTypeRetList = (ICustomerTypeRetList)response.Detail;
                                // The full names of all returned customer types are offered to
                                // IsNameAnswered, which matters when the "contains" filter returns
                                // more than one type.
                                bFound = IsNameAnswered(customerTypeRetList.Count, i => customerTypeRetList.GetAt(i).FullName, sValue);
                            }
                        }
                    }
                }
                Program.WriteToFile(String.Format("Customer type {0} {1}", sValue, bFound ? " found" : " not found"));
                return bFound;
            }
            catch (Exception ex)
            {
                Program.WriteToFile(String.Format("QueryCustomerType: Error {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Checks a class name in the same way as QueryCustomerType, using the class list query and
        /// IsNameAnswered on each returned FullName.
        /// </summary>
        private static bool QueryClass(string sValue)
        {
            try
            {
                bool bFound = false;
                Program.WriteToFile(String.Format("Searching for class {0}", sValue));
                IMsgSetRequest requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;
                IClassQuery classQuery = requestMsgSet.AppendClassQueryRq();
                if (DB.oAccountingPref.iQBFCVersion == 13)
                {
                    classQuery.ORListQuery.FullNameList.Add(sValue);
                }
                else
                {
                    classQuery.ORListQuery.ListFilter.ORNameFilter.NameFilter.MatchCriterion.SetValue(ENMatchCriterion.mcContains);
                    classQuery.ORListQuery.ListFilter.ORNameFilter.NameFilter.Name.SetValue(sValue);
                }
                IMsgSetResponse responseMsgSet = sessionManager.DoRequests(requestMsgSet);
                if (responseMsgSet != null)
                {
                    IResponseList responseList = responseMsgSet.ResponseList;
                    if (responseList != null)
                    {
                        IResponse response = responseList.GetAt(0);
                        if (response.StatusCode >= 0)
                        {
                            if (response.Detail != null)
                            {
                                IClassRetList classRetList = (IClassRetList)response.Detail;
                                // Class full names are offered to IsNameAnswered in the order
                                // QuickBooks returns them.
                                bFound = IsNameAnswered(classRetList.Count, i => classRetList.GetAt(i).FullName, sValue);
                            }
                        }
                    }
                }
                Program.WriteToFile(String.Format("Class {0} {1}", sValue, bFound ? " found" : " not found"));
                return bFound;
            }
            catch (Exception ex)
            {
                Program.WriteToFile(String.Format("QueryClass: Error {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Looks up a sales rep by sInitial and reports found only when the first returned rep's
        /// linked entity full name equals sValue, ignoring case. This is the one public lookup in
        /// this part, and the one that queries by one value and compares with another.
        /// </summary>
        public static bool QuerySalesPersonWithName(string sValue, string sInitial)
        {
            try
            {
                bool bFound = false;
                Program.WriteToFile(String.Format("Searching for salesperson {0}", sValue));
                IMsgSetRequest requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;
                ISalesRepQuery salesRepQuery = requestMsgSet.AppendSalesRepQueryRq();
                // For version 13, sInitial is used as the exact full name; other versions use a
                // "starts with" filter on sInitial, not "contains".
                if (DB.oAccountingPref.iQBFCVersion == 13)
                {
                    salesRepQuery.ORListQuery.FullNameList.Add(sInitial);
                }
                else
                {
                    // A "starts with" match can return several reps, but only the first is
                    // examined below.
                    salesRepQuery.ORListQuery.ListFilter.ORNameFilter.NameFilter.MatchCriterion.SetValue(ENMatchCriterion.mcStartsWith);
                    salesRepQuery.ORListQuery.ListFilter.ORNameFilter.NameFilter.Name.SetValue(sInitial);
                }
                IMsgSetResponse responseMsgSet = sessionManager.DoRequests(requestMsgSet);
                if (responseMsgSet != null)
                {
                    IResponseList responseList = responseMsgSet.ResponseList;
                    if (responseList != null)
                    {
                        IResponse response = responseList.GetAt(0);
                        if (response.StatusCode >= 0)
                        {
                            if (response.Detail != null)
                            {
                                ISalesRepRetList existingSalesRep = (ISalesRepRetList)response.Detail;

                                // An empty list leaves the rep not found, and a non-empty one is
                                // judged only by its first entry.
                                if (existingSalesRep.Count > 0)
                                {
                                    // If several reps share the prefix, a matching rep that is not
                                    // first is missed and the method returns false.
                                    ISalesRepRet retSalesRep = existingSalesRep.GetAt(0);
                                    string sContactFullName = retSalesRep.SalesRepEntityRef.FullName.GetValue();
                                    // The comparison upper-cases both sides, so "jane doe" equals
                                    // "Jane Doe". A null entity name throws and is reported as not
                                    // found by the catch.
                                    if (sContactFullName.ToUpper().Equals(sValue.ToUpper()))
                                    {
                                        bFound = true;
                                    }
                                }
                                else
                                {
                                    // Assigns the value bFound already holds, since it starts out
                                    // false.
                                    bFound = false;
                                }

                            }
                        }
                    }
                }
                Program.WriteToFile(String.Format("Salesperson {0} {1}", sValue, bFound ? " found" : " not found"));
                return bFound;
            }
            catch (Exception ex)
            {
                Program.WriteToFile(String.Format("QuerySalesPersonWithName: Error {0}", ex.Message));
                return false;
            }
        }
        /// <summary>
        /// Checks a payment term by name, reporting found whenever the response has a detail list,
        /// like QueryEmployee, without comparing names.
        /// </summary>
        private static bool QueryPaymentTerm(string sValue)
        {
            try
            {
                bool bFound = false;
                Program.WriteToFile(String.Format("Searching for payment term {0}", sValue));
                IMsgSetRequest requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;
                ITermsQuery termsQuery = requestMsgSet.AppendTermsQueryRq();
                if (DB.oAccountingPref.iQBFCVersion == 13)
                {
                    termsQuery.ORListQuery.FullNameList.Add(sValue);
                }
                else
                {
                    termsQuery.ORListQuery.ListFilter.ORNameFilter.NameFilter.MatchCriterion.SetValue(ENMatchCriterion.mcContains);
                    termsQuery.ORListQuery.ListFilter.ORNameFilter.NameFilter.Name.SetValue(sValue);
                }
                IMsgSetResponse responseMsgSet = sessionManager.DoRequests(requestMsgSet);
                if (responseMsgSet != null)
                {
                    IResponseList responseList = responseMsgSet.ResponseList;
                    if (responseList != null)
                    {
                        IResponse response = responseList.GetAt(0);
                        if (response.StatusCode >= 0)
                        {
                            if (response.Detail != null)
                            {
                                // A non-null detail is enough; under the "contains" filter, any
                                // term whose name contains sValue counts as found.
                                bFound = true;
                            }
                        }
                    }
                }
                Program.WriteToFile(String.Format("Payment term {0} {1}", sValue, bFound ? " found" : " not found"));
                return bFound;
            }
            catch (Exception ex)
            {
                Program.WriteToFile(String.Format("QueryPaymentTerm: Error {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Checks an account name with the account-specific list query and filter objects, then
        /// IsNameAnswered on the returned full names.
        /// </summary>
        private static bool QueryAccount(string sValue)
        {
            try
            {
                bool bFound = false;
                Program.WriteToFile(String.Format("Searching for account {0}", sValue));
                IMsgSetRequest requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;
                IAccountQuery accountQuery = requestMsgSet.AppendAccountQueryRq();
                if (DB.oAccountingPref.iQBFCVersion == 13)
                {
                    // Accounts use ORAccountListQuery and AccountListFilter rather than the
                    // generic ORListQuery, but the version rule is the same.
                    accountQuery.ORAccountListQuery.FullNameList.Add(sValue);
                }
                else
                {
                    accountQuery.ORAccountListQuery.AccountListFilter.ORNameFilter.NameFilter.MatchCriterion.SetValue(ENMatchCriterion.mcContains);
                    accountQuery.ORAccountListQuery.AccountListFilter.ORNameFilter.NameFilter.Name.SetValue(sValue);
                }
                IMsgSetResponse responseMsgSet = sessionManager.DoRequests(requestMsgSet);
                if (responseMsgSet != null)
                {
                    IResponseList responseList = responseMsgSet.ResponseList;
                    if (responseList != null)
                    {
                        IResponse response = responseList.GetAt(0);
                        if (response.StatusCode >= 0)
                        {
                            if (response.Detail != null)
                            {
                                IAccountRetList accountRetList = (IAccountRetList)response.Detail;
                                // Account FullName values are offered to IsNameAnswered for the
                                // final decision.
                                bFound = IsNameAnswered(accountRetList.Count, i => accountRetList.GetAt(i).FullName, sValue);
                            }
                        }
                    }
                }
                Program.WriteToFile(String.Format("Account {0} {1}", sValue, bFound ? " found" : " not found"));
                return bFound;
            }
            catch (Exception ex)
            {
                Program.WriteToFile(String.Format("QueryAccount: Error {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Checks a customer message using the generic list query, comparing with each entry's
        /// Name, since the accessor below reads Name rather than FullName.
        /// </summary>
        private static bool QueryCustomerMsg(string sValue)
        {
            try
            {
                bool bFound = false;
                Program.WriteToFile(String.Format("Searching for customer type {0}", sValue));
                IMsgSetRequest requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;
                ICustomerMsgQuery customerMsgQuery = requestMsgSet.AppendCustomerMsgQueryRq();

                if (DB.oAccountingPref.iQBFCVersion == 13)
                {
                    customerMsgQuery.ORListQuery.FullNameList.Add(sValue);
                }
                else
                {
                    customerMsgQuery.ORListQuery.ListFilter.ORNameFilter.NameFilter.MatchCriterion.SetValue(ENMatchCriterion.mcContains);
                    customerMsgQuery.ORListQuery.ListFilter.ORNameFilter.NameFilter.Name.SetValue(sValue);
                }
                IMsgSetResponse responseMsgSet = sessionManager.DoRequests(requestMsgSet);
                if (responseMsgSet != null)
                {
                    IResponseList responseList = responseMsgSet.ResponseList;
                    if (responseList != null)
                    {
                        IResponse response = responseList.GetAt(0);
                        if (response.StatusCode >= 0)
                        {
                            if (response.Detail != null)
                            {
                                ICustomerMsgRetList customerMsgRetList = (ICustomerMsgRetList)response.Detail;
                                // The Name of each returned message is offered to IsNameAnswered,
                                // with the same count-and-accessor pattern as the other checks.
                                bFound = IsNameAnswered(customerMsgRetList.Count, i => customerMsgRetList.GetAt(i).Name, sValue);
                            }
                        }
                    }
                }
                Program.WriteToFile(String.Format("Customer Msg {0} {1}", sValue, bFound ? " found" : " not found"));
                return bFound;
            }
            catch (Exception ex)
            {
                Program.WriteToFile(String.Format("QueryCustomerMsg: Error {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Checks whether an other-charge item exists, used by AddCreditMemoLinesToReqSet before it
        /// references or creates the item. Returning false on an exception makes the caller attempt
        /// to create the item.
        /// </summary>
        private static bool QueryOtherCharge(string sValue)
        {
            try
            {
                bool bFound = false;
                Program.WriteToFile(String.Format("Searching for Other Charge item: {0}", sValue));
                IMsgSetRequest requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;
                IItemOtherChargeQuery itemOtherChargeQuery = requestMsgSet.AppendItemOtherChargeQueryRq();
                if (DB.oAccountingPref.iQBFCVersion == 13)
                {
                    // Item queries use ORListQueryWithOwnerIDAndClass, whose filter object is
                    // ListWithClassFilter rather than ListFilter.
                    itemOtherChargeQuery.ORListQueryWithOwnerIDAndClass.FullNameList.Add(sValue);
                }
                else
                {
                    itemOtherChargeQuery.ORListQueryWithOwnerIDAndClass.ListWithClassFilter.ORNameFilter.NameFilter.MatchCriterion.SetValue(ENMatchCriterion.mcContains);
                    itemOtherChargeQuery.ORListQueryWithOwnerIDAndClass.ListWithClassFilter.ORNameFilter.NameFilter.Name.SetValue(sValue);
                }
                IMsgSetResponse responseMsgSet = sessionManager.DoRequests(requestMsgSet);
                if (responseMsgSet != null)
                {
                    IResponseList responseList = responseMsgSet.ResponseList;
                    if (responseList != null)
                    {
                        IResponse response = responseList.GetAt(0);
                        if (response.StatusCode >= 0)
                        {
                            if (response.Detail != null)
                            {
                                IItemOtherChargeRetList itemRetList = (IItemOtherChargeRetList)response.Detail;
                                // Item full names are offered to IsNameAnswered, so items returned
                                // by the "contains" filter only count if IsNameAnswered accepts
                                // one of them.
                                bFound = IsNameAnswered(itemRetList.Count, i => itemRetList.GetAt(i).FullName, sValue);
                            }
                        }
                    }
                }
                Program.WriteToFile(String.Format("Other Charge Item {0} {1}", sValue, bFound ? " found" : " not found"));
                return bFound;
            }
            catch (Exception ex)
            {
                Program.WriteToFile(String.Format("QueryOtherCharge: Error {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Checks a discount item name with the same item query structure and IsNameAnswered
        /// decision as QueryOtherCharge.
        /// </summary>
        private static bool QueryDiscountItem(string sValue)
        {
            try
            {
                bool bFound = false;
                Program.WriteToFile(String.Format("Searching for discount item {0}", sValue));
                IMsgSetRequest requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;
                IItemDiscountQuery itemDiscountQuery = requestMsgSet.AppendItemDiscountQueryRq();
                if (DB.oAccountingPref.iQBFCVersion == 13)
                {
                    itemDiscountQuery.ORListQueryWithOwnerIDAndClass.FullNameList.Add(sValue);
                }
                else
                {
                    itemDiscountQuery.ORListQueryWithOwnerIDAndClass.ListWithClassFilter.ORNameFilter.NameFilter.MatchCriterion.SetValue(ENMatchCriterion.mcContains);
                    itemDiscountQuery.ORListQueryWithOwnerIDAndClass.ListWithClassFilter.ORNameFilter.NameFilter.Name.SetValue(sValue);
                }
                IMsgSetResponse responseMsgSet = sessionManager.DoRequests(requestMsgSet);
                if (responseMsgSet != null)
                {
                    IResponseList responseList = responseMsgSet.ResponseList;
                    if (responseList != null)
                    {
                        IResponse response = responseList.GetAt(0);
                        if (response.StatusCode >= 0)
                        {
                            if (response.Detail != null)
                            {
                                IItemDiscountRetList itemRetList = (IItemDiscountRetList)response.Detail;
                                // Discount item full names are offered to IsNameAnswered to decide
                                // whether sValue was found.
                                bFound = IsNameAnswered(itemRetList.Count, i => itemRetList.GetAt(i).FullName, sValue);
                            }
                        }
                    }
                }
                Program.WriteToFile(String.Format("Discount Item {0} {1}", sValue, bFound ? " found" : " not found"));
                return bFound;
            }
            catch (Exception ex)
            {
                // Errors are logged under this method's name and reported as not found.
                Program.WriteToFile(String.Format("QueryDiscountItem: Error {0}", ex.Message));
                return false;
            }
        }
    }
}
