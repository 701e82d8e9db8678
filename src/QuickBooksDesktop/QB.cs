/*
 * Talks to QuickBooks Desktop through the shared QBFC session in sessionManager, which must
 * already be open before any method here runs. Each method builds a message set from the country
 * and QBFC version in DB.oAccountingPref, sends one request and reads only the first response. The
 * methods add a sales rep (creating the employee first if needed), check whether a sales tax group
 * exists, and import every sales tax item and tax group into the local database through DB.
 * Failures are written with Program.WriteToFile and reported as a false result instead of being
 * thrown.
 */
using Interop.QBFC13;
using System;
using System.Collections.Generic;
using System.Data;


namespace QuickBooksDesktop
{
    internal partial class QB
    {
        /// <summary>
        /// Shared by every method in this class; if it is still null, the first call on it throws
        /// inside each method's try block, so the method logs the error and returns false.
        /// </summary>
        public static QBSessionManager sessionManager = null;
        /// <summary>
        /// Fixed item names kept as public static fields; they are not readonly, so other code can
        /// reassign them at run time.
        /// </summary>
        public static string ITEM_SALESTAX_FOR_0_TAXRATE = "Tax Calculated on Invoice";
        public static string ITEM_PB = "Contract Billing";
        public static string ITEM_MCMN = "MCMN";
        public static string ITEM_SB_LABOR = "Labor";
        public static string ITEM_SB_TRAVEL = "Travel";
        public static string ITEM_SI_TEXT = "Text Invoice Item";
        public static string ITEM_OC = "Other Charge";
        public static string ITEM_DISC_INV = "Discount for Invoice";
        public static string ITEM_SUBTOTAL = "Subtotal";
        public static string ITEM_AP_VENDOR = "Accounts Payable Vendor";
        public static string ITEM_OC_PO = "Other Charge for PO";
        public static string ITEM_DISC_PO = "Discount for PO";

        /// <summary>
        /// QBFC account type enum values stored as plain ints so they can be compared with integer
        /// account types.
        /// </summary>
        public static int ACC_COGS = (int)ENAccountType.atCostOfGoodsSold;
        public static int ACC_EXP = (int)ENAccountType.atExpense;
        public static int ACC_INCOME = (int)ENAccountType.atIncome;
        public static int ACC_OTHER_ASSET = (int)ENAccountType.atOtherAsset;
        public static int ACC_OTHER_INCOME = (int)ENAccountType.atOtherIncome;

        /// <summary>
        /// One sales tax item as read by ImportTaxes; PayableTo stays null when the item has no tax
        /// vendor.
        /// </summary>
        public class TaxList
        {
            public string Code { get; set; }
            public string Description { get; set; }
            public double Rate { get; set; }
            public string PayableTo { get; set; }
        }

        /// <summary>
        /// One sales tax group; TaxItems holds the full names of its member tax items, not TaxList
        /// objects.
        /// </summary>
        public class TaxGroup
        {
            public string Code { get; set; }
            public string Description { get; set; }
            public List<string> TaxItems { get; set; }
        }

        /// <summary>
        /// Returns true only when the add request comes back with a non-negative status and a
        /// non-null Detail; a null response set, an error status or an exception all yield false.
        /// </summary>
        public static bool AddSalesperson(string sValue, string sInitial)
        {
            IMsgSetRequest requestMsgSet;
            try
            {
                Program.WriteToFile(string.Format("Adding sales person {0}", sValue));
                // The third argument is the minor QBFC version, fixed at 0.
                requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                // Tells QuickBooks to stop at the first failing request; this set carries a single
                // request anyway.
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;

                // The rep's entity ref names the employee by full name, so the employee is created
                // first when the lookup fails. AddEmployee's result is ignored, and the outcome
                // depends on the rep add's own response.
                if (!QueryEmployee(sValue))
                {
                    AddEmployee(sValue);
                }

                ISalesRepAdd SalesRepAdd = requestMsgSet.AppendSalesRepAddRq();
                SalesRepAdd.Initial.SetValue(sInitial);
                SalesRepAdd.IsActive.SetValue(true);
                SalesRepAdd.SalesRepEntityRef.FullName.SetValue(sValue);

                IMsgSetResponse responseMsgSet = sessionManager.DoRequests(requestMsgSet);
                if (responseMsgSet != null)
                {
                    IResponseList responseList = responseMsgSet.ResponseList;
                    if (responseList != null)
                    {
                        // Only one request was appended, so its reply is the first entry.
                        IResponse response = responseList.GetAt(0);
                        // Negative status codes are errors; zero and positive codes (warnings) are
                        // treated as success.
                        if (!(response.StatusCode < 0))
                        {
                            if (response.Detail != null)
                                return true;
                            else
                                Program.WriteToFile(string.Format("AddCustomerType: {0} {1}", response.StatusCode, response.StatusMessage));
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                Program.WriteToFile(string.Format("AddCustomerType: Error {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Reports whether a sales tax group matching sValue exists. It uses the same status and
        /// Detail test as AddSalesperson, and any exception gives false.
        /// </summary>
        private static bool QueryTaxGroups(string sValue)
        {
            try
            {
                bool bFound = false;
                Program.WriteToFile(string.Format("Pulling Sales Tax Group", sValue));

                IMsgSetRequest requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;

                IItemSalesTaxGroupQuery ItemSalesTaxGroupQuery = requestMsgSet.AppendItemSalesTaxGroupQueryRq();
                // With version 13 the query asks for an exact full name. Other versions use a
                // contains filter, so a partial name also counts: for example, "County" would
                // match a group named "County Tax".
                if (DB.oAccountingPref.iQBFCVersion == 13)
                {
                    ItemSalesTaxGroupQuery.ORListQuery.FullNameList.Add(sValue);
                }
                else
                {
                    ItemSalesTaxGroupQuery.ORListQuery.ListFilter.ORNameFilter.NameFilter.MatchCriterion.SetValue(ENMatchCriterion.mcContains);
                    ItemSalesTaxGroupQuery.ORListQuery.ListFilter.ORNameFilter.NameFilter.Name.SetValue(sValue);
                }

                IMsgSetResponse responseMsgSet = sessionManager.DoRequests(requestMsgSet);
                if (responseMsgSet != null)
                {
                    IResponseList responseList = responseMsgSet.ResponseList;
                    if (responseList != null)
                    {
                        IResponse response = responseList.GetAt(0);
                        if (!(response.StatusCode < 0))
                        {
                            if (response.Detail != null)
                            {
                                bFound = true;
                            }
                        }
                    }
                }

                Program.WriteToFile(string.Format("Item {0} {1}", sValue, bFound ? " found" : " not found"));
                return bFound;
            }
            catch (Exception ex)
            {
                Program.WriteToFile(string.Format("QueryItemInventory: Error {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Sends one unfiltered item query that returns every list item, then keeps only sales tax
        /// groups and sales tax items; all other item types are ignored. It returns true whenever
        /// the response status is non-negative, even if no tax items exist.
        /// </summary>
        public static bool ImportTaxes()
        {
            // Declared outside the loop so the per-item catch can name the item in its log
            // message.
            string sName = "";
            bool bFound = false;
            List<TaxList> taxlist = new List<TaxList>();
            List<TaxGroup> taxgroup = new List<TaxGroup>();

            try
            {
                Program.WriteToFile(string.Format("Getting Tax Items"));
                Program.WriteToFile(string.Format("Country {0}", DB.oAccountingPref.sQBCountry));
                Program.WriteToFile(string.Format("QBFC Version {0}", DB.oAccountingPref.iQBFCVersion));

                IMsgSetRequest requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;

                IItemQuery ItemQuery = requestMsgSet.AppendItemQueryRq();

                IMsgSetResponse responseMsgSet = sessionManager.DoRequests(requestMsgSet);
                if (responseMsgSet != null)
                {
                    IResponseList responseList = responseMsgSet.ResponseList;
                    if (responseList != null)
                    {
                        IResponse response = responseList.GetAt(0);
                        if (!(response.StatusCode < 0))
                        {
                            // The as-cast gives null when Detail is not an item list, and the loop
                            // condition then skips the loop entirely.
                            IORItemRetList itemList = response.Detail as IORItemRetList;
                            for (int i = 0; itemList != null && i < itemList.Count; i++)
                            {
                                // Each item is read inside its own try, so one bad item is logged
                                // and skipped while the rest are still collected.
                                try
                                {
                                    IORItemRet itemRet = itemList.GetAt(i);

                                    // Groups are checked first. An item that is neither a group
                                    // nor a tax item falls through both branches.
                                    if (itemRet.ItemSalesTaxGroupRet != null)
                                    {
                                        sName = string.Format("{0} (Tax Group)", itemRet.ItemSalesTaxGroupRet.Name.GetValue());

                                        TaxGroup t = new TaxGroup();
                                        t.Code = itemRet.ItemSalesTaxGroupRet.Name.GetValue();
                                        
                                        // When an item has no description, its name is stored as
                                        // the description instead.
                                        if (itemRet.ItemSalesTaxGroupRet.ItemDesc != null)
                                            t.Description = itemRet.ItemSalesTaxGroupRet.ItemDesc.GetValue();
                                        else
                                            t.Description = itemRet.ItemSalesTaxGroupRet.Name.GetValue();

                                        List<string> sTaxItems = new List<string>();
                                        // References without a FullName are skipped, so TaxItems
                                        // can be shorter than the reference list.
                                        for (int h = 0; h < itemRet.ItemSalesTaxGroupRet.ItemSalesTaxRefList.Count; h++)
                                        {
                                            var taxItemRef = itemRet.ItemSalesTaxGroupRet.ItemSalesTaxRefList.GetAt(h);

                                            if (taxItemRef.FullName != null)
                                            {
                                                sTaxItems.Add(taxItemRef.FullName.GetValue());
                                            }
                                        }
                                        t.TaxItems = sTaxItems;
                                        taxgroup.Add(t);
                                    }
                                    else if (itemRet.ItemSalesTaxRet != null)
                                    {
                                        sName = string.Format("{0} (Tax Item)", itemRet.ItemSalesTaxRet.Name.GetValue());

                                        TaxList t = new TaxList();
                                        t.Code = itemRet.ItemSalesTaxRet.Name.GetValue();
                                        if (itemRet.ItemSalesTaxRet.ItemDesc != null)
                                            t.Description = itemRet.ItemSalesTaxRet.ItemDesc.GetValue();
                                        else
                                            t.Description = itemRet.ItemSalesTaxRet.Name.GetValue();
                                        t.Rate = itemRet.ItemSalesTaxRet.TaxRate.GetValue();
                                        // PayableTo is set only when a tax vendor is attached.
                                        if (itemRet.ItemSalesTaxRet.TaxVendorRef != null)
                                            t.PayableTo = itemRet.ItemSalesTaxRet.TaxVendorRef.FullName.GetValue();
                                        taxlist.Add(t);
                                    }
                                }
                                catch(Exception ex)
                                {
                                    Program.WriteToFile(string.Format("Tax ({0}) Error: {1}", sName, ex.Message));
                                }
                            }
                            // Set after the loop, so item-level failures do not change the return
                            // value.
                            bFound = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.WriteToFile(string.Format("QueryTaxItems: Error {0}", ex.Message));
            }

            // These calls sit outside the try, so they run even after a request error, passing
            // whatever was collected, which may be empty lists. The group list is passed twice:
            // once to store the groups, then to link them to their member item names.
            DB.AddTaxItems(taxlist);
            DB.AddTaxGroups(taxgroup);
            DB.AddTaxItemsToGroup(taxgroup);

            return bFound;
        }
    }
}
