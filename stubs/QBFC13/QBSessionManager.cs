// Stand-in for QuickBooks Desktop and the QBFC13 SDK's QBSessionManager. The company file is an XML file:
// one element per record under its root, named by its kind (Customer, Vendor, ItemInventory, Invoice, ...),
// holding every value the program set. An empty company file is an XML document with an empty root element.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Xml.Linq;

namespace Interop.QBFC13
{
    public class QBSessionManager
    {
        private static readonly string[] TRANSACTIONS = { "Invoice", "CreditMemo", "PurchaseOrder", "ItemReceipt", "JournalEntry" };
        private XDocument oCompany;
        private string sCompanyFile;
        private long lSequence;

        /// <summary>
        /// This connects to nothing and ignores both arguments, where the SDK's OpenConnection
        /// reaches a running QuickBooks Desktop.
        /// </summary>
        public void OpenConnection(string appID, string appName)
        {
        }

        /// <summary>
        /// The open mode is ignored, and the company file is read whole into memory; nothing
        /// reaches the file until EndSession saves it, whereas QuickBooks writes each change as its
        /// request runs.
        /// </summary>
        public void BeginSession(string qbFile, ENOpenMode openMode)
        {
            if (!File.Exists(qbFile))
                throw new COMException(string.Format("Could not open the company file \"{0}\": the file does not exist.", qbFile));
            oCompany = XDocument.Load(qbFile);
            sCompanyFile = qbFile;
        }

        public string[] QBXMLVersionsForSession
        {
            get { return new[] { "1.0", "2.0", "3.0", "4.0", "5.0", "6.0", "7.0", "8.0", "9.0", "10.0", "11.0", "12.0", "13.0" }; }
        }

        public IMsgSetRequest CreateMsgSetRequest(string country, short major, short minor)
        {
            QBNode requestSet = new QBNode(typeof(IMsgSetRequest), new XElement("MsgSetRequest"), false);
            requestSet.oRequests = new List<QBNode>();
            return (IMsgSetRequest)requestSet.GetTransparentProxy();
        }

        /// <summary>
        /// Every request in the set runs here, even after one has failed, while the SDK by default
        /// stops at the first error.
        /// </summary>
        public IMsgSetResponse DoRequests(IMsgSetRequest request)
        {
            QBNode requestSet = (QBNode)RemotingServices.GetRealProxy(request);
            QBNode responseList = new QBNode(typeof(IResponseList), null, true);
            responseList.oItems = requestSet.oRequests.Select(r => Run(r.oElement)).ToList();
            QBNode responseSet = new QBNode(typeof(IMsgSetResponse), null, true);
            responseSet.oFixed["ResponseList"] = responseList.GetTransparentProxy();
            return (IMsgSetResponse)responseSet.GetTransparentProxy();
        }

        public void EndSession()
        {
            oCompany.Save(sCompanyFile);
        }

        public void CloseConnection()
        {
        }

        private object Run(XElement request)
        {
            string sRequest = request.Name.LocalName;
            int iStatus = 0;
            string sMessage = "Status OK";
            object oDetail = null;
            // Only requests whose names end in Add or Query act here; any other kind, such as an
            // ItemInventoryMod, changes nothing and still answers status 0 with "Status OK", where
            // QuickBooks would carry out the change.
            if (sRequest.EndsWith("Add"))
            {
                string sKind = sRequest.Substring(0, sRequest.Length - 3);
                XElement record = new XElement(sKind, request.Elements());
                bool bTransaction = TRANSACTIONS.Contains(sKind);
                string sName = FullName(record);
                if (!bTransaction && string.IsNullOrEmpty(sName))
                {
                    iStatus = 3090;
                    sMessage = string.Format("There is a missing element: the name of the {0} is empty.", sKind);
                }
                else if (!bTransaction && Records(sKind.StartsWith("Item") ? "Item" : sKind).Any(r => SameName(FullName(r), sName)))
                {
                    iStatus = 3100;
                    sMessage = string.Format("The name \"{0}\" of the list element is already in use.", sName);
                }
                else
                {
                    record.AddFirst(new XElement(bTransaction ? "TxnID" : "ListID", string.Format("{0:X}-{1}", oCompany.Root.Elements().Count() + 1, NextSequence())),
                        new XElement("EditSequence", NextSequence()));
                    oCompany.Root.Add(record);
                    oDetail = QBNode.Make(typeof(IQBBase), record, true);
                }
            }
            else if (sRequest.EndsWith("Query"))
            {
                string sKind = sRequest.Substring(0, sRequest.Length - 5);
                IEnumerable<XElement> found = Records(sKind == "Terms" ? "StandardTerms" : sKind);
                List<string> names = request.Descendants("FullNameList").Elements("Value").Select(v => v.Value).ToList();
                if (names.Count > 0)
                    found = found.Where(r => names.Any(n => SameName(FullName(r), n)));
                XElement nameFilter = request.Descendants("NameFilter").FirstOrDefault();
                if (nameFilter != null)
                {
                    string sCriterion = (string)nameFilter.Element("MatchCriterion");
                    string sPart = ((string)nameFilter.Element("Name") ?? "").ToUpperInvariant();
                    found = found.Where(r =>
                    {
                        string sName = (FullName(r) ?? "").ToUpperInvariant();
                        return sCriterion == "mcStartsWith" ? sName.StartsWith(sPart) : sCriterion == "mcEndsWith" ? sName.EndsWith(sPart) : sName.Contains(sPart);
                    });
                }
                XElement maxReturned = request.Descendants("MaxReturned").FirstOrDefault();
                if (maxReturned != null)
                    found = found.Take((int)maxReturned);
                // each record answered is a copy that carries its full name, as QuickBooks answers list queries
                List<object> items = found.Select(r => sKind == "Item"
                    ? QBNode.Make(typeof(IORItemRet), new XElement("ORItemRet", new XElement(r.Name.LocalName + "Ret", r.Elements())), true)
                    : QBNode.Make(typeof(IQBBase), new XElement(r.Name, new XElement("FullName", FullName(r)), r.Elements()), true)).ToList();
                if (items.Count == 0)
                {
                    iStatus = 1;
                    sMessage = "A query request did not find a matching object in QuickBooks";
                }
                else
                {
                    QBNode retList = new QBNode(typeof(IQBBase), null, true);
                    retList.oItems = items;
                    oDetail = retList.GetTransparentProxy();
                }
            }
            ENResponseType responseType;
            if (!Enum.TryParse("rt" + sRequest + "Rs", out responseType))
                responseType = ENResponseType.rtNA;
            QBNode type = new QBNode(typeof(IQBENResponseTypeType), null, true);
            type.oFixed["GetValue"] = (int)responseType;
            QBNode response = new QBNode(typeof(IResponse), null, true);
            response.oFixed["StatusCode"] = iStatus;
            response.oFixed["StatusMessage"] = sMessage;
            response.oFixed["Detail"] = oDetail;
            response.oFixed["Type"] = type.GetTransparentProxy();
            return response.GetTransparentProxy();
        }

        // the records of a kind; "Item" stands for every kind of item
        private IEnumerable<XElement> Records(string sKind)
        {
            return oCompany.Root.Elements().Where(r => sKind == "Item"
                ? r.Name.LocalName.StartsWith("Item") && r.Name.LocalName != "ItemReceipt"
                : r.Name.LocalName == sKind);
        }

        // a record's full name: its Name behind its parent's full name; a sales rep's is its Initial
        private static string FullName(XElement record)
        {
            switch (record.Name.LocalName)
            {
                case "SalesRep":
                    return (string)record.Element("Initial");
                case "Employee":
                    return string.Join(" ", new[] { "FirstName", "MiddleName", "LastName" }.Select(n => (string)record.Element(n)).Where(n => !string.IsNullOrEmpty(n)));
            }
            string sParent = (string)record.Element("ParentRef")?.Element("FullName");
            string sName = (string)record.Element("Name");
            return string.IsNullOrEmpty(sParent) ? sName : sParent + ":" + sName;
        }

        private static bool SameName(string sName, string sOther)
        {
            return string.Equals(sName, sOther, StringComparison.OrdinalIgnoreCase);
        }

        private string NextSequence()
        {
            lSequence = Math.Max(lSequence + 1, DateTime.UtcNow.Ticks / 10000);
            return lSequence.ToString();
        }
    }
}
