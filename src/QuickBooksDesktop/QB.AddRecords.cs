/*
 * Creates records in QuickBooks Desktop through the QBFC13 COM interop. Each method builds a
 * message set holding one add or modify request, using the country and major version from
 * DB.oAccountingPref, and sends it through the shared sessionManager, which none of these methods
 * opens. Each returns true only when the first response has a non-negative status code and carries
 * a Detail object; every exception is logged through Program.WriteToFile and turned into false, so
 * callers only ever see a bool. Some methods chain others: AddItemInventory creates missing
 * accounts first, and AddSupplier creates a missing vendor type and payment term before building
 * the vendor.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Interop.QBFC13;

namespace QuickBooksDesktop
{
    internal partial class QB
    {
        /// <summary>
        /// Adds a customer type named sValue and reports success as a bool. Its
        /// request-and-response pattern is repeated, with different request objects, by every other
        /// method here.
        /// </summary>
        private static bool AddCustomerType(string sValue)
        {
            try
            {
                Program.WriteToFile(string.Format("Adding customer type {0}", sValue));

                // The arguments are the QBFC country code, the major SDK version (narrowed from
                // the stored int to short) and minor version 0, all read from the shared
                // accounting preferences, so every request in this class targets the same country
                // and SDK version.
                IMsgSetRequest requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                // roeStop makes QuickBooks stop processing the message set at the first request
                // that fails. Only one request is appended here, so the set either succeeds or
                // fails as a whole.
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;

                ICustomerTypeAdd oCustomerTypeAdd = requestMsgSet.AppendCustomerTypeAddRq();

                oCustomerTypeAdd.Name.SetValue(sValue);

                // DoRequests blocks until QuickBooks returns the response set for the whole
                // message set.
                IMsgSetResponse oResponseMsgSet = sessionManager.DoRequests(requestMsgSet);
                if (oResponseMsgSet != null)
                {
                    IResponseList oResponseList = oResponseMsgSet.ResponseList;
                    if (oResponseList != null)
                    {
                        // Index 0 is read because the set holds exactly one request, so its
                        // response is the first and only one.
                        IResponse oResponse = oResponseList.GetAt(0);
                        // A response counts as a success only when both checks pass: the status
                        // code is zero or above, and Detail is not null. Detail holds the returned
                        // record.
                        if (oResponse.StatusCode >= 0)
                        {
                            if (oResponse.Detail != null)
                            {
                                return true;
                            }
                            // Reached when the status code is non-negative but no record came
                            // back. The code and message are logged before falling through to
                            // false.
                            Program.WriteToFile(string.Format("AddCustomerType: {0} {1}", oResponse.StatusCode, oResponse.StatusMessage));
                        }
                    }
                }

                // Also reached, without any log line, when the response set or list is null or the
                // status code is negative.
                return false;
            }
            catch (Exception ex)
            {
                // Any exception, whether from COM interop, the session or a setter, is logged by
                // message only and mapped to false, so nothing propagates to the caller.
                Program.WriteToFile(string.Format("AddCustomerType: Error {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Adds a QuickBooks class named sValue, using the same single-request build, send and
        /// check sequence as AddCustomerType. A failure is logged under the AddClass prefix.
        /// </summary>
        private static bool AddClass(string sValue)
        {
            try
            {
                Program.WriteToFile(string.Format("Adding class {0}", sValue));

                IMsgSetRequest requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;

                IClassAdd oClassAdd = requestMsgSet.AppendClassAddRq();

                // Only the name is set, so every other field of the class is left to QuickBooks
                // defaults.
                oClassAdd.Name.SetValue(sValue);

                IMsgSetResponse oResponseMsgSet = sessionManager.DoRequests(requestMsgSet);
                if (oResponseMsgSet != null)
                {
                    IResponseList oResponseList = oResponseMsgSet.ResponseList;
                    if (oResponseList != null)
                    {
                        IResponse oResponse = oResponseList.GetAt(0);
                        if (oResponse.StatusCode >= 0)
                        {
                            if (oResponse.Detail != null)
                            {
                                return true;
                            }
                            Program.WriteToFile(string.Format("AddClass: {0} {1}", oResponse.StatusCode, oResponse.StatusMessage));
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                Program.WriteToFile(string.Format("AddClass: Error {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Adds a standard payment term. Its due-day count is looked up in the local
        /// tblPaymentTerms table by term name before the QuickBooks request is built. AddSupplier
        /// calls this when a vendor's default term is missing.
        /// </summary>
        private static bool AddPaymentTerm(string sValue)
        {
            try
            {
                // Single quotes in the name are doubled so the value stays one SQL string literal,
                // and a null name becomes an empty string. For example, a term named O'Neil 30 is
                // matched as 'O''Neil 30'. The database query runs before the log line, so a
                // failing lookup throws straight into the catch.
                string sNumDays = DB.getDataField(DB.dbCommand2, string.Format("SELECT sngNumDays FROM tblPaymentTerms WHERE PaymentTerm = '{0}'", (sValue ?? "").Replace("'", "''")));
                Program.WriteToFile(string.Format("Adding payment term {0}", sValue));

                IMsgSetRequest requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;

                IStandardTermsAdd oStandardTermsAdd = requestMsgSet.AppendStandardTermsAddRq();

                oStandardTermsAdd.Name.SetValue(sValue);
                // Convert.ToInt32 turns a null string into 0, so a term missing from the table is
                // added with 0 due days. A non-integer text such as "30.5" throws FormatException,
                // which the catch turns into false without sending anything.
                oStandardTermsAdd.StdDueDays.SetValue(Convert.ToInt32(sNumDays));

                IMsgSetResponse oResponseMsgSet = sessionManager.DoRequests(requestMsgSet);
                if (oResponseMsgSet != null)
                {
                    IResponseList oResponseList = oResponseMsgSet.ResponseList;
                    if (oResponseList != null)
                    {
                        IResponse oResponse = oResponseList.GetAt(0);
                        if (oResponse.StatusCode >= 0)
                        {
                            if (oResponse.Detail != null)
                            {
                                return true;
                            }
                            Program.WriteToFile(string.Format("AddPaymentTerm: {0} {1}", oResponse.StatusCode, oResponse.StatusMessage));
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                Program.WriteToFile(string.Format("AddPaymentTerm: Error {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Adds a customer message list entry named sValue. The flow and success test are the same
        /// as in AddCustomerType.
        /// </summary>
        private static bool AddCustomerMsg(string sValue)
        {
            try
            {
                Program.WriteToFile(string.Format("Adding customer msessage {0}", sValue));

                IMsgSetRequest requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;

                ICustomerMsgAdd oCustomerMsgAdd = requestMsgSet.AppendCustomerMsgAddRq();

                oCustomerMsgAdd.Name.SetValue(sValue);

                IMsgSetResponse oResponseMsgSet = sessionManager.DoRequests(requestMsgSet);
                if (oResponseMsgSet != null)
                {
                    IResponseList oResponseList = oResponseMsgSet.ResponseList;
                    if (oResponseList != null)
                    {
                        IResponse oResponse = oResponseList.GetAt(0);
                        if (oResponse.StatusCode >= 0)
                        {
                            if (oResponse.Detail != null)
                            {
                                return true;
                            }
                            Program.WriteToFile(string.Format("AddCustomerMsg: {0} {1}", oResponse.StatusCode, oResponse.StatusMessage));
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                Program.WriteToFile(string.Format("AddCustomerMsg: Error {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Adds an account with the given name and QBFC account type. AddItemInventory uses it to
        /// create missing COGS, asset and income accounts.
        /// </summary>
        private static bool AddAccount(string sValue, ENAccountType iValue)
        {
            try
            {
                Program.WriteToFile(string.Format("Adding account {0}", sValue));

                IMsgSetRequest requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;

                IAccountAdd oAccountAdd = requestMsgSet.AppendAccountAddRq();

                oAccountAdd.Name.SetValue(sValue);
                // The account type is required by QuickBooks for a new account, and it decides
                // where the account sits in the chart of accounts.
                oAccountAdd.AccountType.SetValue(iValue);

                IMsgSetResponse oResponseMsgSet = sessionManager.DoRequests(requestMsgSet);
                if (oResponseMsgSet != null)
                {
                    IResponseList oResponseList = oResponseMsgSet.ResponseList;
                    if (oResponseList != null)
                    {
                        IResponse oResponse = oResponseList.GetAt(0);
                        if (oResponse.StatusCode >= 0)
                        {
                            if (oResponse.Detail != null)
                            {
                                return true;
                            }
                            Program.WriteToFile(string.Format("AddAccount: {0} {1}", oResponse.StatusCode, oResponse.StatusMessage));
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                Program.WriteToFile(string.Format("AddAccount: Error {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Creates an item receipt for a vendor, linked to an existing purchase order by its
        /// transaction ID. No lines are added here; the receipt's content comes from the linked
        /// purchase order.
        /// </summary>
        private static bool AddPOItemReceipt(string poTrxID, string supplierID)
        {
            try
            {
                Program.WriteToFile("Creating Item Receipt transaction");

                IMsgSetRequest requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;

                IItemReceiptAdd oIRAdd = requestMsgSet.AppendItemReceiptAddRq();

                // The vendor is referenced by full name, so supplierID must match a QuickBooks
                // vendor name exactly, or the response reports an error and false is returned.
                oIRAdd.VendorRef.FullName.SetValue(supplierID);
                // Linking the transaction ID makes QuickBooks receive against that purchase order,
                // which is what ties the receipt to it.
                oIRAdd.LinkToTxnIDList.Add(poTrxID);

                IMsgSetResponse oResponseMsgSet = sessionManager.DoRequests(requestMsgSet);
                if (oResponseMsgSet != null)
                {
                    IResponseList oResponseList = oResponseMsgSet.ResponseList;
                    if (oResponseList != null)
                    {
                        IResponse oResponse = oResponseList.GetAt(0);
                        if (oResponse.StatusCode >= 0)
                        {
                            if (oResponse.Detail != null)
                            {
                                return true;
                            }
                            Program.WriteToFile(string.Format("AddPOItemReceipt: {0} {1}", oResponse.StatusCode, oResponse.StatusMessage));
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                Program.WriteToFile(string.Format("AddPOItemReceipt: Error {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Adds an active service item with a sales tax code, a description, an account and a
        /// price. All are set through the single-account SalesOrPurchase form, so one account
        /// serves both sales and purchases.
        /// </summary>
        private static bool AddItemService(string sValue, string sTaxCode, string sDesc, string sAccount, double dPrice)
        {
            try
            {
                Program.WriteToFile(string.Format("Adding item (service) {0}", sValue));

                IMsgSetRequest requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;

                IItemServiceAdd oItemServiceAdd = requestMsgSet.AppendItemServiceAddRq();

                oItemServiceAdd.Name.SetValue(sValue);
                oItemServiceAdd.IsActive.SetValue(true);
                // The tax code is referenced by full name, so it has to already exist in
                // QuickBooks for the request to succeed.
                oItemServiceAdd.SalesTaxCodeRef.FullName.SetValue(sTaxCode);
                oItemServiceAdd.ORSalesPurchase.SalesOrPurchase.Desc.SetValue(sDesc);
                oItemServiceAdd.ORSalesPurchase.SalesOrPurchase.AccountRef.FullName.SetValue(sAccount);
                oItemServiceAdd.ORSalesPurchase.SalesOrPurchase.ORPrice.Price.SetValue(dPrice);

                IMsgSetResponse oResponseMsgSet = sessionManager.DoRequests(requestMsgSet);
                if (oResponseMsgSet != null)
                {
                    IResponseList oResponseList = oResponseMsgSet.ResponseList;
                    if (oResponseList != null)
                    {
                        IResponse oResponse = oResponseList.GetAt(0);
                        if (oResponse.StatusCode >= 0)
                        {
                            if (oResponse.Detail != null)
                            {
                                return true;
                            }
                            Program.WriteToFile(string.Format("AddItemService: {0} {1}", oResponse.StatusCode, oResponse.StatusMessage));
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                Program.WriteToFile(string.Format("AddItemService: Error {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Adds an active non-inventory item, built like AddItemService plus a manufacturer part
        /// number taken from the supplier part number.
        /// </summary>
        private static bool AddItemNonInventory(string sValue, string sTaxCode, string sDesc, string sAccount, double dPrice, string sSupplierPartNumber)
        {
            try
            {
                Program.WriteToFile(string.Format("Adding item (non-inventory) {0}", sValue));

                IMsgSetRequest requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;

                IItemNonInventoryAdd oItemNonInventoryAdd = requestMsgSet.AppendItemNonInventoryAddRq();
                oItemNonInventoryAdd.Name.SetValue(sValue);
                oItemNonInventoryAdd.IsActive.SetValue(true);
                oItemNonInventoryAdd.SalesTaxCodeRef.FullName.SetValue(sTaxCode);
                oItemNonInventoryAdd.ORSalesPurchase.SalesOrPurchase.Desc.SetValue(sDesc);
                oItemNonInventoryAdd.ORSalesPurchase.SalesOrPurchase.AccountRef.FullName.SetValue(sAccount);
                oItemNonInventoryAdd.ORSalesPurchase.SalesOrPurchase.ORPrice.Price.SetValue(dPrice);
                // The supplier's part number is stored in QuickBooks' ManufacturerPartNumber
                // field.
                oItemNonInventoryAdd.ManufacturerPartNumber.SetValue(sSupplierPartNumber);

                IMsgSetResponse oResponseMsgSet = sessionManager.DoRequests(requestMsgSet);
                if (oResponseMsgSet != null)
                {
                    IResponseList oResponseList = oResponseMsgSet.ResponseList;
                    if (oResponseList != null)
                    {
                        IResponse oResponse = oResponseList.GetAt(0);
                        if (oResponse.StatusCode >= 0)
                        {
                            if (oResponse.Detail != null)
                            {
                                return true;
                            }
                            Program.WriteToFile(string.Format("AddItemNonInventory: {0} {1}", oResponse.StatusCode, oResponse.StatusMessage));
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                Program.WriteToFile(string.Format("AddItemNonInventory: Error {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Adds an active discount item. The discount item request carries its description and
        /// account directly, not through a sales/purchase branch.
        /// </summary>
        private static bool AddDiscountItem(string sValue, string sDesc, string sAccount)
        {
            try
            {
                Program.WriteToFile(string.Format("Adding discount item {0}", sValue));

                IMsgSetRequest requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;

                IItemDiscountAdd oItemDiscount = requestMsgSet.AppendItemDiscountAddRq();

                oItemDiscount.Name.SetValue(sValue);
                oItemDiscount.IsActive.SetValue(true);
                // The sales tax code is always the fixed code "TAX" for discount items. No
                // parameter controls it.
                oItemDiscount.SalesTaxCodeRef.FullName.SetValue("TAX");
                oItemDiscount.ItemDesc.SetValue(sDesc);
                oItemDiscount.AccountRef.FullName.SetValue(sAccount);

                IMsgSetResponse oResponseMsgSet = sessionManager.DoRequests(requestMsgSet);
                if (oResponseMsgSet != null)
                {
                    IResponseList oResponseList = oResponseMsgSet.ResponseList;
                    if (oResponseList != null)
                    {
                        IResponse oResponse = oResponseList.GetAt(0);
                        if (oResponse.StatusCode >= 0)
                        {
                            if (oResponse.Detail != null)
                            {
                                return true;
                            }
                            Program.WriteToFile(string.Format("AddDiscountItem: {0} {1}", oResponse.StatusCode, oResponse.StatusMessage));
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                Program.WriteToFile(string.Format("AddDiscountItem: Error {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Adds an active other-charge item. A sales tax code is attached only for taxable charges.
        /// </summary>
        private static bool AddOtherChargeItem(string sValue, string sDesc, string sAccount, bool isTaxable)
        {
            try
            {
                Program.WriteToFile(string.Format("Adding other charge item {0}", sValue));

                IMsgSetRequest requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;

                IItemOtherChargeAdd oOtherChargeAdd = requestMsgSet.AppendItemOtherChargeAddRq();

                oOtherChargeAdd.Name.SetValue(sValue);
                oOtherChargeAdd.IsActive.SetValue(true);
                // When isTaxable is false, no tax code is sent, so QuickBooks applies its own
                // default for the item.
                if (isTaxable)
                {
                    oOtherChargeAdd.SalesTaxCodeRef.FullName.SetValue("TAX");
                }
                oOtherChargeAdd.ORSalesPurchase.SalesOrPurchase.Desc.SetValue(sDesc);
                oOtherChargeAdd.ORSalesPurchase.SalesOrPurchase.AccountRef.FullName.SetValue(sAccount);

                IMsgSetResponse oResponseMsgSet = sessionManager.DoRequests(requestMsgSet);
                if (oResponseMsgSet != null)
                {
                    IResponseList oResponseList = oResponseMsgSet.ResponseList;
                    if (oResponseList != null)
                    {
                        IResponse oResponse = oResponseList.GetAt(0);
                        if (oResponse.StatusCode >= 0)
                        {
                            if (oResponse.Detail != null)
                            {
                                return true;
                            }
                            // Both log lines use the AddOtherChargeItemForInv prefix, not the
                            // method name, so search the log for that text.
                            Program.WriteToFile(string.Format("AddOtherChargeItemForInv: {0} {1}", oResponse.StatusCode, oResponse.StatusMessage));
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                Program.WriteToFile(string.Format("AddOtherChargeItemForInv: Error {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Adds an inventory item from an MSItem. It first makes sure the three accounts it
        /// references exist, creating them through AddAccount when they do not. The opening
        /// quantity can be reduced by a quantity that a purchase order will bring in.
        /// </summary>
        private static bool AddItemInventory(MSItem item, double qtyFromPO)
        {
            try
            {
                Program.WriteToFile(string.Format("Adding item (inventory) {0}", item.sItem));

                IMsgSetRequest requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;

                IItemInventoryAdd oItemInventoryAdd = requestMsgSet.AppendItemInventoryAddRq();
                oItemInventoryAdd.Name.SetValue(item.sItem);
                oItemInventoryAdd.IsActive.SetValue(true);

                // When bPrefix is set, the item is created as a sub-item under the category name,
                // which must already exist as an item in QuickBooks.
                if (item.bPrefix)
                {
                    Program.WriteToFile(string.Format("Setting parent reference to {0}", item.sCategoryName));
                    oItemInventoryAdd.ParentRef.FullName.SetValue(item.sCategoryName);
                }

                oItemInventoryAdd.PurchaseCost.SetValue(item.dCost);
                oItemInventoryAdd.PurchaseDesc.SetValue(item.sDescription);
                oItemInventoryAdd.SalesPrice.SetValue(item.dPrice);
                oItemInventoryAdd.SalesDesc.SetValue(item.sDescription);
                oItemInventoryAdd.ReorderPoint.SetValue(item.dReorderPoint);

                // Subtracts the purchase-order quantity from the stock figure and floors the
                // result at zero. For example, dQIS 10 and qtyFromPO 4 give 6; dQIS 3 and
                // qtyFromPO 5 give 0, never -2. A qtyFromPO of 0 or less uses dQIS unchanged.
                if (qtyFromPO > 0)
                {
                    double newQty = item.dQIS - qtyFromPO;
                    if (newQty < 0)
                    {
                        newQty = 0;
                    }

                    Program.WriteToFile(string.Format("Adding QuantityOnHand (QIS without PO): {0}", newQty));
                    oItemInventoryAdd.QuantityOnHand.SetValue(newQty);
                }
                else
                {
                    oItemInventoryAdd.QuantityOnHand.SetValue(item.dQIS);
                }

                oItemInventoryAdd.ManufacturerPartNumber.SetValue(item.sSupplierPartNumber);

                // The preferred vendor is set only when QuerySupplier returns true for the name.
                // Otherwise the field stays empty, and the item is still added.
                if (QuerySupplier(item.sSupplierSearchBy))
                {
                    oItemInventoryAdd.PrefVendorRef.FullName.SetValue(item.sSupplierSearchBy);
                }

                oItemInventoryAdd.SalesTaxCodeRef.FullName.SetValue(item.sTaxCode);

                // The accounts are checked and created before the item request is sent, because
                // the item refers to them by full name. If any creation fails, the method returns
                // false without sending the item. Accounts created before that point remain in
                // QuickBooks.
                if (!QueryAccount(item.sAccountCOGS))
                {
                    // A missing COGS account is created as Cost of Goods Sold, the asset account
                    // as Other Current Asset and the revenue account as Income.
                    if (!AddAccount(item.sAccountCOGS, ENAccountType.atCostOfGoodsSold))
                    {
                        return false;
                    }
                }
                oItemInventoryAdd.COGSAccountRef.FullName.SetValue(item.sAccountCOGS);

                if (!QueryAccount(item.sAccountAsset))
                {
                    if (!AddAccount(item.sAccountAsset, ENAccountType.atOtherCurrentAsset))
                    {
                        return false;
                    }
                }
                oItemInventoryAdd.AssetAccountRef.FullName.SetValue(item.sAccountAsset);

                if (!QueryAccount(item.sAccountRevenue))
                {
                    if (!AddAccount(item.sAccountRevenue, ENAccountType.atIncome))
                    {
                        return false;
                    }
                }
                oItemInventoryAdd.IncomeAccountRef.FullName.SetValue(item.sAccountRevenue);

                // Only now is the item request sent. Any AddAccount calls above ran as separate
                // message sets, each completed first.
                IMsgSetResponse oResponseMsgSet = sessionManager.DoRequests(requestMsgSet);
                if (oResponseMsgSet != null)
                {
                    IResponseList oResponseList = oResponseMsgSet.ResponseList;
                    if (oResponseList != null)
                    {
                        IResponse oResponse = oResponseList.GetAt(0);
                        if (oResponse.StatusCode >= 0)
                        {
                            if (oResponse.Detail != null)
                            {
                                return true;
                            }
                            Program.WriteToFile(string.Format("AddItemInventory: {0} {1}", oResponse.StatusCode, oResponse.StatusMessage));
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                Program.WriteToFile(string.Format("AddItemInventory: Error {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Changes the purchase cost of an existing inventory item, found by name. Its list ID and
        /// edit sequence are fetched through QueryItemInventoryExt.
        /// </summary>
        private static bool EditItemInventory(MSItem item)
        {
            try
            {
                Program.WriteToFile(string.Format("Editing item (inventory) {0}", item.sItem));

                IMsgSetRequest requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;

                string listID = "", editSequence = "";
                // QueryItemInventoryExt fills listID and editSequence through its ref parameters.
                // The modify request is appended only when it reports the item was found.
                bool bOk = QueryItemInventoryExt(item.sItem, ref listID, ref editSequence);
                if (bOk)
                {
                    IItemInventoryMod oItemInventoryMod = requestMsgSet.AppendItemInventoryModRq();
                    oItemInventoryMod.ListID.SetValue(listID);
                    // QuickBooks accepts a modify only when the edit sequence matches the record's
                    // current one. If the item changed between the query and this request, the
                    // response reports an error and the method returns false.
                    oItemInventoryMod.EditSequence.SetValue(editSequence);
                    // PurchaseCost is the only field set, so all other fields of the item keep
                    // their current values.
                    oItemInventoryMod.PurchaseCost.SetValue(item.dCost);
                }

                IMsgSetResponse oResponseMsgSet = sessionManager.DoRequests(requestMsgSet);
                if (oResponseMsgSet != null)
                {
                    IResponseList oResponseList = oResponseMsgSet.ResponseList;
                    if (oResponseList != null)
                    {
                        IResponse oResponse = oResponseList.GetAt(0);
                        if (oResponse.StatusCode >= 0)
                        {
                            if (oResponse.Detail != null)
                            {
                                return true;
                            }
                            Program.WriteToFile(string.Format("EditItemInventory: {0} {1}", oResponse.StatusCode, oResponse.StatusMessage));
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                Program.WriteToFile(string.Format("EditItemInventory: Error {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Posts a two-line journal entry for one invoice expense line. It credits an Accounts
        /// Payable account with the vendor from DB.getQBItem(QB.ITEM_AP_VENDOR) and debits the
        /// line's expense account with the customer as entity. Both lines use the invoice date and
        /// number.
        /// </summary>
        private static bool AddJournalEntry_Expenses(MSInvoiceLineItem line, string invoiceNumber, DateTime dtmInvoice, string customerID)
        {
            try
            {
                Program.WriteToFile(string.Format("Adding Journal Entry for updating cost on expense {0}", line.sItem));

                IMsgSetRequest requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;

                IJournalEntryAdd oJEAdd = requestMsgSet.AppendJournalEntryAddRq();
                string itemEntityRef = DB.getQBItem(QB.ITEM_AP_VENDOR);
                // Both the account and the vendor name come from the local database, not from
                // QuickBooks, so they must match existing QuickBooks names.
                string accountRef = DB.getAccount("N", "Accounts Payable", "");

                oJEAdd.TxnDate.SetValue(dtmInvoice);
                oJEAdd.RefNumber.SetValue(invoiceNumber);
                // Credit and debit both use line.dCost, so the entry balances. For example, dCost
                // 125.50 credits Accounts Payable 125.50 and debits the expense account 125.50.
                IORJournalLine oCreditLine = oJEAdd.ORJournalLineList.Append();
                oCreditLine.JournalCreditLine.AccountRef.FullName.SetValue(accountRef);
                oCreditLine.JournalCreditLine.Amount.SetValue(line.dCost);
                oCreditLine.JournalCreditLine.Memo.SetValue(line.sDescription);
                oCreditLine.JournalCreditLine.EntityRef.FullName.SetValue(itemEntityRef);

                oJEAdd.TxnDate.SetValue(dtmInvoice);
                oJEAdd.RefNumber.SetValue(invoiceNumber);
                IORJournalLine oDebitLine = oJEAdd.ORJournalLineList.Append();
                // The debit goes to the line's own expense account, so each invoice line can post
                // to a different expense account.
                oDebitLine.JournalDebitLine.AccountRef.FullName.SetValue(line.sAccountExpense);
                oDebitLine.JournalDebitLine.Amount.SetValue(line.dCost);
                oDebitLine.JournalDebitLine.Memo.SetValue(line.sDescription);
                // The customer is set as entity on the debit line, and the vendor on the credit
                // line above.
                oDebitLine.JournalDebitLine.EntityRef.FullName.SetValue(customerID);

                IMsgSetResponse oResponseMsgSet = sessionManager.DoRequests(requestMsgSet);
                if (oResponseMsgSet != null)
                {
                    IResponseList oResponseList = oResponseMsgSet.ResponseList;
                    if (oResponseList != null)
                    {
                        IResponse oResponse = oResponseList.GetAt(0);
                        if (oResponse.StatusCode >= 0)
                        {
                            if (oResponse.Detail != null)
                            {
                                return true;
                            }
                            Program.WriteToFile(string.Format("AddJournalEntry_Expenses: {0} {1}", oResponse.StatusCode, oResponse.StatusMessage));
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                Program.WriteToFile(string.Format("AddJournalEntry_Expenses: Error {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Adds a vendor from an MSSupplier, logging each value as it is set. When a vendor type or
        /// default payment term is named but missing in QuickBooks, it creates that first. A type
        /// or term that cannot be created is left off, and the vendor is still added.
        /// </summary>
        private static bool AddSupplier(MSSupplier supplier)
        {
            try
            {
                // bOk is shared by the vendor-type and payment-term blocks, and each block resets
                // it to true first. The outcome of one block therefore never affects the other.
                bool bOk = false;

                Program.WriteToFile(string.Format("Adding supplier {0}", supplier.sSearchBy));

                IMsgSetRequest requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;

                IVendorAdd oVendorAdd = requestMsgSet.AppendVendorAddRq();

                Program.WriteToFile(string.Format("Adding name: {0}", supplier.sSearchBy));
                oVendorAdd.Name.SetValue(supplier.sSearchBy);

                Program.WriteToFile(string.Format("Adding company name: {0}", supplier.sCompanyName));
                oVendorAdd.CompanyName.SetValue(supplier.sCompanyName);

                Program.WriteToFile(string.Format("Adding Billing address: {0}", supplier.sSearchBy));
                oVendorAdd.VendorAddress.Addr1.SetValue(supplier.sSearchBy);

                Program.WriteToFile(string.Format("Adding Billing address: {0}", supplier.sAddress1));
                oVendorAdd.VendorAddress.Addr2.SetValue(supplier.sAddress1);

                Program.WriteToFile(string.Format("Adding Billing address: {0}", supplier.sAddress2));
                oVendorAdd.VendorAddress.Addr3.SetValue(supplier.sAddress2);

                Program.WriteToFile(string.Format("Adding Billing address: {0}", supplier.sCity));
                oVendorAdd.VendorAddress.City.SetValue(supplier.sCity);

                Program.WriteToFile(string.Format("Adding Billing address: {0}", supplier.sState));
                oVendorAdd.VendorAddress.State.SetValue(supplier.sState);

                Program.WriteToFile(string.Format("Adding Billing address: {0}", supplier.sZipCode));
                oVendorAdd.VendorAddress.PostalCode.SetValue(supplier.sZipCode);

                Program.WriteToFile(string.Format("Adding Billing address: {0}", supplier.sCountry));
                oVendorAdd.VendorAddress.Country.SetValue(supplier.sCountry);

                Program.WriteToFile(string.Format("Adding Phone: {0}", supplier.sPhone));
                oVendorAdd.Phone.SetValue(supplier.sPhone);

                Program.WriteToFile(string.Format("Adding Other Phone: {0}", supplier.sOtherPhone));
                oVendorAdd.AltPhone.SetValue(supplier.sOtherPhone);

                Program.WriteToFile(string.Format("Adding Fax: {0}", supplier.sFax));
                oVendorAdd.Fax.SetValue(supplier.sFax);

                Program.WriteToFile(string.Format("Adding Email: {0}", supplier.sEmail));
                oVendorAdd.Email.SetValue(supplier.sEmail);

                Program.WriteToFile(string.Format("Adding Contact: {0}", supplier.sAttention));
                oVendorAdd.Contact.SetValue(supplier.sAttention);

                Program.WriteToFile(string.Format("Adding Comments: {0}", supplier.sComments));
                oVendorAdd.Notes.SetValue(supplier.sComments);

                Program.WriteToFile(string.Format("Adding Credit Limit: {0}", supplier.dCreditLimit));
                oVendorAdd.CreditLimit.SetValue(supplier.dCreditLimit);

                Program.WriteToFile(string.Format("Setting active: {0}", supplier.bActive));
                oVendorAdd.IsActive.SetValue(supplier.bActive);

                // An empty or null supplier type skips this block, so the vendor is added with no
                // type.
                if (!string.IsNullOrEmpty(supplier.sTypeofSupplier))
                {
                    bOk = true;

                    // QuerySupplierType is checked first so an existing type is reused.
                    // AddSupplierType is called only when the query returns false. If it also
                    // fails, bOk turns false and VendorTypeRef is not set.
                    if (!QuerySupplierType(supplier.sTypeofSupplier))
                    {
                        if (!AddSupplierType(supplier.sTypeofSupplier))
                        {
                            bOk = false;
                        }
                    }

                    if (bOk)
                    {
                        Program.WriteToFile(string.Format("Adding vendor type: {0}", supplier.sTypeofSupplier));
                        oVendorAdd.VendorTypeRef.FullName.SetValue(supplier.sTypeofSupplier);
                    }

                }

                if (!string.IsNullOrEmpty(supplier.sDefaultPaymentTerm))
                {
                    bOk = true;

                    // The term follows the same rule. AddPaymentTerm takes its due days from
                    // tblPaymentTerms, and a failure there only drops TermsRef from the vendor.
                    if (!QueryPaymentTerm(supplier.sDefaultPaymentTerm))
                    {
                        if (!AddPaymentTerm(supplier.sDefaultPaymentTerm))
                        {
                            bOk = false;
                        }
                    }

                    if (bOk)
                    {
                        Program.WriteToFile(string.Format("Adding payment term: {0}", supplier.sDefaultPaymentTerm));
                        oVendorAdd.TermsRef.FullName.SetValue(supplier.sDefaultPaymentTerm);
                    }
                }

                Program.WriteToFile(string.Format("Adding Tax ID: {0}", supplier.sFedTaxID));
                oVendorAdd.VendorTaxIdent.SetValue(supplier.sFedTaxID);

                // The vendor request is sent after any type or term requests, which ran as
                // separate message sets, so the references above point to records that now exist.
                IMsgSetResponse oResponseMsgSet = sessionManager.DoRequests(requestMsgSet);
                if (oResponseMsgSet != null)
                {
                    IResponseList oResponseList = oResponseMsgSet.ResponseList;
                    if (oResponseList != null)
                    {
                        IResponse oResponse = oResponseList.GetAt(0);
                        if (oResponse.StatusCode >= 0)
                        {
                            if (oResponse.Detail != null)
                            {
                                return true;
                            }
                            Program.WriteToFile(string.Format("AddSupplier: {0} {1}", oResponse.StatusCode, oResponse.StatusMessage));
                        }
                    }
                }

                // Logged on every non-exception failure path, after the status line when there is
                // one, and names the vendor that was not created.
                Program.WriteToFile(string.Format("AddSupplier: Could not create supplier {0}", supplier.sSearchBy));
                return false;
            }
            catch (Exception ex)
            {
                Program.WriteToFile(string.Format("AddSupplier: Error {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Adds a vendor type named sValue. AddSupplier calls this when QuerySupplierType does not
        /// find the type.
        /// </summary>
        private static bool AddSupplierType(string sValue)
        {
            try
            {
                Program.WriteToFile(string.Format("Adding supplier type {0}", sValue));

                IMsgSetRequest requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;

                IVendorTypeAdd oVendorTypeAdd = requestMsgSet.AppendVendorTypeAddRq();

                oVendorTypeAdd.Name.SetValue(sValue);

                IMsgSetResponse oResponseMsgSet = sessionManager.DoRequests(requestMsgSet);
                if (oResponseMsgSet != null)
                {
                    IResponseList oResponseList = oResponseMsgSet.ResponseList;
                    if (oResponseList != null)
                    {
                        IResponse oResponse = oResponseList.GetAt(0);
                        if (oResponse.StatusCode >= 0)
                        {
                            if (oResponse.Detail != null)
                            {
                                return true;
                            }
                            Program.WriteToFile(string.Format("AddSupplierType: {0} {1}", oResponse.StatusCode, oResponse.StatusMessage));
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                Program.WriteToFile(string.Format("AddSupplierType: Error {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Adds an employee from a full name string, which is split on single spaces into first,
        /// optional middle and last name.
        /// </summary>
        private static bool AddEmployee(string sValue)
        {
            try
            {
                Program.WriteToFile(string.Format("Adding employee {0}", sValue));

                IMsgSetRequest requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;

                IEmployeeAdd oEmployeeAdd = requestMsgSet.AppendEmployeeAddRq();
                // Splitting on a single space keeps empty entries. "Ana  Lopez" with two spaces
                // yields three parts, so the middle name is set to an empty string and the last
                // name to Lopez. A null sValue throws, and the catch returns false.
                string[] parts = sValue.Split(' ');
                oEmployeeAdd.FirstName.SetValue(parts[0]);

                // Exactly three parts map to first, middle and last: "Ana Maria Lopez" gives Ana /
                // Maria / Lopez. Two parts give first and last. Four or more parts use only the
                // first two, as first and last. A single word sets only FirstName.
                if (parts.Length == 3)
                {
                    oEmployeeAdd.MiddleName.SetValue(parts[1]);
                    oEmployeeAdd.LastName.SetValue(parts[2]);
                }
                else if (parts.Length > 1)
                {
                    oEmployeeAdd.LastName.SetValue(parts[1]);
                }

                IMsgSetResponse oResponseMsgSet = sessionManager.DoRequests(requestMsgSet);
                if (oResponseMsgSet != null)
                {
                    IResponseList oResponseList = oResponseMsgSet.ResponseList;
                    if (oResponseList != null)
                    {
                        IResponse oResponse = oResponseList.GetAt(0);
                        if (oResponse.StatusCode >= 0)
                        {
                            if (oResponse.Detail != null)
                            {
                                return true;
                            }
                            // Logged when QuickBooks answers with a non-negative status but no
                            // employee record.
                            Program.WriteToFile(string.Format("AddEmployee: {0} {1}", oResponse.StatusCode, oResponse.StatusMessage));
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                Program.WriteToFile(string.Format("AddEmployee: Error {0}", ex.Message));
                return false;
            }
        }
    }
}
