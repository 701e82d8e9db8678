/*
 * Opens a QuickBooks Desktop session through the QBFC session manager kept in the shared
 * sessionManager field, logging progress and the session's highest qbXML version, and returns
 * false on any failure. closeConnection ends that session and then closes the connection, so it
 * needs a prior successful createConnection.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Interop.QBFC13;

namespace QuickBooksDesktop
{
    partial class QB
    {
        //connect to quickbooks desktop
        public static bool createConnection()
        {
            // Set once OpenConnection succeeds, so the catch closes the connection only if one was
            // opened, as when BeginSession fails.
            bool bOpen = false;
            try
            {
                sessionManager = new QBSessionManager();
                sessionManager.OpenConnection("", "Miracle Service v11");
                bOpen = true;
                sessionManager.BeginSession(DB.oAccountingPref.sCompanyPath, ENOpenMode.omDontCare);
                Console.WriteLine("Connected to QuickBooks");
                Program.WriteToFile("Connected to QuickBooks");
                Program.WriteToFile("Checking for highest supported QBXML Version");
                string[] versionArray = sessionManager.QBXMLVersionsForSession;
                // An empty version list would throw here and be handled by the catch, which
                // returns false.
                Program.WriteToFile(string.Format("The highest supported version is {0}", versionArray[versionArray.Length - 1]));
                return true;
            }
            catch (Exception ex)
            {
                Program.WriteToFile(string.Format("Error connecting to QuickBooks company file: {0}", ex.Message));
                if (bOpen)
                {
                    sessionManager.CloseConnection();
                }
                return false;
            }
        }
        //close quickbooks desktop connection
        public static void closeConnection()
        {
            Program.WriteToFile("Ending session");
            sessionManager.EndSession();
            Program.WriteToFile("Closing connection");
            sessionManager.CloseConnection();
        }
    }
}
