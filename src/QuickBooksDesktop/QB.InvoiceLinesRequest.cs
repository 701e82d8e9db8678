/*
 * Prepares invoice lines and runs two cost passes tied to an invoice. AddInvLinesToReqSet walks
 * the invoice's lines and makes sure each referenced QuickBooks item exists. Depending on invoice
 * type and line type, it creates a missing item and, for service and non-inventory items, a
 * missing income account first. It then appends a filled line to the caller's IInvoiceAdd. Tax
 * placeholder lines add tax lines through AddInvLinesTaxesToReqSet instead of a line of their own.
 * It also sets hasItems and hasExpenses on the MSInvoice it is given. EditInvoiceInventoryItemCost
 * and UpdateExpenseCost are separate loops over the same lines. They edit inventory items and post
 * expense journal entries, and they log errors instead of returning them.
 */
using System;
using System.Linq;
using Interop.QBFC13;

namespace QuickBooksDesktop
{
    partial class QB
    {
        /// <summary>
        /// Passes each inventory line's inventoryItem to EditItemInventory, in line order. An
        /// exception ends the loop at that line, so later lines are not edited, and it is only
        /// logged.
        /// </summary>
        private static void EditInvoiceInventoryItemCost(MSInvoice msInvoice)
        {
            try
            {
                foreach (MSInvoiceLineItem msLine in msInvoice.lineItems)
                {
                    if (msLine.bInventoryItem)
                    {
                        EditItemInventory(msLine.inventoryItem);
                    }
                }
            }
            catch (Exception e)
            {
                Program.WriteToFile(string.Format("EditInvoiceInventoryItemCost: Error {0}", e.Message));
            }
        }

        /// <summary>
        /// Posts one journal entry per expense line through AddJournalEntry_Expenses. Each entry
        /// uses the invoice number, the invoice date and the ship-to customer id. An exception
        /// stops the remaining lines and is only logged.
        /// </summary>
        private static void UpdateExpenseCost(MSInvoice msInvoice)
        {
            try
            {
                foreach (MSInvoiceLineItem msLine in msInvoice.lineItems)
                {
                    if (msLine.iLineType == TransactionLineTypeEnum.Expense)
                    {
                        AddJournalEntry_Expenses(msLine, msInvoice.sInvoiceNumber, msInvoice.dtmDate, msInvoice.CustomerShipTo.sCustomerId);
                    }
                }
            }
            catch (Exception e)
            {
                Program.WriteToFile(string.Format("EditInvoiceInventoryItemCost: Error {0}", e.Message));
            }
        }

        /// <summary>
        /// Returns false as soon as any item, account or tax step fails or an exception is thrown.
        /// Lines appended before that stay in invoiceAdd, and the caller decides what to do with
        /// the request. bMultiSubtotal is used only by the tax placeholder path.
        /// </summary>
        private static bool AddInvLinesToReqSet(MSInvoice msInvoice, IInvoiceAdd invoiceAdd, int iLicenseId, bool bMultiSubtotal)
        {
            // bExec is read only in the "PB" branch below.
            bool bExec = false;
            
            try
            {
                foreach (MSInvoiceLineItem msLine in msInvoice.lineItems)
                {
                        // A missing discount item is created with the line's expense account. A
                        // missing other-charge item below is created with the revenue account
                        // instead.
                        if (msLine.iLineType == TransactionLineTypeEnum.Discount)
                        {
                            if (!QueryDiscountItem(msLine.sItem))
                            {
                                if (!AddDiscountItem(msLine.sItem, msLine.sNewItemDescription, msLine.sAccountExpense))
                                    return false;
                            }
                        }
                        else if (msLine.iLineType == TransactionLineTypeEnum.OtherCharge)
                        {
                            if (!QueryOtherCharge(msLine.sItem))
                            {
                                // The item is created as taxable only when SalesTaxCodeRef is
                                // exactly "TAX". The comparison is ordinal and case-sensitive, so
                                // "Tax" counts as non-taxable.
                                if (!AddOtherChargeItem(msLine.sItem, msLine.sNewItemDescription, msLine.sAccountRevenue, msLine.SalesTaxCodeRef == "TAX"))
                                    return false;
                            }
                        }
                        else if (msLine.iLineType == TransactionLineTypeEnum.Expense)
                        {
                            // Expense lines are also backed by other-charge items, created the
                            // same way as other-charge lines. They still differ below: they get a
                            // quantity and set hasExpenses.
                            if (!QueryOtherCharge(msLine.sItem))
                            {
                                if (!AddOtherChargeItem(msLine.sItem, msLine.sNewItemDescription, msLine.sAccountRevenue, msLine.SalesTaxCodeRef == "TAX"))
                                    return false;
                            }
                        }
                        else 
                        {
                            // A tax placeholder line adds tax lines through the helper, then
                            // continue skips the line append below. It produces no line with its
                            // own item.
                            if (msLine.iLineType == TransactionLineTypeEnum.TaxPlaceHolder)
                            {
                                if (!AddInvLinesTaxesToReqSet(msLine.lineTaxes, invoiceAdd, iLicenseId, bMultiSubtotal))
                                    return false;
                                continue;
                            }

                            // The item check depends on invoice type. "I" checks inventory lines
                            // only, and its non-inventory lines go through with no existence
                            // check. "PB" uses service items. "SB" uses inventory or service
                            // items. Every other type uses inventory or non-inventory items.
                            if (msInvoice.sType.Equals("I") && msLine.bInventoryItem)
                            {
                                if (!CheckQueryInventoryItem(msLine.inventoryItem))
                                {
                                    // AddItemByType gets 0 here, where the purchase order path
                                    // passes the ordered quantity.
                                    if (!AddItemByType(msLine.inventoryItem, 0))
                                        return false;
                                }
                            }
                            else if (msInvoice.sType.Equals("PB"))
                            {
                                // When iLicenseId equals 3716, the service item and account checks
                                // are skipped. The line then references sItem as given.
                                bExec = (iLicenseId == 3716);

                                if (!bExec)
                                {
                                    if (!QueryItemService(msLine.sItem))
                                    {
                                        Program.WriteToFile(string.Format("Item doesn't exist, check for account ({0}) before adding item: {0}", msLine.sAccountRevenue));
                                        // The income account is ensured before the item, so the
                                        // new item can point at it. iAccountType is cast directly
                                        // to ENAccountType.
                                        if (!QueryAccount(msLine.sAccountRevenue))
                                        {
                                            if (!AddAccount(msLine.sAccountRevenue, (ENAccountType)msLine.iAccountType))
                                                return false;
                                        }

                                        if (!AddItemService(msLine.sItem, msLine.SalesTaxCodeRef, msLine.sNewItemDescription, msLine.sAccountRevenue, msLine.dPrice))
                                            return false;
                                    }
                                }
                            }
                            else if (msInvoice.sType.Equals("SB"))
                            {
                                if (msLine.bInventoryItem)
                                {
                                    if (!CheckQueryInventoryItem(msLine.inventoryItem))
                                    {
                                        if (!AddItemByType(msLine.inventoryItem, 0))
                                            return false;
                                    }
                                }
                                else
                                {
                                    // "SB" non-inventory lines follow the same
                                    // account-then-service-item order as "PB", but without the
                                    // license condition.
                                    if (!QueryItemService(msLine.sItem))
                                    {
                                        Program.WriteToFile(string.Format("Item doesn't exist, check for account ({0}) before adding item: {0}", msLine.sAccountRevenue));
                                        if (!QueryAccount(msLine.sAccountRevenue))
                                        {
                                            if (!AddAccount(msLine.sAccountRevenue, (ENAccountType)msLine.iAccountType))
                                                return false;
                                        }

                                        if (!AddItemService(msLine.sItem, msLine.SalesTaxCodeRef, msLine.sNewItemDescription, msLine.sAccountRevenue, msLine.dPrice))
                                            return false;
                                    }
                                }
                            }
                            else
                            {
                                if (msLine.bInventoryItem)
                                {
                                    if (!CheckQueryInventoryItem(msLine.inventoryItem))
                                    {
                                        if (!AddItemByType(msLine.inventoryItem, 0))
                                            return false;
                                    }
                                }
                                else
                                {
                                    if (!QueryItemNonInventory(msLine.sItem))
                                    {
                                        Program.WriteToFile(string.Format("Item doesn't exist, check for account ({0}) before adding item: {0}", msLine.sAccountRevenue));
                                        if (!QueryAccount(msLine.sAccountRevenue))
                                        {
                                            if (!AddAccount(msLine.sAccountRevenue, (ENAccountType)msLine.iAccountType))
                                                return false;
                                        }

                                        // Non-inventory items are created with an empty string as
                                        // the last argument.
                                        if (!AddItemNonInventory(msLine.sItem, msLine.SalesTaxCodeRef, msLine.sNewItemDescription, msLine.sAccountRevenue, msLine.dPrice, ""))
                                            return false;
                                    }
                                }
                            }
                        }

                        // The line is appended only after its item checks pass. A failed check
                        // returns before the append, so no half-filled line is left for that item.
                        IORInvoiceLineAdd invoiceLineAdd =  invoiceAdd.ORInvoiceLineAddList.Append();

                            string formattedItem = "";

                            // Inventory lines reference sItemFormatted and all others reference
                            // sItem. The name has to match the one the item was queried or created
                            // under above.
                            if (msLine.bInventoryItem)
                            {
                                formattedItem = msLine.sItemFormatted;
                            }
                            else
                            {
                                formattedItem = msLine.sItem;
                            }

                            Program.WriteToFile(string.Format("Adding line item: {0}", formattedItem));
                            invoiceLineAdd.InvoiceLineAdd.ItemRef.FullName.SetValue(formattedItem);

                        // Discount and other-charge lines get no quantity. Inventory, service,
                        // non-inventory and expense lines do.
                        if ((msLine.iLineType != TransactionLineTypeEnum.Discount) &&
                            (msLine.iLineType != TransactionLineTypeEnum.OtherCharge))
                        {
                            Program.WriteToFile(string.Format("Adding quantity: {0}", msLine.dQS));
                            invoiceLineAdd.InvoiceLineAdd.Quantity.SetValue(msLine.dQS);
                        }

                        // These flags are only ever set to true here and never reset. A second
                        // call on the same invoice keeps earlier values.
                        if (msLine.iLineType == TransactionLineTypeEnum.Inventory)
                            msInvoice.hasItems = true;

                        if (msLine.iLineType == TransactionLineTypeEnum.Expense)
                            msInvoice.hasExpenses = true;

                        invoiceLineAdd.InvoiceLineAdd.Desc.SetValue(msLine.sDescription);
                        // Rate and amount are rounded separately to 2 decimals with Math.Round's
                        // default to-even rule. For example, a price of 1.125 becomes 1.12, not
                        // 1.13. Amount comes from dLineTotal and is not recomputed from quantity
                        // times rate.
                        Program.WriteToFile(string.Format("Adding Price: {0}", Math.Round(msLine.dPrice, 2)));
                        invoiceLineAdd.InvoiceLineAdd.ORRatePriceLevel.Rate.SetValue(Math.Round(msLine.dPrice, 2));
                        Program.WriteToFile(string.Format("Adding Amount: {0}", Math.Round(msLine.dLineTotal, 2)));
                        invoiceLineAdd.InvoiceLineAdd.Amount.SetValue(Math.Round(msLine.dLineTotal, 2));
                        Program.WriteToFile(string.Format("Adding Date: {0}", msInvoice.dtmDate));
                        // Every line's service date is the invoice date.
                        invoiceLineAdd.InvoiceLineAdd.ServiceDate.SetValue(msInvoice.dtmDate);

                            Program.WriteToFile(string.Format("Adding Tax Code: {0}", msLine.SalesTaxCodeRef));
                            // The tax code is set on every appended line, discount and
                            // other-charge lines included.
                            invoiceLineAdd.InvoiceLineAdd.SalesTaxCodeRef.FullName.SetValue(msLine.SalesTaxCodeRef);

                        if (msLine.bOverrideItemAccountRef)
                        {
                            Program.WriteToFile(string.Format("Adding Account: {0}", msLine.sOverrideAccount));
                            invoiceLineAdd.InvoiceLineAdd.OverrideItemAccountRef.FullName.SetValue(msLine.sOverrideAccount);
                        }

                        // A warehouse is set only when the company preference enables warehouses
                        // and the line names one.
                        if (DB.oAccountingPref.bItemWarehouse)
                        {
                            if (!string.IsNullOrEmpty(msLine.sWarehouse))
                            {
                                Program.WriteToFile(string.Format("Adding Warehouse: {0}", msLine.sWarehouse));
                                invoiceLineAdd.InvoiceLineAdd.InventorySiteRef.FullName.SetValue(msLine.sWarehouse);
                            }
                        }
                }

                // True means every line passed its checks and was appended. Nothing has been sent
                // to QuickBooks yet.
                return true;
            }
            catch (Exception e)
            {
                Program.WriteToFile(string.Format("AddInvLinesToReqSet: Error {0}", e.Message));
                return false;
            }
        }
    }
}
