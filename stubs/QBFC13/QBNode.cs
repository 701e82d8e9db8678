// Stand-in for QuickBooks Desktop and the QBFC13 SDK: one generic node stands behind every QBFC13 interface.
// A request node keeps each value the code sets as XML, nested as it was set; a record node reads a kept
// record back (members never set read as null); fixed members and items answer as they were given.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Xml;
using System.Xml.Linq;

namespace Interop.QBFC13
{
    internal class QBNode : RealProxy, IRemotingTypeInfo
    {
        public XElement oElement;
        public bool bRecord;
        public Dictionary<string, object> oFixed = new Dictionary<string, object>();
        public List<object> oItems;
        public List<QBNode> oRequests;
        private QBNode oParent;
        private string sName;

        public QBNode(Type type, XElement element, bool record) : base(type)
        {
            oElement = element;
            bRecord = record;
        }

        public static object Make(Type type, XElement element, bool record)
        {
            return new QBNode(type, element, record).GetTransparentProxy();
        }

        public string TypeName { get; set; }

        /// <summary>
        /// Every cast of the proxy succeeds here, to any interface at all, because this answers
        /// true for each type; a real QBFC13 COM object throws InvalidCastException when cast to an
        /// interface it does not implement.
        /// </summary>
        public bool CanCastTo(Type fromType, object o)
        {
            return true;
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            MethodInfo method = (MethodInfo)call.MethodBase;
            return new ReturnMessage(Answer(method.Name, method.ReturnType, call.Args), null, 0, call.LogicalCallContext, call);
        }

        private XElement Need()
        {
            if (oElement == null)
            {
                XElement parent = oParent.Need();
                oElement = parent.Element(sName);
                if (oElement == null)
                {
                    oElement = new XElement(sName);
                    parent.Add(oElement);
                }
            }
            return oElement;
        }

        private object Answer(string sMethod, Type tReturn, object[] args)
        {
            string sMember = sMethod.StartsWith("get_") ? sMethod.Substring(4) : sMethod;
            object oValue;
            if (oFixed.TryGetValue(sMember, out oValue))
                return oValue;
            if (sMethod.StartsWith("set_"))
            {
                oFixed[sMethod.Substring(4)] = args[0];
                return null;
            }
            switch (sMethod)
            {
                case "get_Count":
                    return oItems != null ? oItems.Count : oElement.Elements().Count();
                case "GetAt":
                    return oItems != null ? oItems[(int)args[0]] : Make(tReturn, oElement.Elements().ElementAt((int)args[0]), true);
                case "SetValue":
                    Need().Value = Format(args[0]);
                    return null;
                case "GetValue":
                    return Parse(oElement.Value, tReturn);
                case "Add":
                    Need().Add(new XElement("Value", Format(args[0])));
                    return null;
                case "Append":
                    XElement item = new XElement(tReturn.Name.Substring(1));
                    Need().Add(item);
                    return Make(tReturn, item, false);
            }
            if (oRequests != null && sMethod.StartsWith("Append") && sMethod.EndsWith("Rq"))
            {
                QBNode request = new QBNode(tReturn, new XElement(sMethod.Substring(6, sMethod.Length - 8)), false);
                oRequests.Add(request);
                return request.GetTransparentProxy();
            }
            XElement child = oElement == null ? null : oElement.Element(sMember);
            if (bRecord || child != null)
                return child == null ? null : Make(tReturn, child, bRecord);
            QBNode member = new QBNode(tReturn, null, false);
            member.oParent = this;
            member.sName = sMember;
            return member.GetTransparentProxy();
        }

        private static string Format(object oValue)
        {
            if (oValue is DateTime)
                return ((DateTime)oValue).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            if (oValue is double)
                return XmlConvert.ToString((double)oValue);
            if (oValue is bool)
                return XmlConvert.ToString((bool)oValue);
            return Convert.ToString(oValue, CultureInfo.InvariantCulture);
        }

        private static object Parse(string sValue, Type tValue)
        {
            if (tValue == typeof(DateTime))
                return DateTime.ParseExact(sValue, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            if (tValue == typeof(double))
                return XmlConvert.ToDouble(sValue);
            if (tValue == typeof(bool))
                return XmlConvert.ToBoolean(sValue);
            if (tValue.IsEnum)
                return Enum.Parse(tValue, sValue);
            return Convert.ChangeType(sValue, tValue, CultureInfo.InvariantCulture);
        }
    }
}
