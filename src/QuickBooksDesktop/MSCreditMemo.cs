/*
 * Header of a credit memo: dates, references, bill-to and ship-to customers, and lists of
 * MSCreditLineItem lines and MSTaxLine taxes, with no logic of its own.
 */
using System;
using System.Collections.Generic;

namespace QuickBooksDesktop
{
    internal class MSCreditMemo
    {
        public string sCreditNumber { get; set; }
        public string sAccountsReceivable { get; set; }
        public DateTime dtmDate { get; set; }
        public string sPONumber { get; set; }
        public string sSalesman { get; set; }
        public string sComments { get; set; }
        public string sWarehouseID { get; set; }
        public string sWarehouseName { get; set; }
        public MSCustomer CustomerBillTo { get; set; }
        public MSCustomer CustomerShipTo { get; set; }
        /// <summary>
        /// Null until assigned, since there is no initializer.
        /// </summary>
        public List<MSCreditLineItem> lineItems { get; set; }
        public List<MSTaxLine> lineTaxes { get; set; }
    }
}
