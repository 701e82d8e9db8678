/*
 * Creates a QuickBooks purchase order from an MSPurchaseOrder in one request, optionally followed
 * by an item receipt. AddPOToReqSet first makes sure the vendor exists, creating it if needed,
 * along with any payment term and class. It fills the header and vendor address, then calls
 * AddPOLinesToReqSet to append item lines. Except in the "CAN" edition, it also calls
 * AddPOLinesTaxesToReqSet to append one summed line per tax ID. All lines go into the same
 * IPurchaseOrderAdd, which is sent through the shared sessionManager only after these steps
 * succeed. When the bPOItemReceipt preference is on, the new order's TxnID goes to
 * AddPOItemReceipt. A failed receipt is only logged.
 */
using System;
using System.Linq;
using Interop.QBFC13;

namespace QuickBooksDesktop
{
    partial class QB
    {
        /// <summary>
        /// Returns true when QuickBooks answers with a Detail object, whatever the item receipt
        /// does afterwards. Vendor or line failures return false before anything is sent.
        /// </summary>
        private static bool AddPOToReqSet(MSPurchaseOrder msPO, int iLicenseId)
        {
            try
            {
                bool bExec = false;

                Program.WriteToFile("Creating purchase order");

                IMsgSetRequest requestMsgSet = sessionManager.CreateMsgSetRequest(DB.oAccountingPref.sQBCountry, (short)DB.oAccountingPref.iQBFCVersion, 0);
                requestMsgSet.Attributes.OnError = ENRqOnError.roeStop;

                IPurchaseOrderAdd purchaseOrderAddRq = requestMsgSet.AppendPurchaseOrderAddRq();

                Program.WriteToFile(string.Format("Adding purchase order number: {0}", msPO.sPONumber));
                purchaseOrderAddRq.RefNumber.SetValue(msPO.sPONumber);

                Program.WriteToFile(string.Format("Adding transaction date: {0}", msPO.dtmDate.ToShortDateString()));
                purchaseOrderAddRq.TxnDate.SetValue(msPO.dtmDate);

                Program.WriteToFile(string.Format("Adding due date: {0}", msPO.dtmDueDate.ToShortDateString()));
                purchaseOrderAddRq.DueDate.SetValue(msPO.dtmDueDate);

                // A vendor that cannot be created aborts the whole order. A missing payment term
                // or class only drops that field.
                if (!QuerySupplier(msPO.Supplier.sSearchBy))
                {
                    if (!AddSupplier(msPO.Supplier))
                         return false;
                }

                // The vendor is referenced by sSearchBy, the same name it was queried or created
                // under just above.
                purchaseOrderAddRq.VendorRef.FullName.SetValue(msPO.Supplier.sSearchBy);

                Program.WriteToFile(string.Format("Adding address: {0}", msPO.sSupplierID));
                // Addr1 holds sSupplierID, followed by the two address lines. None of these fields
                // are checked for empty values.
                purchaseOrderAddRq.VendorAddress.Addr1.SetValue(msPO.sSupplierID);
                Program.WriteToFile(string.Format("Adding address: {0}", msPO.Supplier.sAddress1));
                purchaseOrderAddRq.VendorAddress.Addr2.SetValue(msPO.Supplier.sAddress1);
                Program.WriteToFile(string.Format("Adding address: {0}", msPO.Supplier.sAddress2));
                purchaseOrderAddRq.VendorAddress.Addr3.SetValue(msPO.Supplier.sAddress2);
                Program.WriteToFile(string.Format("Adding Invoice Billing address: {0}", msPO.Supplier.sCity));
                purchaseOrderAddRq.VendorAddress.City.SetValue(msPO.Supplier.sCity);
                Program.WriteToFile(string.Format("Adding Invoice Billing address: {0}", msPO.Supplier.sState));
                purchaseOrderAddRq.VendorAddress.State.SetValue(msPO.Supplier.sState);
                Program.WriteToFile(string.Format("Adding Invoice Billing address: {0}", msPO.Supplier.sZipCode));
                purchaseOrderAddRq.VendorAddress.PostalCode.SetValue(msPO.Supplier.sZipCode);
                Program.WriteToFile(string.Format("Adding Invoice Billing address: {0}", msPO.Supplier.sCountry));
                purchaseOrderAddRq.VendorAddress.Country.SetValue(msPO.Supplier.sCountry);
                
                // bExec starts true and is cleared only if the term is missing and cannot be
                // created. In that case the order goes ahead without terms and a warning is
                // logged.
                if (!string.IsNullOrEmpty(msPO.sPaymentTerms))
                {
                    bExec = true;
                    if (!QueryPaymentTerm(msPO.sPaymentTerms))
                    {
                        if (!AddPaymentTerm(msPO.sPaymentTerms))
                        {
                            Program.WriteToFile(string.Format("Warning: Payment term {0} is not added", msPO.sPaymentTerms));
                            bExec = false;
                        }
                    }

                    if (bExec)
                    {
                        Program.WriteToFile(string.Format("Adding payment term: {0}", msPO.sPaymentTerms));
                        purchaseOrderAddRq.TermsRef.FullName.SetValue(msPO.sPaymentTerms);
                    }
                }

                if (!string.IsNullOrEmpty(msPO.sComments))
                {
                    Program.WriteToFile("Adding purchase order comments");
                    purchaseOrderAddRq.Memo.SetValue(msPO.sComments);
                }

                // A class is used only when the bQBClass preference is on and sGroupType is
                // non-empty. bExec is set to true again here, so the payment term result does not
                // carry over.
                if (DB.oAccountingPref.bQBClass)
                {
                    if (!string.IsNullOrEmpty(msPO.sGroupType))
                    {
                        bExec = true;
                        if (!QueryClass(msPO.sGroupType))
                        {
                            if (!AddClass(msPO.sGroupType))
                            {
                                Program.WriteToFile(string.Format("Warning: Class {0} is not added", msPO.sGroupType));
                                bExec = false;
                            }
                        }

                        if (bExec)
                        {
                            Program.WriteToFile(string.Format("Adding QB class {0}", msPO.sGroupType));
                            purchaseOrderAddRq.ClassRef.FullName.SetValue(msPO.sGroupType);
                        }
                    }
                }

                // Lines are appended before tax lines, so tax lines come last in the order. Either
                // failure returns false without sending.
                if (!AddPOLinesToReqSet(msPO, purchaseOrderAddRq, iLicenseId))
                {
                    Program.WriteToFile(string.Format("Could not complete purchase order {0}", msPO.sPONumber));
                    return false;
                }
                
                // The "CAN" edition gets no tax lines. Every other edition, including an unset
                // one, goes through AddPOLinesTaxesToReqSet.
                if (!DB.oAccountingPref.sCountryEdition.Equals("CAN"))
                {
                    if (!AddPOLinesTaxesToReqSet(msPO, purchaseOrderAddRq, iLicenseId))
                    {
                        Program.WriteToFile(string.Format("Could not complete purchase order {0}", msPO.sPONumber));
                        return false;
                    }
                }

                IMsgSetResponse responseMsgSet = sessionManager.DoRequests(requestMsgSet);
                if (null != responseMsgSet)
                {
                    IResponseList responseList = responseMsgSet.ResponseList;
                    if (null != responseList)
                    {
                        IResponse response = responseList.GetAt(0);
                        // A non-negative status with a non-null Detail counts as success. A null
                        // Detail is logged with its status, and all other cases return false
                        // silently.
                        if (response.StatusCode >= 0)
                        {
                            if (response.Detail != null)
                            {
                                if (DB.oAccountingPref.bPOItemReceipt)
                                {
                                    // For a purchase order add request, Detail holds the created
                                    // order. Its TxnID links the item receipt to it.
                                    IPurchaseOrderRet PurchaseOrderRet = (IPurchaseOrderRet)response.Detail;

                                    if (PurchaseOrderRet != null)
                                    {
                                        string sPOTxnId = PurchaseOrderRet.TxnID.GetValue();
                                        // The receipt is attempted only after the order exists.
                                        // Its failure is logged, and true is still returned for
                                        // the order.
                                        if (!AddPOItemReceipt(sPOTxnId, msPO.sSupplierID))
                                        {
                                            Program.WriteToFile("Item Receipt failed");
                                        }
                                    }

                                    
                                }

                                return true;
                            }
                            else
                                Program.WriteToFile(string.Format("AddPOToReqSet: {0} {1}", response.StatusCode, response.StatusMessage));
                        }
                    }
                }

                return false;
            }
            catch (Exception e)
            {
                Program.WriteToFile(string.Format("AddPOToReqSet: Error {0}", e.Message));
                return false;
            }
        }
        
        /// <summary>
        /// Groups the order's line taxes by iTaxID and appends one line per group with the summed
        /// tax. For example, taxes (ID 5, 1.20), (ID 5, 0.85) and (ID 7, 2.00) give two lines, of
        /// 2.05 and 2.00. A null or empty lineTaxes adds nothing and returns true. iLicenseId is
        /// not used.
        /// </summary>
        private static bool AddPOLinesTaxesToReqSet(MSPurchaseOrder msPO, IPurchaseOrderAdd poAdd, int iLicenseId)
        {
            try
            {
                if (msPO.lineTaxes != null)
                {
                    var result = (from u in msPO.lineTaxes
                                  group u by u.iTaxID into g
                                  select g);

                    foreach (var taxGroup in result)
                    {
                        Int32 iTaxID = taxGroup.Key;
                        double dTaxTotal = taxGroup.Sum(t => t.dTax);

                        // The tax line's item name comes from DB.getAccount with "T", the tax ID
                        // and "Tax Paid". The same name is used both to query the item and to
                        // create it.
                        string sAccountItem = DB.getAccount("T", iTaxID.ToString(), "Tax Paid");

                        if (!QueryOtherCharge(sAccountItem))
                        {
                            // A missing tax item is created as a taxable other-charge item against
                            // "Cost Of Goods Sold". A failure returns false, leaving tax lines for
                            // earlier groups already appended.
                            if (!AddOtherChargeItem(sAccountItem, sAccountItem, "Cost Of Goods Sold", true))
                            {
                                return false;
                            }
                        }

                        Program.WriteToFile(string.Format("Adding tax item: {0}", sAccountItem));

                        IORPurchaseOrderLineAdd purchaseOrderLineAdd = poAdd.ORPurchaseOrderLineAddList.Append();

                        purchaseOrderLineAdd.PurchaseOrderLineAdd.ItemRef.FullName.SetValue(sAccountItem);

                        Program.WriteToFile(string.Format("Adding date: {0}", msPO.dtmDate));
                        purchaseOrderLineAdd.PurchaseOrderLineAdd.ServiceDate.SetValue(msPO.dtmDate);
                        Program.WriteToFile(string.Format("Adding amount: {0}", Math.Round(dTaxTotal, 2)));
                        purchaseOrderLineAdd.PurchaseOrderLineAdd.Amount.SetValue(Math.Round(dTaxTotal, 2));
                        Program.WriteToFile(string.Format("Adding quantity: {0}", 1));
                        // Quantity is 1 and rate equals the rounded total, so quantity times rate
                        // matches the amount. For example, a 2.05 total gives quantity 1, rate
                        // 2.05 and amount 2.05.
                        purchaseOrderLineAdd.PurchaseOrderLineAdd.Quantity.SetValue(1);
                        Program.WriteToFile(string.Format("Adding price: {0}", Math.Round(dTaxTotal, 2)));
                        purchaseOrderLineAdd.PurchaseOrderLineAdd.Rate.SetValue(Math.Round(dTaxTotal, 2));
                        Program.WriteToFile(string.Format("Adding account: {0}", "Cost of Goods Sold"));

                        // Every tax line is forced to the "Cost of Goods Sold" account, whatever
                        // account the item carries.
                        purchaseOrderLineAdd.PurchaseOrderLineAdd.OverrideItemAccountRef.FullName.SetValue("Cost of Goods Sold");
                    }
                }

               

                return true;
            }
            catch (Exception e)
            {
                Program.WriteToFile(string.Format("AddPOLinesTaxesToReqSet: Error {0}", e.Message));
                return false;
            }
        }

        /// <summary>
        /// Appends one purchase order line per MSPOLineItem, after making sure its item exists.
        /// Returns false on the first failed creation or on an exception. iLicenseId is not used.
        /// </summary>
        private static bool AddPOLinesToReqSet(MSPurchaseOrder msPO, IPurchaseOrderAdd poAdd, int iLicenseId)
        {
            try
            {
                foreach (MSPOLineItem msLine in msPO.lineItems)
                {
                    // The line is appended before the item checks below. If a check fails, the
                    // method returns false, and AddPOToReqSet then returns without sending the
                    // request.
                    IORPurchaseOrderLineAdd purchaseOrderLineAdd = poAdd.ORPurchaseOrderLineAddList.Append(); 
                    
                    if (msLine.iLineType == TransactionLineTypeEnum.Discount)
                    {
                        if (!QueryOtherCharge(msLine.sItem))
                        {
                            // Discount lines are backed by taxable other-charge items here, not by
                            // discount items as on invoices.
                            if (!AddOtherChargeItem(msLine.sItem, msLine.sNewItemDescription, msLine.sAccountRevenue, true))
                                return false;
                        }
                    }
                    else if (msLine.iLineType == TransactionLineTypeEnum.OtherCharge)
                    {
                        if (!QueryOtherCharge(msLine.sItem))
                        {
                            if (!AddOtherChargeItem(msLine.sItem, msLine.sNewItemDescription, msLine.sAccountRevenue, msLine.SalesTaxCodeRef == "TAX"))
                                return false;
                        }
                    }
                    else //if inventory or service item
                    {
                        // Every line that is not a discount or other charge goes through the
                        // inventory item check. The creation call gets the ordered quantity, where
                        // the invoice path passes 0.
                        if (!CheckQueryInventoryItem(msLine.inventoryItem))
                        {
                            if (!AddItemByType(msLine.inventoryItem, msLine.dQtyOrdered))
                                return false;
                        }
                    }

                    // Every line references sItemFormatted, including discount and other-charge
                    // lines, whose checks above used sItem.
                    Program.WriteToFile(string.Format("Adding line item: {0}", msLine.sItemFormatted));
                    purchaseOrderLineAdd.PurchaseOrderLineAdd.ItemRef.FullName.SetValue(msLine.sItemFormatted);
                    Program.WriteToFile(string.Format("Adding quantity: {0}", msLine.dQtyOrdered));
                    purchaseOrderLineAdd.PurchaseOrderLineAdd.Quantity.SetValue(msLine.dQtyOrdered);
                    purchaseOrderLineAdd.PurchaseOrderLineAdd.Desc.SetValue(msLine.sDescription);
                    Program.WriteToFile(string.Format("Adding Cost: {0}", Math.Round(msLine.dCost, 2)));
                    // Rate is the line cost, and amount is dLineTotal. Both are rounded to 2
                    // decimals independently with Math.Round's to-even rule.
                    purchaseOrderLineAdd.PurchaseOrderLineAdd.Rate.SetValue(Math.Round(msLine.dCost, 2));
                    Program.WriteToFile(string.Format("Adding Amount: {0}", Math.Round(msLine.dLineTotal, 2)));
                    purchaseOrderLineAdd.PurchaseOrderLineAdd.Amount.SetValue(Math.Round(msLine.dLineTotal, 2));
                    Program.WriteToFile(string.Format("Adding Date: {0}", msPO.dtmDate));
                    purchaseOrderLineAdd.PurchaseOrderLineAdd.ServiceDate.SetValue(msPO.dtmDate);

                    Program.WriteToFile(string.Format("Adding Tax Code: {0}", msLine.SalesTaxCodeRef));
                    // The tax code is set on every line. In editions other than "CAN", the
                    // per-tax-ID lines appended later carry the tax amounts.
                    purchaseOrderLineAdd.PurchaseOrderLineAdd.SalesTaxCodeRef.FullName.SetValue(msLine.SalesTaxCodeRef);

                    // An override account is set only when the line asks for one. Otherwise
                    // QuickBooks uses the item's own account.
                    if (msLine.bOverrideItemAccountRef)
                        {
                            Program.WriteToFile(string.Format("Adding Account: {0}", msLine.sOverrideAccount));
                            purchaseOrderLineAdd.PurchaseOrderLineAdd.OverrideItemAccountRef.FullName.SetValue(msLine.sOverrideAccount);
                        }
                }

                return true;
            }
            catch (Exception e)
            {
                Program.WriteToFile(string.Format("AddPOLinesToReqSet: Error {0}", e.Message));
                return false;
            }
        }
    }
}
