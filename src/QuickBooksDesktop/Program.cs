/*
 * Runs one batch export from the command line. The first argument gives a connection string, a log
 * folder and a flag, and a filter file beside the executable lists the records to send. Main sets
 * up the DB side first, then the QB side, and hands each filter row to the QB creation call for
 * its type code while counting failures. Logging goes through WriteToFile, which appends to one
 * file per run built from the static fields sLogPath and sFileName.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace QuickBooksDesktop
{
    internal class Program
    {
        /// <summary>
        /// Stays empty until Main sets it; WriteToFile joins it directly to sFileName, so it must
        /// end with a backslash.
        /// </summary>
        public static string sLogPath = "";
        /// <summary>
        /// Built once when the class initializes, from the local start time down to the second, so
        /// every line of a run goes to the same file.
        /// </summary>
        public static string sFileName = string.Format("QBDirect__{0}.txt", DateTime.Now.ToString("yyyy-MM-dd_HH_mm_ss"));
        public static bool bExportCustomerMsg = false;

        static void Main(string[] args)
        {
            Console.BackgroundColor = ConsoleColor.White;
            Console.ForegroundColor = ConsoleColor.DarkBlue;
            Console.Clear();

            // The assembly version becomes part of the window title, which is also the first line
            // logged.
            Assembly assem = Assembly.GetExecutingAssembly();
            AssemblyName assemName = assem.GetName();
            Console.Title = string.Format("QuickBooks Export {0}", assemName.Version.ToString());
            // With no arguments nothing runs at all, not even logging.
            if (args.Length > 0)
            {
                string[] delimiters = new string[] { "|||" };
                // StringSplitOptions.None keeps empty parts, so positions stay fixed, and at least
                // three parts are needed or the indexing below throws. Example: "A|||B|||0" gives
                // connection "A", log path "B\" and bExportCustomerMsg false, since only an exact
                // "0" turns the flag off.
                string[] newargs = args[0].Split(delimiters, StringSplitOptions.None);

                string sConn = newargs[0];
                sLogPath = newargs[1] + "\\";
                bExportCustomerMsg = newargs[2] != "0";
                WriteToFile(Console.Title);
         
                DataSetFilter dsFilter = new DataSetFilter();
                // FileMode.Open throws if QuickBooksFilter.index is missing from the executable's
                // folder; the using block closes the file once it has been read.
                using (FileStream fs = new FileStream(Path.GetDirectoryName(Application.ExecutablePath) + @"\QuickBooksFilter.index", FileMode.Open))
                {
                    dsFilter.ReadXml(fs);
                }
                // The connection string goes to DB even when there turns out to be nothing to
                // process; the connection itself is only opened once rows exist.
                DB.getUserConnectionString(sConn);
                if (dsFilter.tblFilter.Count > 0)
                {
                    Console.WriteLine("Connecting to Miracle Service database...");
                    WriteToFile("Connecting to Miracle Service database");
                    DB.createDBConnection();
                    DB.getAccountingPreferences();
                    DB.getPreferences();
                    // Fetched once and passed to the invoice, purchase order, consolidated invoice
                    // and credit memo calls.
                    int licenseId = DB.getLicenseId();
                    if (DB.oAccountingPref.bGeneratePDF)
                    {
                        DB.createBackendTable();
                    }
                    Console.WriteLine("Connecting to QuickBooks company data files...");
                    WriteToFile("Connecting to QuickBooks company data files...");
                    // Rows are processed only if this connection succeeds; otherwise nothing is
                    // exported and only the failure is reported.
                    bool bConnected = QB.createConnection();
                    if (bConnected)
                    {
                        Console.WriteLine("Processing data...");
                        WriteToFile("User has read and confirmed the warning that the QuickBooks company data file should be backed up prior to running the integration.  Miracle Service will now continue to update your QuickBooks company data file with the selected transactions");
                        // Counts rows whose create call returned false; the count decides whether
                        // the success status is written.
                        int iError = 0;

                        for (int i = 0; i < dsFilter.tblFilter.Count; i++)
                        {
                            // P2 holds the identifier for every type code, including customers,
                            // suppliers and items, despite the variable's name.
                            string sType = dsFilter.tblFilter[i].P1.ToString();
                            string sInvoiceNumber = dsFilter.tblFilter[i].P2.ToString();
                            // Each known code logs the row's place as n of total, echoes the
                            // identifier and calls one QB method. A code not listed is skipped
                            // without a log line and does not count as an error. Example: the
                            // second of five rows, coded CUST, logs "Processing Customer: <id> (2
                            // of 5)".
                            switch (sType)
                            {
                                case "I":
                                    WriteToFile(string.Format("Processing Invoice: {0} ({1} of {2})", sInvoiceNumber, i + 1, dsFilter.tblFilter.Count));
                                    Console.WriteLine(sInvoiceNumber);
                                    if (!QB.createInvoice(sInvoiceNumber, licenseId))
                                    {
                                        iError += 1;
                                    }
                                    break;
                                case "P":
                                    WriteToFile(string.Format("Processing Purchase Order: {0} ({1} of {2})", sInvoiceNumber, i + 1, dsFilter.tblFilter.Count));
                                    Console.WriteLine(sInvoiceNumber);
                                    if (!QB.createPO(sInvoiceNumber, licenseId))
                                    {
                                        iError += 1;
                                    }
                                    break;
                                case "CUST":
                                    WriteToFile(string.Format("Processing Customer: {0} ({1} of {2})", sInvoiceNumber, i + 1, dsFilter.tblFilter.Count));
                                    Console.WriteLine(sInvoiceNumber);
                                    if (!QB.createCustomer(sInvoiceNumber, null))
                                    {
                                        iError += 1;
                                    }
                                    break;
                                case "SUP":
                                    WriteToFile(string.Format("Processing Supplier: {0} ({1} of {2})", sInvoiceNumber, i + 1, dsFilter.tblFilter.Count));
                                    Console.WriteLine(sInvoiceNumber);
                                    if (!QB.createSupplier(sInvoiceNumber))
                                    {
                                        iError += 1;
                                    }
                                    break;
                                case "ITEM":
                                    WriteToFile(string.Format("Processing Item: {0} ({1} of {2})", sInvoiceNumber, i + 1, dsFilter.tblFilter.Count));
                                    Console.WriteLine(sInvoiceNumber);
                                    if (!QB.createItem(sInvoiceNumber))
                                    {
                                        iError += 1;
                                    }
                                    break;
                                case "C":
                                    WriteToFile(string.Format("Processing Consolidated Invoice: {0} ({1} of {2})", sInvoiceNumber, i + 1, dsFilter.tblFilter.Count));
                                    Console.WriteLine(sInvoiceNumber);
                                    if (!QB.createConsolidatedInvoice(sInvoiceNumber, licenseId))
                                    {
                                        iError += 1;
                                    }
                                    break;
                                case "CR":
                                    WriteToFile(string.Format("Processing Credit Memo: {0} ({1} of {2})", sInvoiceNumber, i + 1, dsFilter.tblFilter.Count));
                                    Console.WriteLine(sInvoiceNumber);
                                    if (!QB.createCreditMemo(sInvoiceNumber, licenseId))
                                    {
                                        iError += 1;
                                    }
                                    break;
                            }
                        }
                        // The connection closes once the loop ends, before the success status is
                        // decided.
                        Console.WriteLine("Closing QuickBooks connection");
                        QB.closeConnection();
                        // One failed row skips the success status for the whole batch.
                        if (iError == 0)
                        {
                            QB.updateSuccessStatus();
                        }
                    }
                    else
                    {
                        Console.WriteLine("Unable to connect to your QuickBooks company file.  Check the log files for more information.");
                        WriteToFile("Unable to connect to your QuickBooks company file..");
                    }
                }
                else { Console.WriteLine("There are no transactions to process."); WriteToFile("There are no transactions to process."); }
            }
        }

        /// <summary>
        /// Opens, appends one line and closes the file on every call, so each line is written out
        /// before the next step runs. Any failure is rethrown as a new exception that carries only
        /// the prefixed message, and it propagates to the caller.
        /// </summary>
        public static void WriteToFile(string lineText)
        {
            try
            {
                string sFilePath = "";
                try
                {
                    // If sLogPath is still empty, CreateDirectory throws; the catch below builds
                    // the same path anyway, so the write goes to the current directory.
                    if(!Directory.Exists(sLogPath))
                    {
                        Directory.CreateDirectory(sLogPath);
                    }
                    
                    sFilePath = string.Format("{0}{1}", sLogPath, sFileName);
                }
                catch
                {
                    sFilePath = string.Format("{0}{1}", sLogPath, sFileName);
                }

                TextWriter tw = new StreamWriter(sFilePath, true);
                tw.WriteLine(lineText);
                tw.Close();
            }
            catch(Exception ex)
            {
                throw new Exception("QuickBooksDesktop.WriteToFile(): " + ex.Message);
            }
        }

        /// <summary>
        /// Returns whether the given path exists as a directory; any exception becomes false
        /// instead of propagating.
        /// </summary>
        public static bool isRunningAWS(string sClientAWSPath)
        {
            try
            {
                if (System.IO.Directory.Exists(sClientAWSPath))
                    return true;
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
