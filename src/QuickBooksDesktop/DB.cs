/*
 * Wraps one SQL Server connection for the export program: getUserConnectionString builds
 * ConnectionString from msclient.xml, createDBConnection opens dbConn and four shared commands,
 * and later queries run on one of those commands or on a fresh one. getAccountingPreferences and
 * getPreferences load static settings objects that GetMSItem and
 * addSerializedLineItems_MultiSubtotal later read. The add* methods turn billing, line-item and
 * tax-detail rows into MSInvoiceLineItem and MSTaxLine lists. They often hold a reader open on one
 * shared command while helpers query on another, which relies on MultipleActiveResultSets.
 * Low-level readers wrap and rethrow errors, while most higher methods log through
 * Program.WriteToFile and return an empty string, null or false.
 */
using System;
using System.Data;
using System.IO;
using System.Data.SqlClient;
using System.Xml;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;

namespace QuickBooksDesktop
{
    /// <summary>
    /// All members are static, so the whole program shares one connection, one set of shared
    /// commands and one copy of each settings object.
    /// </summary>
    class DB
    {
        /// <summary>
        /// Assigned by createDBConnection. The commands created per call in
        /// getDataFieldOnNewCommand and its overload also run on this connection.
        /// </summary>
        public static SqlConnection dbConn = null;
        /// <summary>
        /// Four reusable commands on dbConn. A command can hold only one open reader, so a method
        /// that keeps a reader open uses a different command from the helpers it calls. For
        /// example, addSerializedLineItems_MultiSubtotal reads on dbCommand4 while GetMSItem uses
        /// dbCommand2 and getAccount uses dbCommand3. Calling a helper that reuses the command
        /// whose reader is still open makes ExecuteReader throw.
        /// </summary>
        public static SqlCommand dbCommand = null;
        public static SqlCommand dbCommand2 = null;
        public static SqlCommand dbCommand3 = null;
        /// <summary>
        /// In this class, dbCommand4 is used only by addSerializedLineItems_MultiSubtotal.
        /// </summary>
        public static SqlCommand dbCommand4 = null;

        /// <summary>
        /// Filled by getAccountingPreferences. Until then every property holds its type default
        /// (false, 0 or null), so sCountryEdition is null before that load.
        /// </summary>
        public static AccountingPreferences oAccountingPref = new AccountingPreferences();
        /// <summary>
        /// Filled by getPreferences.
        /// </summary>
        public static Preferences oPref = new Preferences();

        /// <summary>
        /// Built by getUserConnectionString and read by createDBConnection, so it must be set
        /// before the connection is opened.
        /// </summary>
        public static String ConnectionString
        { get; set; }


        /// <summary>
        /// Reads the database and server names from msclient.xml and stores a connection string.
        /// sLoginCredentials is appended as it stands, so the caller supplies whole key=value
        /// pairs, such as integrated security or a user ID and password. Nothing is caught here: a
        /// missing file, a file with no config element, or one with fewer than two child nodes
        /// throws straight to the caller.
        /// </summary>
        public static void getUserConnectionString(string sLoginCredentials)
        {
            string sServer = "";
            string sDatabase = "";

            // By default msclient.xml is looked for beside the executable.
            string sCurDir = Path.GetDirectoryName(Application.ExecutablePath); // This will get the executable's directory

            // Hack for when its being run on AWS
            string sGetDataAWSDir = @"C:\Users\PhotonUser\My Files\Home Folder";
            // When Program.isRunningAWS accepts the fixed home folder, that folder replaces the
            // executable's directory as the place the XML file is read from.
            if (Program.isRunningAWS(sGetDataAWSDir))
            {
                sCurDir = sGetDataAWSDir;
            }

            XmlDocument DOMDoc = new XmlDocument();
            DOMDoc.Load(string.Format("{0}\\msclient.xml", sCurDir));


            XmlNodeList elemList = DOMDoc.GetElementsByTagName("config");

            // Children are taken by position, not by element name: the first child of the first
            // config element is the database and the second is the server, so swapping them in the
            // file swaps the two values. Trim removes surrounding spaces and line breaks.
            sDatabase = elemList[0].ChildNodes.Item(0).InnerText.Trim();
            // With database DB1, server SRV and credentials Integrated Security=SSPI, the result
            // is Data Source=SRV;Persist Security Info=True;DATABASE=DB1;Integrated
            // Security=SSPI;MultipleActiveResultSets=true. The last setting lets several readers
            // stay open on dbConn at once.
            sServer = elemList[0].ChildNodes.Item(1).InnerText.Trim();

            // For User Login
            ConnectionString = string.Format("Data Source={0};Persist Security Info=True;DATABASE={1};{2};MultipleActiveResultSets=true", sServer, sDatabase, sLoginCredentials);
        }

        /// <summary>
        /// Opens the single connection and creates the four shared commands with empty text; each
        /// query helper sets CommandText before executing. Any failure is rethrown as a plain
        /// Exception carrying only the original message, prefixed with the method name.
        /// </summary>
        public static void createDBConnection()
        {
            try
            {
                dbConn = new SqlConnection(ConnectionString);
                dbConn.Open();
                dbCommand = new SqlCommand("", dbConn);
                dbCommand2 = new SqlCommand("", dbConn);
                dbCommand3 = new SqlCommand("", dbConn);
                dbCommand4 = new SqlCommand("", dbConn);
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("db.createDBConnection(): {0}", e.Message));
            }
        }

        /// <summary>
        /// Returns the first column of the first row as text, or an empty string when the query
        /// returns no rows. A NULL value also comes back empty because DBNull.ToString() is empty,
        /// so callers such as getAccount cannot tell a NULL from a missing row. Parameters already
        /// on cmd are not cleared here. Errors are rethrown with a db.getDataField() prefix.
        /// </summary>
        public static String getDataField(SqlCommand cmd, String sqlText)
        {
            string sValue = "";
            try
            {
                SqlDataReader dr = DB.getDataReader(cmd, sqlText);
                // Only the first row is read; any further rows are ignored.
                dr.Read();
                if (dr.HasRows)
                {
                    sValue = dr.GetValue(0).ToString();
                }

                // Close and Dispose data reader
                dr.Close();

                return sValue;
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("db.getDataField(): {0}", e.Message));
            }
        }

        /// <summary>
        /// Replaces the command's parameters with the given ones, then delegates, so values reach
        /// the server as parameters instead of being written into the SQL text.
        /// </summary>
        private static String getDataField(SqlCommand cmd, String sqlText, params SqlParameter[] parameters)
        {
            setParameters(cmd, parameters);
            return DB.getDataField(cmd, sqlText);
        }

        /// <summary>
        /// Gives the same first-column result as getDataField, but on a command created for this
        /// call, so it can run while every shared command has a reader open. C# picks this overload
        /// when only a SQL string is passed, as addSplitLinesZalnotro does.
        /// </summary>
        public static String getDataFieldOnNewCommand(String sqlText)
        {
            string sValue = "";

            SqlDataReader dr;
            SqlCommand cmd = new SqlCommand("", dbConn);
            try
            {
                // Create a new command
                dr = DB.getDataReader(cmd, sqlText);
                dr.Read();
                if (dr.HasRows)
                {
                    sValue = dr.GetValue(0).ToString();
                }

                // Close and Dispose data reader
                dr.Close();

                return sValue;
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("db.getDataField2(): {0}", e.Message));
            }
        }

        /// <summary>
        /// Parameterised form on a new command. getQBItem and getQBItemDesc resolve to this
        /// overload because they pass a SqlParameter.
        /// </summary>
        private static String getDataFieldOnNewCommand(String sqlText, params SqlParameter[] parameters)
        {
            return DB.getDataField(new SqlCommand("", dbConn), sqlText, parameters);
        }


        /// <summary>
        /// Sets the SQL on cmd and opens a reader. The caller owns the reader and must close it
        /// before cmd runs another query, since ExecuteReader on a command with an open reader
        /// throws. Errors are rethrown with a db.getDataReader() prefix, so a failure through
        /// getDataField reads db.getDataField(): db.getDataReader(): followed by the server
        /// message.
        /// </summary>
        public static SqlDataReader getDataReader(SqlCommand cmd, String sqlText)
        {
            try
            {
                cmd.CommandText = sqlText;
                return cmd.ExecuteReader();
            }
            catch (Exception e)
            {
                throw new Exception("db.getDataReader(): " + e.Message);
            }
        }

        /// <summary>
        /// Parameter overload, used by the invoice builders, GetMSItem and addLineTaxForInvoice.
        /// </summary>
        private static SqlDataReader getDataReader(SqlCommand cmd, String sqlText, params SqlParameter[] parameters)
        {
            setParameters(cmd, parameters);
            return DB.getDataReader(cmd, sqlText);
        }

        private static void setParameters(SqlCommand cmd, SqlParameter[] parameters)
        {
            cmd.Parameters.Clear();
            cmd.Parameters.AddRange(parameters);
        }

        /// <summary>
        /// A null value becomes an empty string, so the parameter always carries a value. In
        /// getAccount, a null description therefore turns the LIKE pattern into '%', which matches
        /// any non-NULL AccountType.
        /// </summary>
        private static SqlParameter getParameter(string sName, object oValue)
        {
            return new SqlParameter(sName, oValue ?? "");
        }


        #region GetAccountingPreferences
        /// <summary>
        /// Loads the first row of tblAccounting_Preferences into oAccountingPref and logs the key
        /// settings. An error, such as a NULL in a column passed to Convert.ToBoolean or a column
        /// of the wrong type for the (int) cast, is logged instead of thrown. Properties assigned
        /// before the failing column keep their new values, and the later ones stay as they were.
        /// </summary>
        public static void getAccountingPreferences()
        {
            SqlDataReader dr = null;
            try
            {
                string sql = "SELECT * FROM tblAccounting_Preferences";

                // Runs on dbCommand. While this reader is open, the company path is fetched on
                // dbCommand2, which depends on MultipleActiveResultSets in the connection string.
                dr = DB.getDataReader(dbCommand, sql);
                dr.Read();

                if (dr.HasRows)
                {
                    // sQBCountry is fixed to US whatever the row holds; the country derived from
                    // the data goes into sCountryEdition below.
                    oAccountingPref.sQBCountry = "US"; // Defaults to US

                    // (int) unboxes directly, so the column must come back as a SQL int; a bigint,
                    // smallint or NULL value throws InvalidCastException.
                    oAccountingPref.iQBFCVersion = (int)dr["lngQBFCVersion"];
                    oAccountingPref.bMultipleCurrencyMode = Convert.ToBoolean(dr["ysnMultipleCurrencyMode"]);
                    oAccountingPref.bItemWarehouse = Convert.ToBoolean(dr["ysnItemWarehouse"]);
                    // The edition comes from a case-sensitive substring test on strPackage. Text
                    // containing US gives US; otherwise text containing CAN gives CAN; anything
                    // else, including an empty value, gives UK. A package containing both, such as
                    // "US CAN", yields US because US is tested first.
                    oAccountingPref.sCountryEdition = dr["strPackage"].ToString().Contains("US") ? "US" : (dr["strPackage"].ToString().Contains("CAN") ? "CAN" : "UK");
                    oAccountingPref.bIncludeWP = Convert.ToBoolean(dr["bIncludeWorkPerformed"]);

                    // The company file path comes from tblOptions, not from the preferences row,
                    // on a second command. If tblOptions is empty it becomes an empty string.
                    oAccountingPref.sCompanyPath = DB.getDataField(dbCommand2, "SELECT QBDBFilePath FROM tblOptions");
                    oAccountingPref.bQBClass = Convert.ToBoolean(dr["ysnQBClass"]);
                    oAccountingPref.bPOItemReceipt = Convert.ToBoolean(dr["bPOItemReceipt"]);
                    oAccountingPref.bMultiSubtotalSB = Convert.ToBoolean(dr["ysnMultiSubtotalSB"]);
                    oAccountingPref.bMultiSubtotalSales = Convert.ToBoolean(dr["ysnMultiSubtotalSales"]);
                    oAccountingPref.bMultiSubTotalPB = Convert.ToBoolean(dr["ysnMultiSubTotal"]);
                    // A NULL export type defaults to 0. Any other value goes through its string
                    // form into int.Parse, so non-integer text throws and ends the load at this
                    // point.
                    oAccountingPref.iAccountExportType = (dr["iAccountExportType"] == null || dr["iAccountExportType"] == DBNull.Value) ? 0 : int.Parse(dr["iAccountExportType"].ToString());
                    // This is a case-sensitive match on the phrase inside strPackage. GetMSItem
                    // reads this flag to choose between supplier name and supplier ID.
                    oAccountingPref.bByCompanyName = dr["strPackage"].ToString().Contains("by Company Name");
                    // Version 12 mode follows the Canadian edition only.
                    // addSerializedLineItems_MultiSubtotal uses it to choose the tax code for
                    // taxed discounts.
                    oAccountingPref.bRunVersion12 = oAccountingPref.sCountryEdition.Equals("CAN");
                    oAccountingPref.bUpdateInventoryCost = Convert.ToBoolean(dr["ysnUpdateInventoryCost"]);
                    oAccountingPref.bUpdateExpenseJE = Convert.ToBoolean(dr["ysnUpdateExpenseJE"]);
                    oAccountingPref.bEnableConsolidateInvoice = Convert.ToBoolean(dr["ysnEnableConsolidateInvoice"]);
                    oAccountingPref.bEnableFixedAssets = Convert.ToBoolean(dr["ysnEnableFixedAssets"]);
                    oAccountingPref.bGeneratePDF = Convert.ToBoolean(dr["bGeneratePDF"]);
                    

                    // The settings are logged only when a row was found, so an empty table leaves
                    // no settings in the log.
                    Program.WriteToFile(String.Format("QBFC Version selected is set to {0}", oAccountingPref.iQBFCVersion));
                    Program.WriteToFile(String.Format("QB Multiple Currency setting is {0}", oAccountingPref.bMultipleCurrencyMode));
                    Program.WriteToFile(String.Format("QB Site Location setting is {0}", oAccountingPref.bItemWarehouse));
                    Program.WriteToFile(String.Format("Country Edition is set to {0}", oAccountingPref.sCountryEdition));
                    Program.WriteToFile(String.Format("Include Work Performed setting is {0}", oAccountingPref.bIncludeWP));
                    Program.WriteToFile(String.Format("QB Company File is {0}", oAccountingPref.sCompanyPath));
                    Program.WriteToFile(String.Format("Update the cost account for expenses setting is {0}", oAccountingPref.bUpdateExpenseJE));
                    Program.WriteToFile(String.Format("Include consolidated invoices as a single transaction setting is {0}", oAccountingPref.bEnableConsolidateInvoice));
                    Program.WriteToFile(String.Format("Generate PDF setting is {0}", oAccountingPref.bGeneratePDF));
                }
                // Close and Dispose data reader
                dr.Close();
                dr.Dispose();
            }
            catch (Exception e)
            {
                // dr is still null when getDataReader itself failed, hence the check before
                // closing.
                if (dr != null && !dr.IsClosed)
                {
                    dr.Close();
                }
                Program.WriteToFile(String.Format("db.getAccountingPreferences \r\n Error = {0}", e.ToString()));
            }
        }
        #endregion

        #region GetPreferences
        /// <summary>
        /// Loads three flags from the first row of tblPreferences into oPref and logs them. Unlike
        /// getAccountingPreferences, it logs even when the table is empty, and in that case the
        /// logged flags are whatever oPref already held. Errors are logged, and oPref keeps the
        /// values set before the failure.
        /// </summary>
        public static void getPreferences()
        {
            try
            {
                string sql = "SELECT * FROM tblPreferences";

                SqlDataReader dr = DB.getDataReader(dbCommand, sql);
                dr.Read();

                if (dr.HasRows)
                {
                    oPref.bAllShipToTaxes = Convert.ToBoolean(dr["ysnAllShipToTaxes"]);
                    oPref.bRateByTechnician = Convert.ToBoolean(dr["ysnRateByTechnician"]);
                    oPref.bUpdateRentalStatus = Convert.ToBoolean(dr["ysnUpdateRentalStatus"]);
                }
                // Close and Dispose data reader
                dr.Close();
                dr.Dispose();

                Program.WriteToFile(String.Format("Tax by Location on PB is {0}", oPref.bAllShipToTaxes));
                Program.WriteToFile(String.Format("Rate by Technician setting is {0}", oPref.bRateByTechnician));
                Program.WriteToFile(String.Format("Rental Status setting is {0}", oPref.bUpdateRentalStatus));
            }
            catch (Exception e)
            {
                Program.WriteToFile(String.Format("db.getPreferences \r\n Error = {0}", e.ToString()));
            }
        }
        #endregion

        /// <summary>
        /// Returns lngIdentifier from the first tblMillennium row as an int. An empty table yields
        /// an empty string, which Convert.ToInt32 rejects with a FormatException. That exception,
        /// like any query error, reaches the caller because nothing here catches it.
        /// </summary>
        public static int getLicenseId()
        {
            return Convert.ToInt32(DB.getDataField(dbCommand, "SELECT lngIdentifier FROM tblMillennium"));
        }

        /// <summary>
        /// Looks up an AccountNumber in tblAccounting_Accounts. When sIdentifier is "CATEGORY",
        /// sAccountType supplies the type and sDescription is matched as a name prefix:
        /// getAccount("R", "CATEGORY", "Service Supplies") runs Type='R' AND AccountType LIKE
        /// 'Service Supplies%'. Otherwise sAccountType selects the filter. An empty or NULL result
        /// falls back to the Suspense account. Errors are logged and give an empty string.
        /// </summary>
        public static string getAccount(string sAccountType, string sIdentifier, string sDescription)
        {
            try
            {
                string sql = "SELECT AccountNumber FROM tblAccounting_Accounts WHERE ";
                // Equals is called on sIdentifier, so a null identifier throws here and ends in
                // the catch below with an empty result.
                if (sIdentifier.Equals("CATEGORY"))
                {
                    sql += "Type=@sAccountType AND AccountType Like @sDescription + '%'";
                }
                else
                {
                    // T, CR, CER, MR, MER, TR and LR fix the type and match AccountType by the
                    // sDescription prefix, with T also requiring an ID. R, ER, A, C, EEXP and
                    // BySECCategory match a type plus an ID taken from sIdentifier. Where an ID is
                    // used, sIdentifier is written into the SQL text, so it must be numeric for
                    // the statement to parse.
                    switch (sAccountType)
                    {
                        // N treats sIdentifier as the exact AccountType;
                        // addPeriodInvoicebyLocation passes "Period Billing Revenue" this way.
                        case "N":
                            sql += "AccountType=@sIdentifier";
                            break;
                        case "T":
                            sql += string.Format("Type='T' AND AccountType Like @sDescription + '%' AND ID = {0}", sIdentifier);
                            break;
                        case "ZT":
                            // ZT filters by type alone, so whichever matching row the server
                            // returns first is used. addSerializedLineItems_MultiSubtotal uses
                            // this result as a sales tax code on discounts.
                            sql += string.Format("Type='{0}'", sAccountType);
                            break;
                        case "CR":
                            sql += "Type='CR' AND AccountType Like @sDescription + '%'";
                            break;
                        case "CER":
                            sql += "Type='CER' AND AccountType Like @sDescription + '%'";
                            break;
                        case "MR":
                            sql += "Type='MR' AND AccountType Like @sDescription + '%'";
                            break;
                        case "MER":
                            sql += "Type='MER' AND AccountType Like @sDescription + '%'";
                            break;
                        case "TR":
                            sql += "Type='TR' AND AccountType Like @sDescription + '%'";
                            break;
                        case "LR":
                            sql += "Type='LR' AND AccountType Like @sDescription + '%'";
                            break;
                        case "R":
                            sql += string.Format("Type='R' AND ID={0}", sIdentifier);
                            break;
                        case "ER":
                            sql += string.Format("Type='ER' AND ID={0}", sIdentifier);
                            break;
                        case "A":
                            sql += string.Format("Type='A' AND ID={0}", sIdentifier);
                            break;
                        case "C":
                            sql += string.Format("Type='C' AND ID={0}", sIdentifier);
                            break;
                        case "EEXP":
                            sql += string.Format("Type='EEXP' AND ID={0}", sIdentifier);
                            break;
                        // BySECCategory builds the same filter as R. addByCategory passes a
                        // category ID through it.
                        case "BySECCategory":
                            sql += string.Format("Type='R' AND ID={0}", sIdentifier);
                            break;
                        // Any code not listed is compared with AccountType instead of Type.
                        default:
                            sql += "AccountType=@sAccountType";
                            break;
                    }
                }

                // All three parameters are supplied every time, even though each filter uses only
                // some of them; the server ignores the rest. dbCommand3 lets this lookup run while
                // callers hold readers on dbCommand, dbCommand2 or dbCommand4.
                string sAccount = DB.getDataField(dbCommand3, sql, getParameter("@sAccountType", sAccountType), getParameter("@sIdentifier", sIdentifier), getParameter("@sDescription", sDescription));

                // Pick the suspense account if there are no accounts
                if (String.IsNullOrEmpty(sAccount))
                {
                    // The fallback runs on the same command without clearing its parameters, which
                    // are still attached but not referenced. If no Suspense row exists either, the
                    // empty string is returned.
                    sAccount = DB.getDataField(dbCommand3, "SELECT AccountNumber FROM tblAccounting_Accounts WHERE AccountType = 'Suspense'");
                }
                
                return sAccount;
            }
            catch (Exception e)
            {
                Program.WriteToFile(String.Format("db.getAccount: Error {0}", e.Message));
                return "";
            }
        }

        /// <summary>
        /// Returns "class / number" for the model of the equipment that owns meter lSEMID; class X
        /// and number 100 give "X / 100". It returns an empty string when nothing matches or after
        /// a logged error. Under SQL Server's default null handling, a NULL class or number makes
        /// the whole name NULL, which also reads back as an empty string.
        /// </summary>
        public static string getMeterMCMN(int lSEMID)
        {
            try
            {
                string sMeterInfo = "";
                string sql = string.Format("SELECT [strModelClass] + ' / ' + [strModelNumber] AS Name FROM    tblServiceEquipmentMeter INNER JOIN tblServiceEquipment ON tblServiceEquipmentMeter.lngSEID = tblServiceEquipment.lngSEID INNER JOIN tblMCMN ON tblServiceEquipment.lngMCMNID = tblMCMN.lngMCMNID WHERE(tblServiceEquipmentMeter.lngSEMID = {0})", lSEMID);

                SqlDataReader dr = DB.getDataReader(dbCommand3, sql);
                dr.Read();

                if (dr.HasRows)
                {
                    sMeterInfo = dr["Name"].ToString();
                }

                dr.Close();
                dr.Dispose();

                return sMeterInfo;
            }
            catch (Exception e)
            {
                Program.WriteToFile(String.Format("db.getMeterMCMN \r\n Error = {0}", e.ToString()));
                return "";
            }
        }


        /// <summary>
        /// Builds a text such as " - Serial Number:S1 (Black)" from the equipment serial number and
        /// the name of meter lSEMID, with the leading " - " included. The result is an empty string
        /// when no row matches or after a logged error.
        /// </summary>
        public static string getMeterInfo(int lSEMID)
        {
            try
            {
                string sMeterInfo = "";
                string sql = string.Format("SELECT tblServiceEquipment.strSerialNumber, tblServiceEquipmentMeter.strMeterName FROM tblServiceEquipment INNER JOIN tblServiceEquipmentMeter ON tblServiceEquipment.lngSEID = tblServiceEquipmentMeter.lngSEID WHERE(tblServiceEquipmentMeter.lngSEMID = {0})", lSEMID);

                SqlDataReader dr = DB.getDataReader(dbCommand3, sql);
                dr.Read();
                if (dr.HasRows)
                {
                    sMeterInfo = string.Format(" - Serial Number:{0} ({1})", dr["strSerialNumber"].ToString(), dr["strMeterName"].ToString());
                }

                dr.Close();
                dr.Dispose();

                return sMeterInfo;
            }
            catch (Exception e)
            {
                Program.WriteToFile(String.Format("db.getMeterInfo \r\n Error = {0}", e.ToString()));
                return "";
            }
        }

        /// <summary>
        /// Looks up the tblQBItems name stored for an item type key, on a fresh command so it can
        /// be called while shared commands have open readers. A key with no row gives an empty
        /// string, and query errors propagate to the caller.
        /// </summary>
        public static string getQBItem(string sValue)
        {
            return DB.getDataFieldOnNewCommand("SELECT sName FROM tblQBItems WHERE sItemType =@sItemType", getParameter("@sItemType", sValue));
        }

        /// <summary>
        /// Same lookup as getQBItem, but returns the sDesc column; callers pass the same key to
        /// both methods to fill an item and its description.
        /// </summary>
        public static string getQBItemDesc(string sValue)
        {
            return DB.getDataFieldOnNewCommand("SELECT sDesc FROM tblQBItems WHERE sItemType =@sItemType", getParameter("@sItemType", sValue));
        }

        public static void updateExportFlag(string sType, string sIdentifier)
        {
            try
            {
                string SQLText = "";
                switch (sType)
                {
                    case "I":
                        SQLText = "UPDATE tblInvoice SET ysnExported=1 WHERE strInvoiceNumber=@sIdentifier";
                        break;
                    case "P":
                        SQLText = "UPDATE tblPO SET ysnExported=1 WHERE strPONumber=@sIdentifier";
                        break;
                    case "CUST":
                        SQLText = "UPDATE tblCustomers SET ysnExported=1 WHERE CustomerID=@sIdentifier";
                        break;
                    case "SUP":
                        SQLText = "UPDATE tblSuppliers SET ysnExported=1 WHERE SupplierID=@sIdentifier";
                        break;
                    case "ITEM":
                        SQLText = "UPDATE tblInventory SET ysnExported=1 WHERE ItemNumber=@sIdentifier";
                        break;
                    case "C":
                        // C writes sIdentifier into the statement as a number, so it must be
                        // numeric text; the @sIdentifier parameter is still attached but unused.
                        SQLText = string.Format("UPDATE tblInvoice SET ysnExported=1 WHERE lngConsolidateID={0}", sIdentifier);
                        break;
                    case "CR":
                        SQLText = "UPDATE tblCreditMemo SET ysnExported=1 WHERE strCreditNumber=@sIdentifier";
                        break;
                }

                // Parameters are replaced before the text is set, so values left on dbCommand by
                // an earlier caller cannot leak into this statement.
                setParameters(DB.dbCommand, new SqlParameter[] { getParameter("@sIdentifier", sIdentifier) });
                DB.dbCommand.CommandText = SQLText;
                DB.dbCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Program.WriteToFile(e.Message);
            }
        }

        /// <summary>
        /// Builds initials from words separated by commas or spaces, skipping empty pieces: "smith,
        /// john a" splits into smith, john and a and gives "SJA". An empty or separator-only name
        /// gives an empty string. A null name throws NullReferenceException because nothing catches
        /// it. ToUpper uses the current culture.
        /// </summary>
        public static string GetInitials(string name)
        {
            var initials = name.Split(new[] { ",", " " }, StringSplitOptions.RemoveEmptyEntries);
            var s = "";

            foreach (var word in initials)
            {
                s += word.Substring(0, 1).ToUpper();
            }
            return s;
        }

        /// <summary>
        /// Reports whether other-charge or expense line iLineNumber has any tax detail row, by
        /// fetching the first lngTaxID. Any other line type leaves the SQL empty, so getDataField
        /// throws. The catch turns that, and every other error, into false.
        /// </summary>
        public static bool isLineTaxable(int iLineNumber, TransactionLineTypeEnum lineType)
        {
            try
            {
                string sql = "";

                switch (lineType)
                {
                    case TransactionLineTypeEnum.OtherCharge:
                        sql = string.Format("SELECT lngTaxID FROM tblInvoiceOCTaxDetail WHERE lngOCID={0}", iLineNumber);
                        break;
                    case TransactionLineTypeEnum.Expense:
                        sql = string.Format("SELECT lngTaxID FROM tblInvoiceExpTaxDetail WHERE lngExpID={0}", iLineNumber);
                        break;
                }

                string sExists = DB.getDataField(dbCommand3, sql);

                return (!string.IsNullOrEmpty(sExists));
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Gathers the per-line tax lists of an invoice into one list in line order, skipping lines
        /// whose lineTaxes is null. An invoice with no lines gives an empty list. If lineItems is
        /// null, the loop throws, the error is logged and null is returned, so callers see either
        /// an empty list or null.
        /// </summary>
        public static List<MSTaxLine> copyInvoiceLineTaxes(MSInvoice invoice)
        {
            try
            {
                List<MSTaxLine> taxList = new List<MSTaxLine>();
                foreach (MSInvoiceLineItem item in invoice.lineItems)
                {
                    if (item.lineTaxes != null)
                    {
                        taxList.AddRange(item.lineTaxes);
                    }
                }
                return taxList;
            }
            catch (Exception e)
            {
                Program.WriteToFile(string.Format("copyInvoiceLineTaxes: Error {0}", e.Message));
                return null;
            }
        }

        /// <summary>
        /// Flattens credit memo line taxes the same way as copyInvoiceLineTaxes.
        /// </summary>
        public static List<MSTaxLine> copyCreditMemoLineTaxes(MSCreditMemo creditMemo)
        {
            try
            {
                List<MSTaxLine> taxList = new List<MSTaxLine>();
                foreach (MSCreditLineItem item in creditMemo.lineItems)
                {
                    if (item.lineTaxes != null)
                    {
                        taxList.AddRange(item.lineTaxes);
                    }
                }
                return taxList;
            }
            catch (Exception e)
            {
                Program.WriteToFile(string.Format("copyCreditMemoLineTaxes: Error {0}", e.Message));
                return null;
            }
        }

        /// <summary>
        /// Flattens purchase order line taxes the same way as copyInvoiceLineTaxes.
        /// </summary>
        public static List<MSTaxLine> copyPOLineTaxes(MSPurchaseOrder po)
        {
            try
            {
                List<MSTaxLine> taxList = new List<MSTaxLine>();
                foreach (MSPOLineItem item in po.lineItems)
                {
                    if (item.lineTaxes != null)
                    {
                        taxList.AddRange(item.lineTaxes);
                    }
                }
                return taxList;
            }
            catch (Exception e)
            {
                Program.WriteToFile(string.Format("copyPOeLineTaxes: Error {0}", e.Message));
                return null;
            }
        }


        /// <summary>
        /// Builds one or two period-charge lines from dAmount, choosing the shape by the
        /// description of contract msInvoice.iSECID. dTax only decides between the TAX and NON
        /// codes. The tax amounts come from the detail rows of line lLineNumber through addLineTax.
        /// Any error is logged and gives null.
        /// </summary>
        public static List<MSInvoiceLineItem> addSplitLinesZalnotro(MSInvoice msInvoice, double dAmount, double dTax, int lLineNumber)
        {
            try
            {
                List<MSInvoiceLineItem> invLines = new List<MSInvoiceLineItem>();

                // The item name and description both come from the tblQBItems row keyed by
                // QB.ITEM_PB, each on a fresh command.
                string sItem = DB.getQBItem(QB.ITEM_PB);
                string sDescription = DB.getQBItemDesc(QB.ITEM_PB);
                // The contract description is fetched on a new command. When the contract is not
                // found it is an empty string, which fails the SUPPLIES test and leads to the
                // single-line case.
                string sContractDescription = DB.getDataFieldOnNewCommand(string.Format("SELECT tblContract.strDescription FROM tblContract INNER JOIN tblServiceEquipmentContract ON tblContract.strContractID = tblServiceEquipmentContract.strContractID WHERE(tblServiceEquipmentContract.lngSECID = {0})", msInvoice.iSECID));

                // The test ignores case: a description containing "supplies" in any casing takes
                // the split branch.
                if (!(sContractDescription.ToUpper().Contains("SUPPLIES")))
                {
                    MSInvoiceLineItem inv = new MSInvoiceLineItem();
                    inv.sItem = sItem;
                    inv.dQS = 1;
                    inv.sDescription = sDescription;
                    inv.sNewItemDescription = inv.sDescription;
                    inv.dPrice = dAmount;
                    inv.dLineTotal = inv.dPrice;
                    inv.SalesTaxCodeRef = dTax > 0 ? "TAX" : "NON";
                    inv.iLineType = TransactionLineTypeEnum.PeriodCharge;
                    // With type INV and a period-charge line, addLineTax reads
                    // tblInvoiceLineItemTaxDetail for lLineNumber.
                    inv.lineTaxes = DB.addLineTax(lLineNumber, TransactionLineTypeEnum.PeriodCharge, "INV");

                    invLines.Add(inv);
                }
                else
                {
                    // The first line gets 35 percent rounded to cents and the second gets the
                    // rest, so the two parts add back to dAmount. For 10.07, 35 percent is 3.5245,
                    // rounded to 3.52, leaving a remainder of 6.55. Math.Round here rounds halves
                    // to even.
                    double dAmount1 = Math.Round((dAmount * 0.35), 2);

                    MSInvoiceLineItem inv1 = new MSInvoiceLineItem();
                    inv1.sItem = sItem;
                    inv1.dQS = 1;
                    inv1.sDescription = sDescription;
                    inv1.sNewItemDescription = inv1.sDescription;
                    inv1.dPrice = dAmount1;
                    inv1.dLineTotal = inv1.dPrice;
                    inv1.SalesTaxCodeRef = dTax > 0 ? "TAX" : "NON";
                    inv1.iLineType = TransactionLineTypeEnum.PeriodCharge;
                    // The 35 percent part goes to the R account whose name starts with Service
                    // Supplies, and that account also overrides the item's own account.
                    inv1.sAccountRevenue = DB.getAccount("R", "CATEGORY", "Service Supplies");
                    inv1.bOverrideItemAccountRef = true;
                    inv1.sOverrideAccount = inv1.sAccountRevenue;

                    invLines.Add(inv1);

                    MSInvoiceLineItem inv2 = new MSInvoiceLineItem();
                    inv2.sItem = sItem;
                    inv2.dQS = 1;
                    inv2.sDescription = sDescription;
                    inv2.sNewItemDescription = inv2.sDescription;
                    inv2.dPrice = Math.Round((dAmount - dAmount1), 2);
                    inv2.dLineTotal = inv2.dPrice;
                    inv2.SalesTaxCodeRef = dTax > 0 ? "TAX" : "NON";
                    inv2.iLineType = TransactionLineTypeEnum.PeriodCharge;
                    // The remainder goes to the C account with the same name prefix. Only this
                    // second line carries the tax detail list, so the taxes appear once for the
                    // pair.
                    inv2.sAccountRevenue = DB.getAccount("C", "CATEGORY", "Service Supplies");
                    inv2.bOverrideItemAccountRef = true;
                    inv2.sOverrideAccount = inv2.sAccountRevenue;
                    inv2.lineTaxes = DB.addLineTax(lLineNumber, TransactionLineTypeEnum.PeriodCharge, "INV");

                    invLines.Add(inv2);
                }
                return invLines;
            }
            catch (Exception e)
            {
                Program.WriteToFile(string.Format("addSplitLinesZalnotro: Error {0}", e.Message));
                return null;
            }
        }

        /// <summary>
        /// Builds one period-charge line per equipment category on the invoice, summing period
        /// charge, meter charge and tax over all billing detail rows in that category. Each price
        /// is the sum of the two charges rounded to cents. The revenue account is the R account
        /// whose ID equals the category ID. Errors are logged and give null.
        /// </summary>
        public static List<MSInvoiceLineItem> addByCategory(MSInvoice msInvoice)
        {
            try
            {
                List<MSInvoiceLineItem> invLines = new List<MSInvoiceLineItem>();
                string sql = "";
                SqlDataReader dr = null;
                int iSortOrder = 0;
                bool bTaxGenerated = false;

                // Name is wrapped in MIN because the query groups by category ID only. There is no
                // ORDER BY, so the server decides which category comes first and therefore carries
                // the taxes.
                sql = "SELECT tblServiceEquipment.lngCategoryID, Sum(tblInvoicePeriodBillingDetails.dblPeriodCharge) AS dblPeriodCharge, Sum(tblInvoicePeriodBillingDetails.dblMeterCharge) AS dblMeterCharge, min(tblCategory.Name) AS Name, Sum(tblInvoicePeriodBillingDetails.dblTax) AS dblCatTax FROM tblCategory INNER JOIN(tblServiceEquipment INNER JOIN tblInvoicePeriodBillingDetails ON tblServiceEquipment.lngSEID = tblInvoicePeriodBillingDetails.lngSEID) ON tblCategory.CategoryID = tblServiceEquipment.lngCategoryID WHERE tblInvoicePeriodBillingDetails.strInvoiceNumber = @sInvoiceNumber GROUP BY tblServiceEquipment.lngCategoryID";

                // The reader stays open on dbCommand while getAccount and addLineTaxForInvoice run
                // on dbCommand3 inside the loop.
                dr = DB.getDataReader(dbCommand, sql, getParameter("@sInvoiceNumber", msInvoice.sInvoiceNumber));
                while (dr.Read())
                {
                    MSInvoiceLineItem inv = new MSInvoiceLineItem();
                    inv.sItem = dr["Name"].ToString();
                    inv.dQS = 1;
                    inv.sDescription = string.Format("Period Billing charges for Service Contract {0}", msInvoice.iSECID);
                    inv.sNewItemDescription = string.Format("{0} contract charges", inv.sItem);
                    inv.dTax = Convert.ToDouble(dr["dblCatTax"]);
                    inv.dPeriodCharge = Convert.ToDouble(dr["dblPeriodCharge"]);
                    inv.dMeterCharge = Convert.ToDouble(dr["dblMeterCharge"]);
                    inv.dPrice = Math.Round((inv.dPeriodCharge + inv.dMeterCharge),2);
                    inv.lCategoryID = Convert.ToInt32(dr["lngCategoryID"]);
                    inv.dLineTotal = inv.dPrice;
                    inv.sAccountRevenue = DB.getAccount("BySECCategory", inv.lCategoryID.ToString(), "");
                    // Sort order counts up from 0 in reader order.
                    inv.iSortOrder = iSortOrder++;
                    inv.SalesTaxCodeRef = inv.dTax > 0 ? "TAX" : "NON";
                    inv.iLineType = TransactionLineTypeEnum.PeriodCharge;

                    // The taxes of every line on the invoice are attached to the first category
                    // line only, so they are not repeated for each category; later lines have no
                    // tax list.
                    if (!bTaxGenerated)
                    {
                        inv.lineTaxes = DB.addLineTaxForInvoice(msInvoice.sInvoiceNumber);
                        bTaxGenerated = true;
                    }

                    invLines.Add(inv);
                }

                // Close and Dispose data reader
                dr.Close();
                dr.Dispose();

                return invLines;

            }
            catch (Exception e)
            {
                Program.WriteToFile(string.Format("addByCategory: Error {0}", e.Message));
                return null;
            }
        }

        /// <summary>
        /// Like addByCategory, but emits a revenue line and a tax placeholder for each combination
        /// of category and tax item, using the tax group of each billing detail row. Three kinds of
        /// query on dbCommand feed it: plain detail rows, consolidated meter charges, and the
        /// category and taxes of each consolidation's first equipment. The rows are merged and
        /// summed before any lines are built. Errors are logged and give null.
        /// </summary>
        public static List<MSInvoiceLineItem> addByCategoryLocationTax(MSInvoice msInvoice)
        {
            try
            {
                List<MSInvoiceLineItem> invLines = new List<MSInvoiceLineItem>();

                List<CategoryLine> lstLines = new List<CategoryLine>();
                List<ConsolidatedCharge> conCharges = new List<ConsolidatedCharge>();
            
                string sql = "";

                SqlDataReader dr = null;
                

                int iSortOrder = 0;

                // Each detail row with a positive period or meter charge is joined to every tax in
                // its tax group. A row whose group holds two taxes therefore yields two
                // CategoryLine entries, each carrying that row's full charges and dblTax. Rows are
                // ordered by category name.
                sql = "SELECT tblServiceEquipment.lngCategoryID, tblInvoicePeriodBillingDetails.dblPeriodCharge AS dblPeriodCharge, tblInvoicePeriodBillingDetails.dblMeterCharge AS dblMeterCharge, tblCategory.Name AS Name, tblInvoicePeriodBillingDetails.dblTax AS dblCatTax, tblInvoicePeriodBillingDetails.lngLineNumber, tblTaxList.TaxID, tblTaxList.TaxRate, tblTaxList.TaxCode FROM(tblCategory INNER JOIN(tblServiceEquipment INNER JOIN tblInvoicePeriodBillingDetails ON tblServiceEquipment.lngSEID = tblInvoicePeriodBillingDetails.lngSEID) ON tblCategory.CategoryID = tblServiceEquipment.lngCategoryID) INNER JOIN(tblTaxList INNER JOIN tblTaxDetail ON tblTaxList.TaxID = tblTaxDetail.TaxID) ON tblInvoicePeriodBillingDetails.lngTaxGroupID = tblTaxDetail.GroupID WHERE (((tblInvoicePeriodBillingDetails.dblPeriodCharge) > 0) AND((tblInvoicePeriodBillingDetails.strInvoiceNumber) = @sInvoiceNumber)) OR(((tblInvoicePeriodBillingDetails.dblMeterCharge) > 0) AND((tblInvoicePeriodBillingDetails.strInvoiceNumber) = @sInvoiceNumber)) ORDER BY tblCategory.Name";

                dr = DB.getDataReader(dbCommand, sql, getParameter("@sInvoiceNumber", msInvoice.sInvoiceNumber));
                while (dr.Read())
                {
                    CategoryLine line = new CategoryLine();
                    line.sName = dr["Name"].ToString();
                    line.dTax = Convert.ToDouble(dr["dblCatTax"]);
                    line.dPeriodCharge = Convert.ToDouble(dr["dblPeriodCharge"]);
                    line.dMeterCharge = Convert.ToDouble(dr["dblMeterCharge"]);
                    line.dPrice = line.dPeriodCharge + line.dMeterCharge;
                    line.lCategoryID = Convert.ToInt32(dr["lngCategoryID"]);
                    line.lTaxID = (int)dr["TaxID"];
                    line.sTaxCode = dr["TaxCode"].ToString();
                    line.dTaxRate = Convert.ToDouble(dr["TaxRate"]);

                    lstLines.Add(line);
                }
                dr.Close();

                // Second pass: detail rows of this invoice that belong to a consolidation and have
                // a positive meter charge. Only the charge, tax and consolidation ID are kept
                // here; the category is looked up per row below.
                sql = "SELECT lngConsolidateID, dblMeterCharge, dblTax AS dblCatTax FROM tblInvoicePeriodBillingDetails WHERE (tblInvoicePeriodBillingDetails.strInvoiceNumber = @sInvoiceNumber) AND (lngConsolidateID is not null) AND(dblMeterCharge > 0)";
                dr = DB.getDataReader(dbCommand, sql, getParameter("@sInvoiceNumber", msInvoice.sInvoiceNumber));
                while (dr.Read())
                {
                    ConsolidatedCharge con = new ConsolidatedCharge();
                    con.dTax = Convert.ToDouble(dr["dblCatTax"]);
                    con.dMeterCharge = Convert.ToDouble(dr["dblMeterCharge"]);
                    // (int) requires lngConsolidateID to come back as a SQL int.
                    con.lConsolidatedID = (int)dr["lngConsolidateID"];
                    conCharges.Add(con);
                }
                dr.Close();

                // Each consolidated charge takes the category and taxes of the first equipment in
                // its consolidation. RANK orders rows by lngSEID, then lngSEMID, and SE = 1 keeps
                // every row tied for first, which is one row per tax in that equipment's group.
                // The consolidation ID is written into the SQL as a number.
                foreach (ConsolidatedCharge con in conCharges)
                {
                    sql = string.Format("WITH FirstSE AS (SELECT RANK() OVER (ORDER BY tblInvoicePeriodBillingDetails.lngSEID, tblInvoicePeriodBillingDetails.lngSEMID) AS SE,tblCategory.CategoryID, tblCategory.Name, tblTaxList.TaxID, tblTaxList.TaxRate, tblTaxList.TaxCode FROM tblTaxList INNER JOIN tblTaxDetail ON tblTaxList.TaxID = tblTaxDetail.TaxID INNER JOIN tblInvoicePeriodBillingDetails INNER JOIN tblServiceEquipment ON tblInvoicePeriodBillingDetails.lngSEID = tblServiceEquipment.lngSEID INNER JOIN tblCategory ON tblServiceEquipment.lngCategoryID = tblCategory.CategoryID ON tblTaxDetail.GroupID = tblInvoicePeriodBillingDetails.lngTaxGroupID WHERE(tblInvoicePeriodBillingDetails.strInvoiceNumber = @sInvoiceNumber) AND(tblInvoicePeriodBillingDetails.lngConsolidateID = {0})) SELECT CategoryID, Name, TaxID, TaxRate, TaxCode FROM FirstSE WHERE SE = 1 ", con.lConsolidatedID);
                    dr = DB.getDataReader(dbCommand, sql, getParameter("@sInvoiceNumber", msInvoice.sInvoiceNumber));
                    while (dr.Read())
                    {
                        CategoryLine line = new CategoryLine();
                        line.sName = dr["Name"].ToString();
                        // These entries carry the consolidated meter charge and tax, and
                        // dPeriodCharge stays at its default of 0.
                        line.dTax = con.dTax;
                        line.dMeterCharge = con.dMeterCharge;
                        line.dPrice = con.dMeterCharge;
                        line.lCategoryID = (int)dr["CategoryID"];
                        line.lTaxID = (int)dr["TaxID"];
                        line.sTaxCode = dr["TaxCode"].ToString();
                        line.dTaxRate = Convert.ToDouble(dr["TaxRate"]);

                        lstLines.Add(line);
                    }
                    dr.Close();
                }

                // Entries with the same name, tax ID, category, tax code and rate merge into one,
                // with tax and charges summed and dPrice recomputed from the sums. For example,
                // two Copiers rows under tax 5, with period/meter charges of 30/0 and 20/10,
                // become one entry with period 50, meter 10 and price 60.
                List<CategoryLine> lstLinesGrouped = lstLines.GroupBy(x => new { x.sName, x.lTaxID, x.lCategoryID, x.sTaxCode, x.dTaxRate })
                        .Select(y => new CategoryLine()
                        {
                            sName = y.Key.sName,
                            lTaxID = y.Key.lTaxID,
                            sTaxCode = y.Key.sTaxCode,
                            dTaxRate = y.Key.dTaxRate,
                            dTax = y.Sum(t => t.dTax),
                            dPeriodCharge = y.Sum(t => t.dPeriodCharge),
                            dMeterCharge = y.Sum(t => t.dMeterCharge),
                            dPrice = y.Sum(t => t.dPeriodCharge + t.dMeterCharge),
                            lCategoryID = y.Key.lCategoryID
                        }).ToList();


                // Each merged entry produces a revenue line followed by a TaxPlaceHolder holding
                // that entry's single tax. Prices are not rounded here, unlike addByCategory,
                // while the tax is rounded to cents inside addLineTaxFromValues.
                foreach (CategoryLine line in lstLinesGrouped)
                {
                    MSInvoiceLineItem inv = new MSInvoiceLineItem();
                    inv.sItem = line.sName;
                    inv.dQS = 1;
                    inv.sDescription = string.Format("Period Billing charges for Service Contract {0}", msInvoice.iSECID);
                    inv.sNewItemDescription = string.Format("{0} contract charges", inv.sItem);
                    inv.dTax = line.dTax;
                    inv.dPeriodCharge = line.dPeriodCharge;
                    inv.dMeterCharge = line.dMeterCharge;
                    inv.dPrice = line.dPrice;
                    inv.lCategoryID = line.lCategoryID;
                    inv.dLineTotal = inv.dPrice;
                    // The revenue account is the R account whose ID equals the category ID, with
                    // Suspense as the fallback.
                    inv.sAccountRevenue = DB.getAccount("R", inv.lCategoryID.ToString(), "");
                    inv.iSortOrder = iSortOrder++;
                    inv.SalesTaxCodeRef = inv.dTax > 0 ? "TAX" : "NON";
                    inv.iLineType = TransactionLineTypeEnum.PeriodCharge;

                    invLines.Add(inv);

                    MSInvoiceLineItem invTaxPlaceHolder = new MSInvoiceLineItem();
                    invTaxPlaceHolder.iLineType = TransactionLineTypeEnum.TaxPlaceHolder;
                    // The tax code is passed as the tax name, so the placeholder's sTaxName holds
                    // the TaxCode from tblTaxList.
                    invTaxPlaceHolder.lineTaxes = DB.addLineTaxFromValues(line.sTaxCode, line.lTaxID, line.dTax, line.dTaxRate);

                    invLines.Add(invTaxPlaceHolder);
                }

                dr.Close();
                dr.Dispose();

                return invLines;
            }
            catch (Exception e)
            {
                Program.WriteToFile(string.Format("addByCategoryLocationTax: Error {0}", e.Message));
                return null;
            }
        }


        /// <summary>
        /// Loads an inventory item with its MAIN stock row, category, supplier and combined tax
        /// rate. Because of the inner joins, an item missing any of these gives no row, and the
        /// method then returns an MSItem whose fields are left at their defaults, not null; null
        /// comes back only after a logged error. The reader on dbCommand2 stays open while
        /// getAccount runs on dbCommand3.
        /// </summary>
        public static MSItem GetMSItem(string sValue)
        {
            try
            {
                MSItem item = new MSItem();

                // The TaxRate subquery adds the rates of all taxes in the item's tax category, or
                // gives 0 when there are none. UPPER makes the MAIN match ignore case. If several
                // MAIN stock rows exist, only the first row read is used.
                string sql = "SELECT tblInventory.CategoryID, tblInventory.SupplierID, tblInventory.SupplierPartNumber, tblCategory.Name, tblInventory.ysnCategoryPrefix, tblInventory.Description, tblInventory.Cost, tblInventory.Retail, tblInventory.dblQIS, tblInventory.iItemType, tblInventoryStockProf.WarehouseID, tblInventoryStockProf.ReorderPoint, tblInventory.Serialized, tblInventory.lngTaxCategoryID, (SELECT  COALESCE(SUM(TaxRate), 0) AS QS FROM tblTaxList WHERE TaxID IN(SELECT lngTaxID FROM tblTaxCategoryCode WHERE lngTaxCategoryID = tblInventory.lngTaxCategoryID)) AS TaxRate, tblSuppliers.SupplierName FROM tblCategory INNER JOIN tblInventory ON tblCategory.CategoryID = tblInventory.CategoryID INNER JOIN tblInventoryStockProf ON tblInventory.ItemNumber = tblInventoryStockProf.ItemNumber INNER JOIN tblSuppliers ON tblInventory.SupplierID = tblSuppliers.SupplierID WHERE (UPPER(tblInventoryStockProf.WarehouseID) = N'MAIN') AND (tblInventory.ItemNumber = @sItemNumber)";

                SqlDataReader dr = DB.getDataReader(dbCommand2, sql, getParameter("@sItemNumber", sValue));
                dr.Read();
                if (dr.HasRows)
                {
                    item.sItem = sValue;
                    item.sDescription = dr["Description"].ToString();
                    item.sCategoryName = dr["Name"].ToString();
                    item.sSupplierPartNumber = dr["SupplierPartNumber"].ToString();
                    item.iCategoryID = Convert.ToInt32(dr["CategoryID"]);
                    item.iTaxCategoryID = Convert.ToInt32(dr["lngTaxCategoryID"]);
                    item.iInventoryItemType = Convert.ToInt32(dr["iItemType"]);
                    item.dCost = Convert.ToDouble(dr["Cost"]);
                    item.dPrice = Convert.ToDouble(dr["Retail"]);
                    item.dQIS = Convert.ToDouble(dr["dblQIS"]);
                    item.dReorderPoint = Convert.ToDouble(dr["ReorderPoint"]);
                    // Relies on getAccountingPreferences having run; while the flag is still
                    // false, the supplier ID is used.
                    item.sSupplierSearchBy = oAccountingPref.bByCompanyName == true ? dr["SupplierName"].ToString() : dr["SupplierID"].ToString();
                    // Any positive combined rate marks the item TAX; a rate of zero gives NON.
                    item.sTaxCode = Convert.ToDouble(dr["TaxRate"]) > 0 ? "TAX" : "NON";
                    // The asset, COGS and revenue accounts are the A, C and R accounts whose ID
                    // equals the item's category; each falls back to Suspense when missing.
                    item.sAccountAsset = DB.getAccount("A", dr["CategoryID"].ToString(), "");
                    item.sAccountCOGS = DB.getAccount("C", dr["CategoryID"].ToString(), "");
                    item.sAccountRevenue = DB.getAccount("R", dr["CategoryID"].ToString(), "");
                    item.bPrefix = Convert.ToBoolean(dr["ysnCategoryPrefix"]);
                    item.bSerialized = Convert.ToBoolean(dr["Serialized"]);
                    // With the prefix flag set, category Toner and item T-100 give "Toner:T-100";
                    // otherwise the plain item number is used.
                    item.sItemFormatted = item.bPrefix == true ? string.Format("{0}:{1}", item.sCategoryName, item.sItem) : item.sItem;
                }

                dr.Close();

                return item;

            }
            catch (Exception e)
            {
                Program.WriteToFile(string.Format("GetMSItem: Error {0}", e.Message));
                return null;
            }
        }

        /// <summary>
        /// Builds one period-billing line per service-equipment customer on the invoice. When
        /// isTaxable is true, each line is followed by a TaxPlaceHolder holding that customer's
        /// taxes. Charges come from tblInvoicePeriodBillingDetails rows flagged ysnPeriodCharge.
        /// Every line shares one item and the revenue account named Period Billing Revenue. Errors
        /// are logged and give null.
        /// </summary>
        public static List<MSInvoiceLineItem> addPeriodInvoicebyLocation(int iLineNumber, string sInvoiceNumber, int iSECID, double dLineTotal, bool isTaxable, int iLicenseID)
        {
            try
            {
                List<MSInvoiceLineItem> invLines = new List<MSInvoiceLineItem>();

                string sql = "";
                string sItem = "";
                string sDescription = "";


                SqlDataReader dr = null;


                sItem = DB.getQBItem(QB.ITEM_PB);
                sDescription = DB.getQBItemDesc(QB.ITEM_PB);

                // Refactor to work with Consolidated Invoice.  Calling Period Invoice Billing Table
                sql = "SELECT sSECustomerID, MIN(lnglinenumber) AS LineNumber,SUM(dblPeriodCharge) AS PeriodCharge, STUFF((SELECT ', ' + CAST(lngSEID AS VARCHAR(10)) FROM tblInvoicePeriodBillingDetails p2 WHERE p1.sSECustomerID = p2.sSECustomerID AND p1.strInvoiceNumber = @sInvoiceNumber AND ysnPeriodCharge<>0 FOR XML PATH('')), 1, 2, '') AS SEList FROM tblInvoicePeriodBillingDetails p1 where strInvoiceNumber = @sInvoiceNumber and ysnPeriodCharge<>0 GROUP BY sSECustomerID, strInvoiceNumber";

                // Per customer, the query returns the summed period charge, the lowest line number
                // and SEList, a comma-separated list of lngSEID values built with FOR XML PATH,
                // from which STUFF strips the leading ", ". For example, SE IDs 12 and 15 give
                // "12, 15".
                dr = DB.getDataReader(dbCommand2, sql, getParameter("@sInvoiceNumber", sInvoiceNumber));
                while (dr.Read())
                {
                    MSInvoiceLineItem inv = new MSInvoiceLineItem();
                    inv.sItem = sItem;
                    inv.dQS = 1;
                    inv.sDescription = string.Format("{0} for customer {1} (Invoice#{2} Contract#{3})", sDescription, dr["sSECustomerID"].ToString(), sInvoiceNumber, iSECID);
                    // For license ID 3602, the description is the bare item description, without
                    // the customer, invoice and contract details.
                    if (iLicenseID == 3602)
                    {
                        inv.sDescription = sDescription;
                    }
                    inv.sNewItemDescription = sDescription;
                    inv.dPrice = Convert.ToDouble(dr["PeriodCharge"]);
                    inv.dLineTotal = Convert.ToDouble(dr["PeriodCharge"]);
                    // N lookup: the account whose AccountType is exactly Period Billing Revenue,
                    // falling back to Suspense.
                    inv.sAccountRevenue = getAccount("N", "Period Billing Revenue", "");
                    inv.SalesTaxCodeRef = isTaxable ? "TAX" : "NON";
                    inv.iAccountType = QB.ACC_INCOME;

                    invLines.Add(inv);

                    if (isTaxable)
                    {
                        MSInvoiceLineItem invTaxPlaceHolder = new MSInvoiceLineItem();
                        invTaxPlaceHolder.iLineType = TransactionLineTypeEnum.TaxPlaceHolder;   // need to deal with the line taxes that aren't invoice level, hard-code the line # and service equipment

                        // Taxes are summed per tax over the detail rows of the lowest line number
                        // whose SE ID is in SEList. (int) requires that line number to come back
                        // as a SQL int.
                        invTaxPlaceHolder.lineTaxes = DB.addLineTaxForSEList((int)dr["LineNumber"], dr["SEList"].ToString());

                        invLines.Add(invTaxPlaceHolder);
                    }
                }

                dr.Close();

                return invLines;
            }
            catch (Exception e)
            {
                Program.WriteToFile(string.Format("addPeriodInvoicebyLocation: Error {0}", e.Message));
                return null;
            }
        }


        /// <summary>
        /// Expands invoice line iLineNumber into one line per serial-number detail row, then one
        /// discount line per positive line-level discount, then a TaxPlaceHolder with the line's
        /// tax detail. Serials priced 50 and 70 with a discount of 10 give lines of 50, 70 and -10,
        /// plus the placeholder. It runs on dbCommand4 so GetMSItem and getAccount can query while
        /// its reader is open.
        /// </summary>
        public static List<MSInvoiceLineItem> addSerializedLineItems_MultiSubtotal(int iLineNumber, string sAccount)
        {
            try
            {
                List<MSInvoiceLineItem> invLines = new List<MSInvoiceLineItem>();

                string sql = "";


                SqlDataReader dr = null;

                double dLineTax = 0.00;
                double dAmount = 0.00;

                // Serialized items
                sql = string.Format("SELECT tblInvoiceLineItem.strItemNumber, tblInvoiceLineItem.lngLineNumber, tblInvoiceLineItem.dblTax, tblInvoiceLineItem.strDescription,         tblInvoiceLineItemDetail.strSerialNumber, tblInvoiceLineItemDetail.dblPrice, tblInvoiceLineItemDetail.strWarehouseID FROM tblInvoiceLineItem INNER JOIN tblInvoiceLineItemDetail ON tblInvoiceLineItem.lngLineNumber = tblInvoiceLineItemDetail.lngLineNumber WHERE tblInvoiceLineItem.lngLineNumber ={0}", iLineNumber);

                dr = DB.getDataReader(dbCommand4, sql);
                while (dr.Read())
                {
                    // If GetMSItem returns null after an error, the next use of inventoryItem
                    // throws and the whole method returns null.
                    MSItem inventoryItem = DB.GetMSItem(dr["strItemNumber"].ToString());
                    // dblTax comes from the parent invoice line, so each detail row gives the same
                    // value. After the loop, dLineTax still holds it for the discount branch, or
                    // 0.00 when there were no serial rows.
                    dLineTax = Convert.ToDouble(dr["dblTax"]);
                    dAmount = Convert.ToDouble(dr["dblPrice"]);

                    MSInvoiceLineItem inv = new MSInvoiceLineItem();
                    inv.inventoryItem = inventoryItem;
                    inv.sItem = inventoryItem.sItem;
                    inv.dQS = 1;
                    // The description is the serial number followed by the parent line's
                    // description.
                    inv.sDescription = string.Format("{0} {1}", dr["strSerialNumber"].ToString(), dr["strDescription"].ToString());
                    inv.sNewItemDescription = inventoryItem.sDescription;
                    inv.dPrice = dAmount;
                    inv.dLineTotal = dAmount;
                    inv.sAccountRevenue = sAccount;
                    inv.SalesTaxCodeRef = dLineTax > 0.00 ? "TAX" : "NON";
                    inv.iAccountType = QB.ACC_INCOME;
                    inv.bInventoryItem = true;
                    inv.sItemFormatted = inventoryItem.sItemFormatted;

                    invLines.Add(inv);
                }
                dr.Close();

                // Line Level Discount
                dr = DB.getDataReader(dbCommand4, String.Format("SELECT * FROM tblInvoiceLineItemDiscount WHERE lngLineNumber ={0}", iLineNumber));
                // The discount rows are read on dbCommand4 again, which is possible because the
                // serial reader was closed just above.
                while (dr.Read())
                {
                    double dAmountDiscTemp = Convert.ToDouble(dr["dblAmount"]);

                    // We don't want to send 0.00 discounts as errors will be thrown
                    if (dAmountDiscTemp > 0.00)
                    {
                        // Package the Invoice Line
                        MSInvoiceLineItem invDisc = new MSInvoiceLineItem();
                        invDisc.sItem = DB.getQBItem(QB.ITEM_DISC_INV);
                        invDisc.sNewItemDescription = DB.getQBItemDesc(QB.ITEM_DISC_INV);
                        invDisc.sDescription = dr["strDescription"].ToString();
                        // The discount is stored as a negative line total; dPrice and dQS are not
                        // set on discount lines.
                        invDisc.dLineTotal = -dAmountDiscTemp;
                        invDisc.iLineType = TransactionLineTypeEnum.Discount;

                        #region Version 12 Checks
                        // The UK edition leaves SalesTaxCodeRef unset on discounts. For other
                        // editions, a taxed parent line gets TAX, or in version 12 mode the ZT
                        // account number from tblAccounting_Accounts; an untaxed line gets NON.
                        // This reads oAccountingPref, so getAccountingPreferences must have run
                        // first; otherwise sCountryEdition is null and Equals throws.
                        if (oAccountingPref.sCountryEdition.Equals("UK"))
                        {
                            
                        }
                        else
                        {
                            if (dLineTax > 0.00)
                            {
                                if (oAccountingPref.bRunVersion12)
                                {
                                    invDisc.SalesTaxCodeRef = getAccount("ZT", "", "");
                                }
                                else
                                {
                                    invDisc.SalesTaxCodeRef = "TAX";
                                }

                            }
                            else
                            {
                                invDisc.SalesTaxCodeRef = "NON";
                            }
                        }

                        #endregion
                        
                        invLines.Add(invDisc);
                    }

                }
                dr.Close();


                MSInvoiceLineItem lineItemEnd = new MSInvoiceLineItem();
                lineItemEnd.iLineType = TransactionLineTypeEnum.TaxPlaceHolder;   // need to deal with the line taxes that aren't invoice level, hard-code the line #

                // The placeholder carries the rows of tblInvoiceLineItemTaxDetail for iLineNumber,
                // because Inventory falls to addLineTax's default invoice table.
                lineItemEnd.lineTaxes = DB.addLineTax(iLineNumber, TransactionLineTypeEnum.Inventory, "INV");

                invLines.Add(lineItemEnd);
  
                return invLines;
            }
            catch (Exception e)
            {
                Program.WriteToFile(string.Format("addSerializedLineItems_MultiSubtotal: Error {0}", e.Message));
                return null;
            }
        }


        /// <summary>
        /// Turns a period-billing invoice line into lines per equipment model. When the contract's
        /// accessory values add up to less than dLineTotal, the total is split across them. Item,
        /// description and account are all keyed on the model name "class / number". The tax detail
        /// of iLineNumber goes on the first line built. Errors are logged and give null.
        /// </summary>
        public static List<MSInvoiceLineItem> addMCMNAccount_Period(int iLineNumber, MSInvoice msInvoice, double dLineTotal, bool isTaxable)
        {

            try
            {
                List<MSInvoiceLineItem> invLines = new List<MSInvoiceLineItem>();

                string sql = "";
                string sAccount = "";
                string sItem = "";
                string sDescription = "";
                string sModel = "";

                SqlDataReader dr = null;

                #region Period billing by MCMN 
                // do the MCMN List - due to the charges changing for each MCMN Accessory - Add them as seperate items
                bool isLineTax = false;

                double dAccessoryTotal = Convert.ToDouble(DB.getDataField(dbCommand2, string.Format("SELECT COALESCE(SUM(dblAccessoryValue),0) AS Total FROM tblServiceEquipmentContractAccessory WHERE (lngSECID = {0})", msInvoice.iSECID)));
                // A single line for the whole total is built when there are no accessories or
                // their total reaches dLineTotal; with dLineTotal 100 and accessories summing to
                // 120, one line of 100 results. Otherwise each accessory becomes its own line, and
                // the difference goes on a remainder line further down.
                if (dAccessoryTotal >= dLineTotal || dAccessoryTotal == 0.00)
                {
                    sql = string.Format("SELECT [strModelClass] + ' / ' + [strModelNumber] AS Name, tblServiceEquipmentContract.dblZoneCharge, tblServiceEquipmentContract.dblBaseCharge FROM (tblMCMN INNER JOIN tblServiceEquipment ON tblMCMN.lngMCMNID = tblServiceEquipment.lngMCMNID) INNER JOIN tblServiceEquipmentContract ON tblServiceEquipment.lngSEID = tblServiceEquipmentContract.lngSEID WHERE tblServiceEquipmentContract.lngSECID={0}", msInvoice.iSECID);

                    dr = DB.getDataReader(dbCommand2, sql);
                    // Only the first contract row is used.
                    dr.Read();

                    if (dr.HasRows)
                    {
                        sModel = dr["Name"].ToString();
                        // The invoice's sAccntRev is passed as the account type code and the model
                        // name as the description, so prefix-matching codes such as MR find the
                        // account by the start of the model name.
                        sAccount = DB.getAccount(msInvoice.sAccntRev, "", sModel);
                        // The item key is QB.ITEM_MCMN followed by the model in parentheses, and
                        // the same key supplies the description.
                        sItem = DB.getQBItem(string.Format("{0} ({1})", QB.ITEM_MCMN, sModel));
                        sDescription = DB.getQBItemDesc(string.Format("{0} ({1})", QB.ITEM_MCMN, sModel));


                        MSInvoiceLineItem inv = new MSInvoiceLineItem();
                        inv.sItem = sItem;
                        inv.dQS = 1;
                        inv.sDescription = sDescription;
                        inv.sNewItemDescription = sDescription;
                        inv.dPrice = dLineTotal;
                        inv.dLineTotal = dLineTotal;
                        inv.sAccountRevenue = sAccount;
                        inv.SalesTaxCodeRef = isTaxable ? "TAX" : "NON";
                        inv.iAccountType = QB.ACC_INCOME;
                        inv.lineTaxes = DB.addLineTax(iLineNumber, TransactionLineTypeEnum.PeriodCharge, "INV");

                        invLines.Add(inv);
                        isLineTax = true;
                    }
                }
                else
                {
                    // One row per accessory on the contract, each priced at its accessory value
                    // rounded to cents.
                    sql = string.Format("SELECT [strModelClass] + ' / ' + [strModelNumber] AS Name,  tblServiceEquipmentContractAccessory.dblAccessoryValue FROM (tblMCMN INNER JOIN tblServiceEquipment ON tblMCMN.lngMCMNID = tblServiceEquipment.lngMCMNID) INNER JOIN tblServiceEquipmentContractAccessory ON tblServiceEquipment.lngSEID = tblServiceEquipmentContractAccessory.lngSEID WHERE tblServiceEquipmentContractAccessory.lngSECID={0}", msInvoice.iSECID);

                    dr = DB.getDataReader(dbCommand2, sql);
                    while (dr.Read())
                    {
                        sModel = dr["Name"].ToString();
                        sAccount = DB.getAccount(msInvoice.sAccntRev, "", sModel);
                        sItem = DB.getQBItem(string.Format("{0} ({1})", QB.ITEM_MCMN, sModel));
                        sDescription = DB.getQBItemDesc(string.Format("{0} ({1})", QB.ITEM_MCMN, sModel));

                        MSInvoiceLineItem inv = new MSInvoiceLineItem();
                        inv.sItem = sItem;
                        inv.dQS = 1;
                        inv.sDescription = sDescription;
                        inv.sNewItemDescription = sDescription;
                        inv.dPrice = Math.Round(Convert.ToDouble(dr["dblAccessoryValue"]), 2);
                        inv.dLineTotal = Math.Round(Convert.ToDouble(dr["dblAccessoryValue"]), 2);
                        inv.sAccountRevenue = sAccount;
                        inv.SalesTaxCodeRef = isTaxable ? "TAX" : "NON";
                        inv.iAccountType = QB.ACC_INCOME;


                        // Only the first accessory line receives the tax list; isLineTax prevents
                        // repeats.
                        if (!isLineTax)
                        {
                            inv.lineTaxes = DB.addLineTax(iLineNumber, TransactionLineTypeEnum.PeriodCharge, "INV");
                            isLineTax = true;
                        }

                        invLines.Add(inv);
                    }
                }

                dr.Close();


                // if accessory list doesn't match processed amount - add another line
                if (dAccessoryTotal != 0.00 && (dLineTotal - dAccessoryTotal) > 0.00)
                {
                    // Remainder: with dLineTotal 100 and accessories of 30 and 20, the loop above
                    // built lines of 30 and 20, and this adds a line of 50 for the contract's
                    // model. The condition is never true after the first branch, where a nonzero
                    // total is at least dLineTotal.
                    sql = string.Format("SELECT [strModelClass] + ' / ' + [strModelNumber] AS Name, tblServiceEquipmentContract.dblZoneCharge, tblServiceEquipmentContract.dblBaseCharge FROM (tblMCMN INNER JOIN tblServiceEquipment ON tblMCMN.lngMCMNID = tblServiceEquipment.lngMCMNID) INNER JOIN tblServiceEquipmentContract ON tblServiceEquipment.lngSEID = tblServiceEquipmentContract.lngSEID WHERE tblServiceEquipmentContract.lngSECID={0}", msInvoice.iSECID);

                    dr = DB.getDataReader(dbCommand2, sql);
                    dr.Read();

                    if (dr.HasRows)
                    {
                        sModel = dr["Name"].ToString();
                        sAccount = DB.getAccount(msInvoice.sAccntRev, "", sModel);
                        sItem = DB.getQBItem(string.Format("{0} ({1})", QB.ITEM_MCMN, sModel));
                        sDescription = DB.getQBItemDesc(string.Format("{0} ({1})", QB.ITEM_MCMN, sModel));


                        MSInvoiceLineItem inv = new MSInvoiceLineItem();
                        inv.sItem = sItem;
                        inv.dQS = 1;
                        inv.sDescription = sDescription;
                        inv.sNewItemDescription = sDescription;
                        inv.dPrice = dLineTotal - dAccessoryTotal;
                        inv.dLineTotal = dLineTotal - dAccessoryTotal;
                        inv.sAccountRevenue = sAccount;
                        inv.SalesTaxCodeRef = isTaxable ? "TAX" : "NON";
                        inv.iAccountType = QB.ACC_INCOME;

                        // The tax list is attached here only if no accessory line took it, for
                        // example when the accessory join returned no rows.
                        if (!isLineTax)
                        {
                            inv.lineTaxes = DB.addLineTax(iLineNumber, TransactionLineTypeEnum.PeriodCharge, "INV");

                        }

                        invLines.Add(inv);
                    }

                    dr.Close();
                }

                return invLines;
                #endregion

            }
            catch (Exception e)
            {
                Program.WriteToFile(string.Format("addMCMNAccount_Period: Error {0}", e.Message));
                return null;
            }
        }


        /// <summary>
        /// Reads the stored tax detail rows of one line into MSTaxLine objects. INV reads the
        /// invoice other-charge, expense or line-item table according to lineType. CR reads credit
        /// memo line taxes for any line type. Any other value reads the purchase order other-charge
        /// or line table. No rows give an empty list. Errors, including a null sTransType, are
        /// logged and give null.
        /// </summary>
        public static List<MSTaxLine> addLineTax(int iLineNumber, TransactionLineTypeEnum lineType, string sTransType)
        {
            try
            {
                List<MSTaxLine> taxList = new List<MSTaxLine>();
                string sql = "";

                if (sTransType.Equals("INV"))
                {

                    switch (lineType)
                    {
                        case TransactionLineTypeEnum.OtherCharge:
                            sql = string.Format("SELECT * FROM tblInvoiceOCTaxDetail WHERE lngOCID={0}", iLineNumber);
                            break;
                        case TransactionLineTypeEnum.Expense:
                            sql = string.Format("SELECT * FROM tblInvoiceExpTaxDetail WHERE lngExpID={0}", iLineNumber);
                            break;
                        default:
                            sql = string.Format("SELECT * FROM tblInvoiceLineItemTaxDetail WHERE lngLineNumber={0}", iLineNumber);
                            break;
                    }
                }
                else if (sTransType.Equals("CR"))
                {
                    switch (lineType)
                    {
                        default:
                            sql = string.Format("SELECT * FROM tblCreditMemoLineItemTaxDetail WHERE lngLineNumber={0}", iLineNumber);
                            break;
                    }
                }
                else
                {
                    switch (lineType)
                    {
                        case TransactionLineTypeEnum.OtherCharge:
                            sql = string.Format("SELECT * FROM tblPOOCTaxDetail WHERE lngOCID={0}", iLineNumber);
                            break;
                        default:
                            sql = string.Format("SELECT * FROM tblPOLineItemTaxDetail WHERE lngLineNumber={0}", iLineNumber);
                            break;
                    }
                }

                int iSortOrder = 0;

                // Runs on dbCommand3, so callers may hold readers on the other shared commands but
                // not on this one.
                SqlDataReader dr = DB.getDataReader(dbCommand3, sql);
                while (dr.Read())
                {
                    MSTaxLine line = new MSTaxLine();
                    line.sTaxName = dr["strTaxName"].ToString();
                    line.iLineNumber = iLineNumber;
                    // (int) requires lngTaxID to be a SQL int. The amount is kept unrounded here,
                    // unlike in addLineTaxForSEList and addLineTaxFromValues.
                    line.iTaxID = (int)dr["lngTaxID"];
                    line.dTax = Convert.ToDouble(dr["dblTax"]);
                    line.dTaxRate = Convert.ToDouble(dr["dblTaxRate"]);
                    // Sort order counts up from 0 in reader order, and each tax line carries
                    // iLineNumber.
                    line.iSortOrder = iSortOrder++;
                    taxList.Add(line);
                }

                //close reader
                dr.Close();
                dr.Dispose();

                return taxList;
            }
            catch (Exception e)
            {
                Program.WriteToFile(string.Format("addLineTax: Error {0}", e.Message));
                return null;
            }
        }

        /// <summary>
        /// Wraps one tax given by the caller in a single-item list, rounding the amount to cents,
        /// so 3.14159 becomes 3.14. Line number and sort order are left at their defaults.
        /// </summary>
        public static List<MSTaxLine> addLineTaxFromValues(string sTaxName, int iTaxID, double dTax, double dTaxRate)
        {
            try
            {
                List<MSTaxLine> taxList = new List<MSTaxLine>();

                MSTaxLine line = new MSTaxLine();

                line.sTaxName = sTaxName;
                line.iTaxID = iTaxID;
                line.dTax = Math.Round(dTax, 2);
                line.dTaxRate = dTaxRate;

                taxList.Add(line);
                return taxList;
            }
            catch (Exception e)
            {
                Program.WriteToFile(string.Format("addLineTax2: Error {0}", e.Message));
                return null;
            }
        }

        /// <summary>
        /// Aggregates one invoice line's taxes over a subset of service equipment: rows for
        /// lLineNumber whose lngSEID is in seList are summed per tax, the lowest rate is kept and
        /// the total is rounded to cents. seList is placed into the IN clause as text, so it must
        /// be numbers separated by commas. An empty list makes the statement invalid, which is
        /// logged and gives null. Line numbers are not set on the results.
        /// </summary>
        public static List<MSTaxLine> addLineTaxForSEList(int lLineNumber, string seList)
        {
            try
            {
                List<MSTaxLine> taxList = new List<MSTaxLine>();

                string sql = string.Format("SELECT lngTaxID, strTaxName, SUM(dblTax) AS Tax, MIN(dblTaxRate) AS TaxRate FROM     tblInvoiceLineItemTaxDetail WHERE  (lngLineNumber = {0}) AND lngSEID IN ({1}) GROUP BY strTaxName, lngTaxID", lLineNumber, seList);

                int iSortOrder = 0;

                SqlDataReader dr = DB.getDataReader(dbCommand3, sql);
                while (dr.Read())
                {
                    MSTaxLine line = new MSTaxLine();
                    line.sTaxName = dr["strTaxName"].ToString();
                    line.iTaxID = (int)dr["lngTaxID"];
                    line.dTaxRate = Convert.ToDouble(dr["TaxRate"]);
                    line.dTax = Math.Round(Convert.ToDouble(dr["Tax"]), 2);
                    line.iSortOrder = iSortOrder++;
                    taxList.Add(line);
                }

                //close reader
                dr.Close();
                dr.Dispose();

                return taxList;
            }
            catch (Exception e)
            {
                Program.WriteToFile(string.Format("addLineTax3: Error {0}", e.Message));
                return null;
            }
        }

        /// <summary>
        /// Returns every tax detail row of every line on the invoice, each tagged with its own line
        /// number, with the sort order counted across the whole invoice in reader order.
        /// addByCategory attaches this list to its first line.
        /// </summary>
        public static List<MSTaxLine> addLineTaxForInvoice(string sInvoiceNumber)
        {
            try
            {
                List<MSTaxLine> taxList = new List<MSTaxLine>();

                string sql = "SELECT tblInvoiceLineItemTaxDetail.* FROM tblInvoiceLineItemTaxDetail INNER JOIN     tblInvoiceLineItem ON tblInvoiceLineItemTaxDetail.lngLineNumber = tblInvoiceLineItem.lngLineNumber WHERE(tblInvoiceLineItem.strInvoiceNumber = @sInvoiceNumber)";

                int iSortOrder = 0;

                SqlDataReader dr = DB.getDataReader(dbCommand3, sql, getParameter("@sInvoiceNumber", sInvoiceNumber));
                while (dr.Read())
                {
                    MSTaxLine line = new MSTaxLine();
                    line.sTaxName = dr["strTaxName"].ToString();
                    line.iLineNumber = (int)dr["lngLineNumber"];
                    line.iTaxID = (int)dr["lngTaxID"];
                    line.dTax = Convert.ToDouble(dr["dblTax"]);
                    line.dTaxRate = Convert.ToDouble(dr["dblTaxRate"]);
                    line.iSortOrder = iSortOrder++;
                    taxList.Add(line);
                }

                //close reader
                dr.Close();
                dr.Dispose();

                return taxList;
            }
            catch (Exception e)
            {
                Program.WriteToFile(string.Format("addLineTax4: Error {0}", e.Message));
                return null;
            }
        }

        /// <summary>
        /// Recreates ztblDocumentSelectQBD. First ms_sp_DeleteTable is executed with the table
        /// name; then SELECT INTO creates the table with one placeholder row. SELECT INTO fails if
        /// the table already exists, so the order matters. Column types come from the literals,
        /// which limits DocumentNumber to 12 characters and strType to 3 and makes bCreatePDF an
        /// int. Errors are logged only.
        /// </summary>
        public static void createBackendTable()
        {
            try
            {
                // Create document select table
                string sql = "EXECUTE ms_sp_DeleteTable 'ztblDocumentSelectQBD'";

                // CommandText is set directly, so parameters left on dbCommand by an earlier call
                // stay attached but are not referenced.
                DB.dbCommand.CommandText = sql;
                DB.dbCommand.ExecuteNonQuery();

                // The untyped NULL gives lngConsolidateID an int type, and the placeholder row of
                // zeros stays in the table.
                sql = @"SELECT '000000000000' AS DocumentNumber, 0 AS bCreatePDF, NULL AS lngConsolidateID, '000' AS strType INTO ztblDocumentSelectQBD";

                DB.dbCommand.CommandText = sql;
                DB.dbCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Program.WriteToFile(String.Format("db.createBackendTable: Error {0}", e.Message));
            }
        }

        /// <summary>
        /// Inserts a row with bCreatePDF set to 1, passing the document number and type as
        /// parameters. conID is written into the SQL as text, so it must be numeric; a null conID
        /// becomes the literal NULL. For example, ("1001", "INV") inserts 1001, 1, NULL, INV.
        /// createBackendTable must run first. Values longer than the created columns fail, and the
        /// error is only logged.
        /// </summary>
        public static void addToBackendTable(string value, string type, string conID = null)
        {
            try
            {
                // Insert data into the table
                conID = conID == null ? "NULL" : conID;
                string sql = string.Format("INSERT INTO ztblDocumentSelectQBD(DocumentNumber, bCreatePDF, lngConsolidateID, strType) VALUES(@DocumentNumber, 1, {0},@strType)", conID);

                setParameters(DB.dbCommand, new SqlParameter[] { getParameter("@DocumentNumber", value), getParameter("@strType", type) });
                DB.dbCommand.CommandText = sql;
                DB.dbCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Program.WriteToFile(String.Format("db.addToBackendTable: Error {0}", e.Message));
            }
        }

        #region Tax Items Stuff

        /// <summary>
        /// Inserts each tax item into tblTaxList, storing its Rate divided by 100. Each insert has
        /// its own try with an empty catch, so a failed item is skipped without a log entry and the
        /// loop continues. A null list throws at Count, and the outer catch logs it.
        /// </summary>
        public static void AddTaxItems(List<QB.TaxList> lstTaxList)
        {
            try
            {
                string sql = "";
                if (lstTaxList.Count > 0)
                {
                    foreach (QB.TaxList list in lstTaxList)
                    {
                        try
                        {
                            sql = "INSERT INTO tblTaxList (TaxCode,Description,TaxRate,TaxPayableTo) Values(@Code,@Description,@Rate,@PayableTo)";
                            setParameters(DB.dbCommand, new SqlParameter[] { getParameter("@Code", list.Code), getParameter("@Description", list.Description), getParameter("@Rate", (list.Rate / 100)), getParameter("@PayableTo", list.PayableTo) });
                            DB.dbCommand.CommandText = sql;
                            DB.dbCommand.ExecuteNonQuery();
                        }
                        catch (Exception)
                        {

                        }
                    }
                }


            }
            catch (Exception e)
            {
                Program.WriteToFile(e.Message);
            }
        }


        /// <summary>
        /// Inserts each tax group's code and description into tblTaxGroups. Unlike AddTaxItems, a
        /// failed insert is logged before the loop moves to the next group.
        /// </summary>
        public static void AddTaxGroups(List<QB.TaxGroup> lstTaxGroups)
        {
            try
            {
                string sql = "";
                if (lstTaxGroups.Count > 0)
                {
                    foreach (QB.TaxGroup list in lstTaxGroups)
                    {
                        try
                        {
                            sql = "INSERT INTO tblTaxGroups (GroupCode,GroupDescription) Values(@Code,@Description)";
                            setParameters(DB.dbCommand, new SqlParameter[] { getParameter("@Code", list.Code), getParameter("@Description", list.Description) });
                            DB.dbCommand.CommandText = sql;
                            DB.dbCommand.ExecuteNonQuery();
                        }
                        catch (Exception e)
                        {
                            Program.WriteToFile(e.Message);
                        }
                    }
                }


            }
            catch (Exception e)
            {
                Program.WriteToFile(e.Message);
            }
        }

        /// <summary>
        /// Links tax items to groups in tblTaxDetail, resolving both IDs from their codes with
        /// subqueries, so AddTaxItems and AddTaxGroups must run first. A code with no match gives
        /// NULL for that ID. A code matching several rows makes the subquery fail, and that insert
        /// is logged and skipped. A group with a null TaxItems throws at Count, which the outer
        /// catch logs, ending the whole run.
        /// </summary>
        public static void AddTaxItemsToGroup(List<QB.TaxGroup> lstTaxGroups)
        {
            try
            {
                string sql = "";
                if (lstTaxGroups.Count > 0)
                {
                    foreach (QB.TaxGroup list in lstTaxGroups)
                    {
                        if (list.TaxItems.Count > 0)
                        {
                            foreach (string TaxItem in list.TaxItems)
                            {
                                try
                                {
                                    sql = "INSERT INTO tblTaxDetail (GroupID, TaxID) VALUES((SELECT GroupID FROM tblTaxGroups WHERE GroupCode=@GroupCode),(SELECT TaxID FROM tblTaxList WHERE TaxCode=@TaxCode))";
                                    setParameters(DB.dbCommand, new SqlParameter[] { getParameter("@GroupCode", list.Code), getParameter("@TaxCode", TaxItem) });
                                    DB.dbCommand.CommandText = sql;
                                    DB.dbCommand.ExecuteNonQuery();
                                }
                                catch (Exception e)
                                {
                                    Program.WriteToFile(e.Message);
                                }


                            }

                        }
                    }
                }


            }
            catch (Exception e)
            {
                Program.WriteToFile(e.Message);
            }
        }

        #endregion


        /// <summary>
        /// Holds the settings that getAccountingPreferences reads from tblAccounting_Preferences,
        /// plus the company path from tblOptions. One static instance, oAccountingPref, is shared
        /// by all callers.
        /// </summary>
        public class AccountingPreferences
        {
            public int iQBFCVersion
            {
                get;
                set;
            }

            public bool bMultipleCurrencyMode
            {
                get;
                set;
            }
            public bool bItemWarehouse
            {
                get;
                set;
            }
            public string sQBCountry
            {
                get;
                set;
            }

            /// <summary>
            /// US, CAN or UK, derived from strPackage.
            /// </summary>
            public string sCountryEdition
            {
                get;
                set;
            }

            public bool bIncludeWP
            {
                get;
                set;
            }
            public string sCompanyPath
            {
                get;
                set;
            }

            public bool bPOItemReceipt
            {
                get;
                set;
            }
            public bool bQBClass
            {
                get;
                set;
            }
            public bool bMultiSubtotalSB
            {
                get;
                set;
            }
            public bool bMultiSubtotalSales
            {
                get;
                set;
            }
            public bool bMultiSubTotalPB
            {
                get;
                set;
            }
            /// <summary>
            /// 0 when the column is NULL.
            /// </summary>
            public int iAccountExportType
            {
                get;
                set;
            }
            public bool bByCompanyName
            {
                get;
                set;
            }
            /// <summary>
            /// True only for the CAN edition.
            /// </summary>
            public bool bRunVersion12
            {
                get;
                set;
            }
            public bool bUpdateInventoryCost
            {
                get;
                set;
            }
            public bool bUpdateExpenseJE
            {
                get;
                set;
            }
            public bool bEnableConsolidateInvoice
            {
                get;
                set;
            }
            public bool bEnableFixedAssets
            {
                get;
                set;
            }
            public bool bGeneratePDF
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Holds the flags getPreferences reads from tblPreferences into the shared oPref.
        /// </summary>
        public class Preferences
        {
            public bool bAllShipToTaxes
            {
                get;
                set;
            }
            public bool bRateByTechnician
            {
                get;
                set;
            }
            public bool bUpdateRentalStatus
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Working row for addByCategoryLocationTax, one per pair of billing detail row and tax, or
        /// of consolidated charge and tax, before rows are grouped.
        /// </summary>
        private class CategoryLine
        {
            public double dTax { get; set; }
            public double dPeriodCharge { get; set; }
            public double dMeterCharge { get; set; }
            /// <summary>
            /// Period charge plus meter charge, recomputed from the summed charges when rows are
            /// grouped.
            /// </summary>
            public double dPrice { get; set; }
            public int lCategoryID { get; set; }
            public string sName { get; set; }
            public string sTaxCode { get; set; }
            public int lTaxID { get; set; }
            public double dTaxRate { get; set; }
        }

        /// <summary>
        /// One consolidated meter charge and its tax; addByCategoryLocationTax later gives it a
        /// category and tax items.
        /// </summary>
        private class ConsolidatedCharge
        {
            public int lConsolidatedID { get; set; }
            public double dMeterCharge { get; set; }
            public double dTax { get; set; }
        }

        public class ConsolidatedInvoice
        {
            public int lConsolidateID { get; set; }
            public string sInvoiceText { get; set; }
            public string sCon_Invoice { get; set; }
            public string sCon_PONumber { get; set; }
            public DateTime dtmCon_Date { get; set; }
            public string sInvoiceNumber { get; set; }
        }
    }
}
