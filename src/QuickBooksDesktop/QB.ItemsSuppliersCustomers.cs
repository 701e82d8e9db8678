using System;
using System.Data;
using System.Data.SqlClient;
using Interop.QBFC13;

namespace QuickBooksDesktop
{
    partial class QB
    {
        #region Items

        /// <summary>
        /// Returns true only when QuickBooks answers with a service item whose full name equals
        /// sValue apart from letter case; a thrown exception is logged and also returns false, so
        /// callers cannot tell a failed call from a missing item.
        /// </summary>
        static bool QueryItemService(string sValue)
        {
            try
            {
                bool bFound = false;

                Program.WriteToFile(string.Format("Searching for item (service) {0}", sValue));
                
                //Step 1: build request
                IMsgSetRequest requestSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                // With stop-on-error the set halts at its first failing request; this set only
                // ever holds the one query appended below.
                requestSet.Attributes.OnError = ENRqOnError.roeStop;

                //Step 2: add item query
                IItemServiceQuery itemQuery = requestSet.AppendItemServiceQueryRq();
                // Version 13 asks for the exact full name. Any other version sends a contains
                // filter, which can answer several items: for sValue Widget it may return Widget
                // and Widget Large, which is why the names are checked again after the response.
                if (DB.oAccountingPref.iQBFCVersion == 13)
                    itemQuery.ORListQueryWithOwnerIDAndClass.FullNameList.Add(sValue);
                else
                {
                    // The match criterion and the name below belong to the same name filter and
                    // are set together; either one alone does not give the contains search.
                    itemQuery.ORListQueryWithOwnerIDAndClass.ListWithClassFilter.ORNameFilter.NameFilter.MatchCriterion.SetValue(ENMatchCriterion.mcContains);
                    itemQuery.ORListQueryWithOwnerIDAndClass.ListWithClassFilter.ORNameFilter.NameFilter.Name.SetValue(sValue);
                }

                //Step 3: evaluate response
                IMsgSetResponse responseSet = sessionManager.DoRequests(requestSet);
                // A null response set or list skips straight to the log line with bFound still
                // false.
                if (responseSet != null)
                {
                    IResponseList responseList = responseSet.ResponseList;
                    if (responseList != null)
                    {
                        //Should only be one response
                        IResponse response = responseList.GetAt(0);
                        // Any non-negative status code continues; whether something matched is
                        // then decided from Detail and the names it holds.
                        if (response.StatusCode >= 0)
                        {
                            if (response.Detail != null)
                            {
                                // Detail is cast to the list type that matches the query appended
                                // above; the lambda hands each entry's FullName to IsNameAnswered
                                // for the exact comparison.
                                IItemServiceRetList itemRetList = (IItemServiceRetList)response.Detail;
                                bFound = IsNameAnswered(itemRetList.Count, i => itemRetList.GetAt(i).FullName, sValue);
                            }
                        }
                    }
                }

                Program.WriteToFile(string.Format("Service Item {0} {1}", sValue, bFound ? " found" : " not found"));

                return bFound;
            }
            catch (Exception ex)
            {
                // Only ex.Message is logged; the stack trace is dropped and the caller sees the
                // same false as for a missing item.
                Program.WriteToFile(string.Format("QueryItemService: Error {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Same request, version switch and exact-name check as QueryItemService, applied to
        /// non-inventory items.
        /// </summary>
        static bool QueryItemNonInventory(string sValue)
        {
            try
            {
                bool bFound = false;

                Program.WriteToFile(string.Format("Searching for item (non-inventory) {0}", sValue));

                //Step 1: build request
                IMsgSetRequest requestSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestSet.Attributes.OnError = ENRqOnError.roeStop;

                //Step 2: add item query
                IItemNonInventoryQuery itemQuery = requestSet.AppendItemNonInventoryQueryRq();
                // Version 13 matches the full name exactly; other versions use the contains filter
                // and rely on the name check after the response.
                if (DB.oAccountingPref.iQBFCVersion == 13)
                    itemQuery.ORListQueryWithOwnerIDAndClass.FullNameList.Add(sValue);
                else
                {
                    itemQuery.ORListQueryWithOwnerIDAndClass.ListWithClassFilter.ORNameFilter.NameFilter.MatchCriterion.SetValue(ENMatchCriterion.mcContains);
                    itemQuery.ORListQueryWithOwnerIDAndClass.ListWithClassFilter.ORNameFilter.NameFilter.Name.SetValue(sValue);
                }

                //Step 3: evaluate response
                IMsgSetResponse responseSet = sessionManager.DoRequests(requestSet);
                if (responseSet != null)
                {
                    IResponseList responseList = responseSet.ResponseList;
                    if (responseList != null)
                    {
                        //Should only be one response
                        IResponse response = responseList.GetAt(0);
                        // Non-negative status codes are read on; the result still depends on an
                        // exact name being among the returned records.
                        if (response.StatusCode >= 0)
                        {
                            if (response.Detail != null)
                            {
                                // The cast must match AppendItemNonInventoryQueryRq; the response
                                // list type follows the request type.
                                IItemNonInventoryRetList itemRetList = (IItemNonInventoryRetList)response.Detail;
                                bFound = IsNameAnswered(itemRetList.Count, i => itemRetList.GetAt(i).FullName, sValue);
                            }
                        }
                    }
                }

                Program.WriteToFile(string.Format("NonInventory Item {0} {1}", sValue, bFound ? " found" : " not found"));

                return bFound;
            }
            catch (Exception ex)
            {
                // The error is logged with this method's name and reported as false.
                Program.WriteToFile(string.Format("QueryItemNonInventory: Error {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Same request and exact-name check as the other item lookups, applied to inventory items.
        /// </summary>
        static bool QueryItemInventory(string sValue)
        {
            try
            {
                bool bFound = false;

                Program.WriteToFile(string.Format("Searching for item (inventory) {0}", sValue));

                //Step 1: build request
                IMsgSetRequest requestSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestSet.Attributes.OnError = ENRqOnError.roeStop;

                //Step 2: add item query
                IItemInventoryQuery itemQuery = requestSet.AppendItemInventoryQueryRq();
                // For version 13 the full-name list gives an exact lookup; otherwise every
                // inventory item whose name contains sValue comes back and is filtered below.
                if (DB.oAccountingPref.iQBFCVersion == 13)
                    itemQuery.ORListQueryWithOwnerIDAndClass.FullNameList.Add(sValue);
                else
                {
                    itemQuery.ORListQueryWithOwnerIDAndClass.ListWithClassFilter.ORNameFilter.NameFilter.MatchCriterion.SetValue(ENMatchCriterion.mcContains);
                    itemQuery.ORListQueryWithOwnerIDAndClass.ListWithClassFilter.ORNameFilter.NameFilter.Name.SetValue(sValue);
                }

                //Step 3: evaluate response
                IMsgSetResponse responseSet = sessionManager.DoRequests(requestSet);
                if (responseSet != null)
                {
                    IResponseList responseList = responseSet.ResponseList;
                    if (responseList != null)
                    {
                        //Should only be one response
                        IResponse response = responseList.GetAt(0);
                        // Non-negative status continues; an answer holding only longer names that
                        // contain sValue still ends with bFound false.
                        if (response.StatusCode >= 0)
                        {
                            if (response.Detail != null)
                            {
                                // Each returned inventory record's FullName is compared with
                                // sValue ignoring case.
                                IItemInventoryRetList itemRetList = (IItemInventoryRetList)response.Detail;
                                bFound = IsNameAnswered(itemRetList.Count, i => itemRetList.GetAt(i).FullName, sValue);
                            }
                        }
                    }
                }

                Program.WriteToFile(string.Format("Item {0} {1}", sValue, bFound ? " found" : " not found"));

                return bFound;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and turned into false, the same result as not found.
                Program.WriteToFile(string.Format("QueryItemInventory: Error {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Finds the inventory item named sValue and, on a match, writes its ListID and
        /// EditSequence into the ref arguments, the pair a QBFC modify request uses to name a
        /// record and its current revision. When nothing matches, or an exception is caught, the
        /// ref values keep whatever the caller passed in.
        /// </summary>
        static bool QueryItemInventoryExt(string sValue, ref string sListId, ref string sEditSequence)
        {
            try
            {
                bool bFound = false;

                Program.WriteToFile(string.Format("Searching for item (inventory) {0}", sValue));

                //Step 1: build request
                IMsgSetRequest requestSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestSet.Attributes.OnError = ENRqOnError.roeStop;

                //Step 2: add item query
                IItemInventoryQuery itemQuery = requestSet.AppendItemInventoryQueryRq();
                // Version 13 asks for the exact full name; other versions use a contains filter
                // capped at six records.
                if (DB.oAccountingPref.iQBFCVersion == 13)
                    itemQuery.ORListQueryWithOwnerIDAndClass.FullNameList.Add(sValue);
                else
                {
                    itemQuery.ORListQueryWithOwnerIDAndClass.ListWithClassFilter.ORNameFilter.NameFilter.MatchCriterion.SetValue(ENMatchCriterion.mcContains);
                    itemQuery.ORListQueryWithOwnerIDAndClass.ListWithClassFilter.ORNameFilter.NameFilter.Name.SetValue(sValue);
                    // Only the first six contains-matches come back, so only those six are
                    // searched for the exact name below.
                    itemQuery.ORListQueryWithOwnerIDAndClass.ListWithClassFilter.MaxReturned.SetValue(6);
                }

                // Only these three fields are requested for each record, so the loop below reads
                // ListID, EditSequence and Name and nothing else.
                itemQuery.IncludeRetElementList.Add("ListID");
                itemQuery.IncludeRetElementList.Add("EditSequence");
                itemQuery.IncludeRetElementList.Add("Name");

                //Step 3: evaluate response
                IMsgSetResponse responseSet = sessionManager.DoRequests(requestSet);
                if (responseSet != null)
                {
                    IResponseList responseList = responseSet.ResponseList;
                    if (responseList != null)
                    {
                        //Should only be one response
                        IResponse response = responseList.GetAt(0);
                        // Non-negative status codes continue to the record check; negative ones
                        // leave bFound false.
                        if (response.StatusCode >= 0)
                        {
                            // The cast comes before the null check; a null Detail casts to null
                            // and takes the not-found branch.
                            IItemInventoryRetList pChildRetList = (IItemInventoryRetList)response.Detail;
                            if (pChildRetList != null && pChildRetList.Count > 0)
                            {
                                // Stops at the first record whose Name equals sValue ignoring
                                // case; FullName is not among the requested fields, so Name is
                                // what can be compared here.
                                for (int i = 0; i < pChildRetList.Count && !bFound; i++)
                                {
                                    IItemInventoryRet pChildRet = pChildRetList.GetAt(i);
                                    string sFullName = pChildRet.Name.GetValue();
                                    if (sFullName.ToUpper().Equals(sValue.ToUpper()))
                                    {
                                        // Both ref values are taken from the same matching record,
                                        // so they always form a pair.
                                        sListId = pChildRet.ListID.GetValue();
                                        sEditSequence = pChildRet.EditSequence.GetValue();
                                        bFound = true;
                                    }
                                }
                            }
                            else bFound = false;
                        }
                    }
                }

                Program.WriteToFile(string.Format("Item {0} {1}", sValue, bFound ? " found" : " not found"));

                return bFound;
            }
            catch (Exception ex)
            {
                // This handler logs under the QueryItemInventory name, so errors from both
                // inventory lookups share one prefix in the log.
                Program.WriteToFile(string.Format("QueryItemInventory: Error {0}", ex.Message));
                return false;
            }
        }

        #endregion

        #region Suppliers

        /// <summary>
        /// Returns true only when QuickBooks answers with a vendor whose Name equals sValue
        /// ignoring case; errors are logged and return false.
        /// </summary>
        static bool QuerySupplier(string sValue)
        {
            try
            {
                bool bFound = false;

                Program.WriteToFile(string.Format("Searching for supplier {0}", sValue));

                //Step 1: build request
                IMsgSetRequest requestSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestSet.Attributes.OnError = ENRqOnError.roeStop;

                //Step 2: add vendor query
                IVendorQuery vendorQuery = requestSet.AppendVendorQueryRq();
                // The vendor query uses its own list-query branch: exact full name for version 13,
                // a contains filter on the vendor list otherwise.
                if (DB.oAccountingPref.iQBFCVersion == 13)
                    vendorQuery.ORVendorListQuery.FullNameList.Add(sValue);
                else
                {
                    vendorQuery.ORVendorListQuery.VendorListFilter.ORNameFilter.NameFilter.MatchCriterion.SetValue(ENMatchCriterion.mcContains);
                    vendorQuery.ORVendorListQuery.VendorListFilter.ORNameFilter.NameFilter.Name.SetValue(sValue);
                }

                //Step 3: evaluate response
                IMsgSetResponse responseSet = sessionManager.DoRequests(requestSet);
                if (responseSet != null)
                {
                    IResponseList responseList = responseSet.ResponseList;
                    if (responseList != null)
                    {
                        //Should only be one response
                        IResponse response = responseList.GetAt(0);
                        // Non-negative status continues; Detail and the exact name decide the
                        // result.
                        if (response.StatusCode >= 0)
                        {
                            if (response.Detail != null)
                            {
                                IVendorRetList vendorRetList = (IVendorRetList)response.Detail;
                                // Vendors are compared on Name, while the item and vendor type
                                // lookups compare FullName.
                                bFound = IsNameAnswered(vendorRetList.Count, i => vendorRetList.GetAt(i).Name, sValue);
                            }
                        }
                    }
                }

                Program.WriteToFile(string.Format("Supplier {0} {1}", sValue, bFound ? " found" : " not found"));

                return bFound;
            }
            catch (Exception ex)
            {
                // Any exception ends the lookup with a logged message and false.
                Program.WriteToFile(string.Format("QuerySupplier: Error {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Returns true only when a vendor type with full name sValue, ignoring case, is returned;
        /// errors are logged and give false.
        /// </summary>
        static bool QuerySupplierType(string sValue)
        {
            try
            {
                bool bFound = false;

                Program.WriteToFile(string.Format("Searching for supplier type {0}", sValue));

                //Step 1: build request
                IMsgSetRequest requestSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestSet.Attributes.OnError = ENRqOnError.roeStop;

                //Step 2: add vendor type query
                IVendorTypeQuery vendorTypeQuery = requestSet.AppendVendorTypeQueryRq();

                // Vendor types use the plain list query: exact full name for version 13, a
                // contains filter otherwise.
                if (DB.oAccountingPref.iQBFCVersion == 13)
                    vendorTypeQuery.ORListQuery.FullNameList.Add(sValue);
                else
                {
                    vendorTypeQuery.ORListQuery.ListFilter.ORNameFilter.NameFilter.MatchCriterion.SetValue(ENMatchCriterion.mcContains);
                    vendorTypeQuery.ORListQuery.ListFilter.ORNameFilter.NameFilter.Name.SetValue(sValue);
                }


                //Step 3: evaluate response
                IMsgSetResponse responseSet = sessionManager.DoRequests(requestSet);
                if (responseSet != null)
                {
                    IResponseList responseList = responseSet.ResponseList;
                    if (responseList != null)
                    {
                        //Should only be one response
                        IResponse response = responseList.GetAt(0);
                        // Non-negative codes proceed; a contains answer without the exact name
                        // still leaves bFound false.
                        if (response.StatusCode >= 0)
                        {
                            if (response.Detail != null)
                            {
                                IVendorTypeRetList vendorTypeRetList = (IVendorTypeRetList)response.Detail;
                                // Each returned vendor type's FullName is compared with sValue
                                // through IsNameAnswered.
                                bFound = IsNameAnswered(vendorTypeRetList.Count, i => vendorTypeRetList.GetAt(i).FullName, sValue);
                            }
                        }
                    }
                }

                Program.WriteToFile(string.Format("Supplier type {0} {1}", sValue, bFound ? " found" : " not found"));

                return bFound;
            }
            catch (Exception ex)
            {
                // The exception message is logged and the lookup reports false.
                Program.WriteToFile(string.Format("QuerySupplierType: Error {0}", ex.Message));
                return false;
            }
        }

        #endregion

        #region Utility

        // true when one of the names a query answered is sValue: a name filter also answers longer names that hold it
        static bool IsNameAnswered(int iCount, Func<int, IQBStringType> getName, string sValue)
        {
            // An iCount of zero skips the loop and gives false; getName is called once per index
            // up to the first hit, so later records are never read.
            for (int i = 0; i < iCount; i++)
            {
                // Both sides are upper-cased with the current culture before the comparison, so
                // bolt and BOLT match, but Bolt Cutter does not match Bolt.
                if (getName(i).GetValue().ToUpper().Equals(sValue.ToUpper()))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Sends an item to the lookup for its iInventoryItemType; a type value matching none of
        /// the three cases returns false without querying.
        /// </summary>
        static bool CheckQueryInventoryItem(MSItem item)
        {
            bool bFound = false;
            switch (item.iInventoryItemType)
			{
                case (int)MSInventoryItemType.Inventory:
                    // Inventory items are looked up by sItemFormatted, the other two kinds by
                    // sItem.
                    bFound = QueryItemInventory(item.sItemFormatted);
                    break;
                case (int)MSInventoryItemType.NonInventory:
                    bFound = QueryItemNonInventory(item.sItem);
                    break;
                case (int)MSInventoryItemType.Service:
                    bFound = QueryItemService(item.sItem);
                    break;
            }
            return bFound;
        }

        #endregion

        #region Site

        /// <summary>
        /// Reports whether QuickBooks answers the full name sValue with any inventory site record.
        /// Unlike the other lookups it always uses the full-name list whatever the QBFC version,
        /// and it does not compare the returned name with sValue.
        /// </summary>
        public static bool QueryInventorySite(string sValue)
        {
            try
            {
                bool bFound = false;

                Program.WriteToFile(string.Format("Searching for item (inventory) {0}", sValue));

                //Step 1: build request
                IMsgSetRequest requestSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestSet.Attributes.OnError = ENRqOnError.roeStop;

                //Step 2: add site query
                IInventorySiteQuery siteQuery = requestSet.AppendInventorySiteQueryRq();
                // No version switch here: the exact full-name list is used for every QBFC version.
                siteQuery.ORListQuery.FullNameList.Add(sValue);

                //Step 3: evaluate response
                IMsgSetResponse responseSet = sessionManager.DoRequests(requestSet);
                if (responseSet != null)
                {
                    IResponseList responseList = responseSet.ResponseList;
                    if (responseList != null)
                    {
                        //Should only be one response
                        IResponse response = responseList.GetAt(0);
                        // Non-negative status codes continue; the found flag is then taken from
                        // Detail alone.
                        if (response.StatusCode >= 0)
                        {
                            // Any returned Detail counts as found.
                            if (response.Detail != null)
                                bFound = true;

                            if (response.Detail != null)
                            {
                                ENResponseType responseType = (ENResponseType)response.Type.GetValue();
                                if (responseType == ENResponseType.rtInventorySiteQueryRs)
                                {
                                    IInventorySiteRetList lProductRetList = (IInventorySiteRetList)response.Detail;
                                    IInventorySiteRet lInventorySiteRet = lProductRetList.GetAt(0);
                                    if (lInventorySiteRet.Name != null)
                                    {
                                        string name = lInventorySiteRet.Name.GetValue();
                                    }
                                    if (lInventorySiteRet.ParentSiteRef != null)
                                    {
                                        if (lInventorySiteRet.ParentSiteRef.ListID != null)
                                        {
                                            string listID = lInventorySiteRet.ParentSiteRef.ListID.GetValue();

                                        }
                                        if (lInventorySiteRet.ParentSiteRef.FullName != null)
                                        {
                                            string fullName = lInventorySiteRet.ParentSiteRef.FullName.GetValue();

                                        }

                                    }

                                }

                            }

                        }
                    }
                }

                Program.WriteToFile(string.Format("Item Site {0} {1}", sValue, bFound ? " found" : " not found"));

                return bFound;
            }
            catch (Exception ex)
            {
                // The exception is logged and the site reported as not found.
                Program.WriteToFile(string.Format("QueryInventorysite: Error {0}", ex.Message));
                return false;
            }
        }

        #endregion

        #region Add Items

        /// <summary>
        /// Calls the add method for the item's iInventoryItemType and returns its result; a type
        /// matching none of the cases returns false without a request.
        /// </summary>
        static bool AddItemByType(MSItem item, double qtyFromPO)
        {
            bool bSuccess = false;
            switch (item.iInventoryItemType)
            {
                case (int)MSInventoryItemType.Inventory:
                    // Only inventory items receive the whole MSItem and the quantity from the
                    // purchase order.
                    bSuccess = AddItemInventory(item, qtyFromPO);
                    break;
                case (int)MSInventoryItemType.NonInventory:
                    // Non-inventory items pass the supplier part number; service items below take
                    // the same fields without it.
                    bSuccess = AddItemNonInventory(item.sItem, item.sTaxCode, item.sDescription, item.sAccountRevenue, item.dPrice, item.sSupplierPartNumber);
                    break;
                case (int)MSInventoryItemType.Service:
                    bSuccess = AddItemService(item.sItem, item.sTaxCode, item.sDescription, item.sAccountRevenue, item.dPrice);
                    break;
            }
            return bSuccess;
        }

        #endregion

        #region Special QB Functions

        /// <summary>
        /// Creates a customer whose name, billing address, notes, credit limit, active flag, sales
        /// rep, type, terms and tax setting come from customer, while the shipping address, phones,
        /// fax, email and contact come from customerShipTo. Returns true only when QuickBooks
        /// answers the add with a record.
        /// </summary>
        static bool AddCustomer(MSCustomer customer, MSCustomer customerShipTo)
        {
            try
            {
                bool bSuccess = false;

                Program.WriteToFile(string.Format("Adding customer {0}", customer.sSearchBy));

                //Step 1: build request
                IMsgSetRequest requestSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                // Stop-on-error applies to the one customer add in this set; the sales rep, type
                // and term helpers below send their own requests.
                requestSet.Attributes.OnError = ENRqOnError.roeStop;

                //Step 2: add customer request
                ICustomerAdd customerAdd = requestSet.AppendCustomerAddRq();

                Program.WriteToFile(string.Format("Adding name: {0}", customer.sSearchBy));
                // sSearchBy becomes the customer's Name and also the first billing address line
                // below, which shifts the two street lines into Addr2 and Addr3.
                customerAdd.Name.SetValue(customer.sSearchBy);

                Program.WriteToFile(string.Format("Adding company name: {0}", customer.sCompanyName));
                customerAdd.CompanyName.SetValue(customer.sCompanyName);

                Program.WriteToFile(string.Format("Adding Billing address: {0}", customer.sSearchBy));
                customerAdd.BillAddress.Addr1.SetValue(customer.sSearchBy);

                Program.WriteToFile(string.Format("Adding Billing address: {0}", customer.sAddress1));
                customerAdd.BillAddress.Addr2.SetValue(customer.sAddress1);

                Program.WriteToFile(string.Format("Adding Billing address: {0}", customer.sAddress2));
                customerAdd.BillAddress.Addr3.SetValue(customer.sAddress2);

                Program.WriteToFile(string.Format("Adding Billing address: {0}", customer.sCity));
                customerAdd.BillAddress.City.SetValue(customer.sCity);

                Program.WriteToFile(string.Format("Adding Billing address: {0}", customer.sState));
                customerAdd.BillAddress.State.SetValue(customer.sState);

                Program.WriteToFile(string.Format("Adding Billing address: {0}", customer.sZipCode));
                customerAdd.BillAddress.PostalCode.SetValue(customer.sZipCode);

                Program.WriteToFile(string.Format("Adding Billing address: {0}", customer.sCountry));
                customerAdd.BillAddress.Country.SetValue(customer.sCountry);


                // From here the shipping address and contact details are taken from customerShipTo
                // instead of customer.
                Program.WriteToFile(string.Format("Adding Shipping address: {0}", customerShipTo.sAddress1));
                customerAdd.ShipAddress.Addr1.SetValue(customerShipTo.sAddress1);

                Program.WriteToFile(string.Format("Adding Shipping address: {0}", customerShipTo.sAddress2));
                customerAdd.ShipAddress.Addr2.SetValue(customerShipTo.sAddress2);

                Program.WriteToFile(string.Format("Adding Shipping address: {0}", customerShipTo.sCity));
                customerAdd.ShipAddress.City.SetValue(customerShipTo.sCity);

                Program.WriteToFile(string.Format("Adding Shipping address: {0}", customerShipTo.sState));
                customerAdd.ShipAddress.State.SetValue(customerShipTo.sState);

                Program.WriteToFile(string.Format("Adding Shipping address: {0}", customerShipTo.sZipCode));
                customerAdd.ShipAddress.PostalCode.SetValue(customerShipTo.sZipCode);

                Program.WriteToFile(string.Format("Adding Shipping address: {0}", customerShipTo.sCountry));
                customerAdd.ShipAddress.Country.SetValue(customerShipTo.sCountry);

                Program.WriteToFile(string.Format("Adding Phone: {0}", customerShipTo.sPhone));
                customerAdd.Phone.SetValue(customerShipTo.sPhone);

                Program.WriteToFile(string.Format("Adding Other Phone: {0}", customerShipTo.sOtherPhone));
                customerAdd.AltPhone.SetValue(customerShipTo.sOtherPhone);

                Program.WriteToFile(string.Format("Adding Fax: {0}", customerShipTo.sFax));
                customerAdd.Fax.SetValue(customerShipTo.sFax);

                Program.WriteToFile(string.Format("Adding Email: {0}", customerShipTo.sEmail));
                customerAdd.Email.SetValue(customerShipTo.sEmail);

                Program.WriteToFile(string.Format("Adding Attention: {0}", customerShipTo.sAttention));
                customerAdd.Contact.SetValue(customerShipTo.sAttention);

                // Notes, credit limit and active flag come back to the main customer record.
                Program.WriteToFile(string.Format("Adding Comments: {0}", customer.sComments));
                customerAdd.Notes.SetValue(customer.sComments);

                Program.WriteToFile(string.Format("Adding Credit Limit: {0}", customer.dCreditLimit));
                customerAdd.CreditLimit.SetValue(customer.dCreditLimit);

                Program.WriteToFile(string.Format("Setting active: {0}", customer.bActive));
                customerAdd.IsActive.SetValue(customer.bActive);

                // bSuccess here only decides whether the sales rep reference is set; the customer
                // is submitted either way, just without the reference when the rep was neither
                // found nor added.
                if (!string.IsNullOrEmpty(customer.sSalesperson))
                {
                    bSuccess = true;

                    Program.WriteToFile(string.Format("Getting Sales person initial for: {0}", customer.sSalesperson));
                    // The rep is referenced by initials from DB.GetInitials; both the lookup and
                    // the add receive the full name together with those initials.
                    string sInitials = DB.GetInitials(customer.sSalesperson);
                    Program.WriteToFile(string.Format("Sales person initial is: {0}", sInitials));

                    if (!QuerySalesPersonWithName(customer.sSalesperson, sInitials))
                    {
                        //Add sales rep
                        bSuccess = AddSalesperson(customer.sSalesperson, sInitials);
                    }
                    if (bSuccess)
                    {
                        Program.WriteToFile(string.Format("Adding sales person: {0}", customer.sSalesperson));
                        // SalesRepRef is given the initials, the same value passed to
                        // AddSalesperson, not the full name.
                        customerAdd.SalesRepRef.FullName.SetValue(sInitials);
                    }
                }

                //Type of customer
                if (!string.IsNullOrEmpty(customer.sTypeofCustomer))
                {
                    // bSuccess is reset at the start of each optional block, so a failed sales rep
                    // does not stop the customer type reference.
                    bSuccess = true;

                    //Query for customer type
                    if (!QueryCustomerType(customer.sTypeofCustomer))
                    {
                        //Add it
                        if (!AddCustomerType(customer.sTypeofCustomer))
                        {
                            // When the type can neither be found nor added, the reference is left
                            // off instead of naming a missing type.
                            bSuccess = false;
                        }
                    }
                    if (bSuccess)
                    {
                        Program.WriteToFile(string.Format("Adding customer type: {0}", customer.sTypeofCustomer));
                        customerAdd.CustomerTypeRef.FullName.SetValue(customer.sTypeofCustomer);
                    }
                }

                // Same find-or-add step for the payment term; the term is referenced by the name
                // in sDefaultPaymentTerm.
                if (!string.IsNullOrEmpty(customer.sDefaultPaymentTerm))
                {
                    bSuccess = true;

                    //Query for payment term
                    if (!QueryPaymentTerm(customer.sDefaultPaymentTerm))
                    {
                        // Add it
                        if (!AddPaymentTerm(customer.sDefaultPaymentTerm))
                        {
                            // A failed add leaves TermsRef unset; the customer request still goes
                            // out.
                            bSuccess = false;
                        }
                    }
                    if (bSuccess)
                    {
                        Program.WriteToFile(string.Format("Adding payment term: {0}", customer.sDefaultPaymentTerm));
                        customerAdd.TermsRef.FullName.SetValue(customer.sDefaultPaymentTerm);
                    }
                }

                // Equals is exact and case-sensitive: US sets the item sales tax reference, CAN
                // sets the sales tax code, and anything else, including us, takes the last branch.
                // A null sCountryEdition throws here, which the catch turns into false.
                if (DB.oAccountingPref.sCountryEdition.Equals("US"))
                {
                    Program.WriteToFile(string.Format("Setting itemSalesTaxRef fullname to {0}", customer.sTaxGroup));
                    customerAdd.ItemSalesTaxRef.FullName.SetValue(customer.sTaxGroup);
                }
                else if (DB.oAccountingPref.sCountryEdition.Equals("CAN"))
                {
                    Program.WriteToFile(string.Format("Setting SalesTaxCodeRef fullname to {0}", customer.sTaxGroup));
                    customerAdd.SalesTaxCodeRef.FullName.SetValue(customer.sTaxGroup);
                }
                else
                {
                    // With multiple currencies on, the customer is also given the currency named
                    // US Dollar and the UK sales tax country; without them only the tax code is
                    // set.
                    if (DB.oAccountingPref.bMultipleCurrencyMode == true)
                    {
                        Program.WriteToFile("Setting currency to US Dollar");
                        customerAdd.CurrencyRef.FullName.SetValue("US Dollar");

                        Program.WriteToFile(string.Format("Setting SalesTaxCodeRef fullname to {0}", customer.sTaxGroup));
                        customerAdd.SalesTaxCodeRef.FullName.SetValue(customer.sTaxGroup);

                        Program.WriteToFile("Setting SalesTaxCountry to 2 (UK)");
                        customerAdd.SalesTaxCountry.SetValue(ENSalesTaxCountry.stcUK);
                    }
                    else
                    {
                        Program.WriteToFile(string.Format("Setting SalesTaxCodeRef fullname to {0}", customer.sTaxGroup));
                        customerAdd.SalesTaxCodeRef.FullName.SetValue(customer.sTaxGroup);
                    }

                }

                //Step 3: evaluate response
                IMsgSetResponse responseSet = sessionManager.DoRequests(requestSet);
                // A null response set or list falls through to the failure log and false.
                if (responseSet != null)
                {
                    IResponseList responseList = responseSet.ResponseList;
                    if (responseList != null)
                    {
                        //Should only be one response
                        IResponse response = responseList.GetAt(0);
                        // A negative status goes straight to the failure log; a non-negative one
                        // without Detail is logged with its code and message first.
                        if (response.StatusCode >= 0)
                        {
                            // A returned Detail means QuickBooks created the customer and answered
                            // with its record.
                            if (response.Detail != null)
                                return true;
                            else
                                Program.WriteToFile(string.Format("AddCustomer: {0} {1}", response.StatusCode, response.StatusMessage));
                        }
                    }
                }

                // Reached on every path that did not return true above.
                Program.WriteToFile(string.Format("AddCustomer: Could not create customer {0}", customer.sSearchBy));
                return false;
            }
            catch (Exception ex)
            {
                // The exception message is logged and the add reports false; helper requests
                // already sent before the exception are not undone here.
                Program.WriteToFile(string.Format("AddCustomer: Error {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Single-record variant of the add above: billing comes from the sBilling fields with
        /// sBillingSearchBy as the first line, shipping and contact details from the customer's own
        /// fields. Everything after the addresses follows the two-argument overload.
        /// </summary>
        static bool AddCustomer(MSCustomer customer)
        {
            try
            {
                bool bSuccess = false;

                Program.WriteToFile(string.Format("Adding customer {0}", customer.sSearchBy));

                //Step 1: build request
                IMsgSetRequest requestSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                // The set holds only the customer add; the sales rep, type and term helpers send
                // their own requests before it.
                requestSet.Attributes.OnError = ENRqOnError.roeStop;

                //Step 2: add customer request
                ICustomerAdd customerAdd = requestSet.AppendCustomerAddRq();

                Program.WriteToFile(string.Format("Adding name: {0}", customer.sSearchBy));
                // The customer Name is sSearchBy, while the billing first line below uses
                // sBillingSearchBy.
                customerAdd.Name.SetValue(customer.sSearchBy);

                Program.WriteToFile(string.Format("Adding company name: {0}", customer.sCompanyName));
                customerAdd.CompanyName.SetValue(customer.sCompanyName);

                Program.WriteToFile(string.Format("Adding Billing address: {0}", customer.sBillingSearchBy));
                // The billing street lines move to Addr2 and Addr3 because Addr1 holds
                // sBillingSearchBy.
                customerAdd.BillAddress.Addr1.SetValue(customer.sBillingSearchBy);

                Program.WriteToFile(string.Format("Adding Billing address: {0}", customer.sBillingAddress1));
                customerAdd.BillAddress.Addr2.SetValue(customer.sBillingAddress1);

                Program.WriteToFile(string.Format("Adding Billing address: {0}", customer.sBillingAddress2));
                customerAdd.BillAddress.Addr3.SetValue(customer.sBillingAddress2);

                Program.WriteToFile(string.Format("Adding Billing address: {0}", customer.sBillingCity));
                customerAdd.BillAddress.City.SetValue(customer.sBillingCity);

                Program.WriteToFile(string.Format("Adding Billing address: {0}", customer.sBillingState));
                customerAdd.BillAddress.State.SetValue(customer.sBillingState);

                Program.WriteToFile(string.Format("Adding Billing address: {0}", customer.sBillingZipCode));
                customerAdd.BillAddress.PostalCode.SetValue(customer.sBillingZipCode);

                Program.WriteToFile(string.Format("Adding Billing address: {0}", customer.sBillingCountry));
                customerAdd.BillAddress.Country.SetValue(customer.sBillingCountry);


                // The shipping address is built from the customer's main address fields, not the
                // billing ones.
                Program.WriteToFile(string.Format("Adding Shipping address: {0}", customer.sAddress1));
                customerAdd.ShipAddress.Addr1.SetValue(customer.sAddress1);

                Program.WriteToFile(string.Format("Adding Shipping address: {0}", customer.sAddress2));
                customerAdd.ShipAddress.Addr2.SetValue(customer.sAddress2);

                Program.WriteToFile(string.Format("Adding Shipping address: {0}", customer.sCity));
                customerAdd.ShipAddress.City.SetValue(customer.sCity);

                Program.WriteToFile(string.Format("Adding Shipping address: {0}", customer.sState));
                customerAdd.ShipAddress.State.SetValue(customer.sState);

                Program.WriteToFile(string.Format("Adding Shipping address: {0}", customer.sZipCode));
                customerAdd.ShipAddress.PostalCode.SetValue(customer.sZipCode);

                Program.WriteToFile(string.Format("Adding Shipping address: {0}", customer.sCountry));
                customerAdd.ShipAddress.Country.SetValue(customer.sCountry);

                // Phones, fax, email and contact come from the same customer record.
                Program.WriteToFile(string.Format("Adding Phone: {0}", customer.sPhone));
                customerAdd.Phone.SetValue(customer.sPhone);

                Program.WriteToFile(string.Format("Adding Other Phone: {0}", customer.sOtherPhone));
                customerAdd.AltPhone.SetValue(customer.sOtherPhone);

                Program.WriteToFile(string.Format("Adding Fax: {0}", customer.sFax));
                customerAdd.Fax.SetValue(customer.sFax);

                Program.WriteToFile(string.Format("Adding Email: {0}", customer.sEmail));
                customerAdd.Email.SetValue(customer.sEmail);

                Program.WriteToFile(string.Format("Adding Attention: {0}", customer.sAttention));
                customerAdd.Contact.SetValue(customer.sAttention);

                Program.WriteToFile(string.Format("Adding Comments: {0}", customer.sComments));
                customerAdd.Notes.SetValue(customer.sComments);

                Program.WriteToFile(string.Format("Adding Credit Limit: {0}", customer.dCreditLimit));
                customerAdd.CreditLimit.SetValue(customer.dCreditLimit);

                Program.WriteToFile(string.Format("Setting Active: {0}", customer.bActive));
                customerAdd.IsActive.SetValue(customer.bActive);

                // bSuccess only controls whether SalesRepRef is set; the customer is still sent
                // without it when the rep cannot be found or added.
                if (!string.IsNullOrEmpty(customer.sSalesperson))
                {
                    bSuccess = true;

                    Program.WriteToFile(string.Format("Getting Sales person initial for: {0}", customer.sSalesperson));
                    string sInitials = DB.GetInitials(customer.sSalesperson);
                    Program.WriteToFile(string.Format("Sales person initial is: {0}", sInitials));

                    // Looks the rep up by name and initials and creates it only when the lookup
                    // returns false.
                    if (!QuerySalesPersonWithName(customer.sSalesperson, sInitials))
                    {
                        //Add sales rep
                        bSuccess = AddSalesperson(customer.sSalesperson, sInitials);
                    }
                    if (bSuccess)
                    {
                        Program.WriteToFile(string.Format("Adding sales person: {0}", customer.sSalesperson));
                        // The reference uses the initials, the same value the rep was looked up or
                        // created with.
                        customerAdd.SalesRepRef.FullName.SetValue(sInitials);
                    }
                }

                //Type of customer
                if (!string.IsNullOrEmpty(customer.sTypeofCustomer))
                {
                    // Reset to true so a failure in the sales rep block does not remove the
                    // customer type reference.
                    bSuccess = true;

                    //Query for customer type
                    if (!QueryCustomerType(customer.sTypeofCustomer))
                    {
                        //Add it
                        if (!AddCustomerType(customer.sTypeofCustomer))
                        {
                            // A type that can be neither found nor added is left off the request.
                            bSuccess = false;
                        }
                    }
                    if (bSuccess)
                    {
                        Program.WriteToFile(string.Format("Adding customer type: {0}", customer.sTypeofCustomer));
                        customerAdd.CustomerTypeRef.FullName.SetValue(customer.sTypeofCustomer);
                    }
                }

                if (!string.IsNullOrEmpty(customer.sDefaultPaymentTerm))
                {
                    // Reset again for the payment term, which is found or added the same way.
                    bSuccess = true;

                    //Query for payment term
                    if (!QueryPaymentTerm(customer.sDefaultPaymentTerm))
                    {
                        // Add it
                        if (!AddPaymentTerm(customer.sDefaultPaymentTerm))
                        {
                            // TermsRef stays unset when the term cannot be created.
                            bSuccess = false;
                        }
                    }
                    if (bSuccess)
                    {
                        Program.WriteToFile(string.Format("Adding payment term: {0}", customer.sDefaultPaymentTerm));
                        customerAdd.TermsRef.FullName.SetValue(customer.sDefaultPaymentTerm);
                    }
                }
                // Exact, case-sensitive match on the country edition: US uses the item sales tax
                // reference, CAN the sales tax code, any other value the branch below.
                if (DB.oAccountingPref.sCountryEdition.Equals("US"))
                {
                    Program.WriteToFile(string.Format("Setting itemSalesTaxRef fullname to {0}", customer.sTaxGroup));
                    customerAdd.ItemSalesTaxRef.FullName.SetValue(customer.sTaxGroup);
                }
                else if (DB.oAccountingPref.sCountryEdition.Equals("CAN"))
                {
                    Program.WriteToFile(string.Format("Setting SalesTaxCodeRef fullname to {0}", customer.sTaxGroup));
                    customerAdd.SalesTaxCodeRef.FullName.SetValue(customer.sTaxGroup);
                }
                else
                {
                    // In multiple-currency mode the currency named US Dollar and the UK sales tax
                    // country are set along with the tax code.
                    if (DB.oAccountingPref.bMultipleCurrencyMode == true)
                    {
                        Program.WriteToFile("Setting currency to US Dollar");
                        customerAdd.CurrencyRef.FullName.SetValue("US Dollar");

                        Program.WriteToFile(string.Format("Setting SalesTaxCodeRef fullname to {0}", customer.sTaxGroup));
                        customerAdd.SalesTaxCodeRef.FullName.SetValue(customer.sTaxGroup);

                        Program.WriteToFile("Setting SalesTaxCountry to 2 (UK)");
                        customerAdd.SalesTaxCountry.SetValue(ENSalesTaxCountry.stcUK);
                    }
                    else
                    {
                        Program.WriteToFile(string.Format("Setting SalesTaxCodeRef fullname to {0}", customer.sTaxGroup));
                        customerAdd.SalesTaxCodeRef.FullName.SetValue(customer.sTaxGroup);
                    }

                }
                //Step 3: evaluate response
                IMsgSetResponse responseSet = sessionManager.DoRequests(requestSet);
                // Without a response set or list the method logs the failure and returns false.
                if (responseSet != null)
                {
                    IResponseList responseList = responseSet.ResponseList;
                    if (responseList != null)
                    {
                        //Should only be one response
                        IResponse response = responseList.GetAt(0);
                        // Negative status skips to the failure log; non-negative status without
                        // Detail logs the code and message first.
                        if (response.StatusCode >= 0)
                        {
                            // Detail present means the add succeeded and returned the new customer
                            // record.
                            if (response.Detail != null)
                                return true;
                            else
                                Program.WriteToFile(string.Format("AddCustomer: {0} {1}", response.StatusCode, response.StatusMessage));
                        }
                    }
                }

                // Every path that did not return true ends here.
                Program.WriteToFile(string.Format("AddCustomer: Could not create customer {0}", customer.sSearchBy));
                return false;
            }
            catch (Exception ex)
            {
                // The exception message is logged and the add reports false.
                Program.WriteToFile(string.Format("AddCustomer: Error {0}", ex.Message));
                return false;
            }
        }

        #endregion
    }
}
