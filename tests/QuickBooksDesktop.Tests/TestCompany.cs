/*
 * Resets a local PostgreSQL database, seeds it with fixed base rows plus each test's rows, then
 * sets up the program's static DB and QB state and opens a QuickBooks session on a fresh XML
 * company file. Start must run before Finish, and both share the static company file path. Because
 * that state, the temp file and the database are shared, the assembly runs tests one at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Npgsql;
using QuickBooksDesktop;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuickBooksDesktop.Tests
{
    // Puts a test's rows into the emptied Miracle Service database, joins the program's parts as
    // Program.Main does (database, preferences, QuickBooks on a new empty company file) and reads back.
    internal static class TestCompany
    {
        private const string POSTGRES = "Host=localhost;Database=miracleservice;Username=ms;Password=ms";
        /// <summary>
        /// Set by Start and read by Finish.
        /// </summary>
        private static string sCompanyFile;

        /// <summary>
        /// Runs in the same batch as the tblOptions row, ahead of each test's own rows.
        /// </summary>
        private const string BASE_ROWS = @"
INSERT INTO tblPreferences DEFAULT VALUES;
INSERT INTO tblMillennium VALUES (1000);
INSERT INTO tblPaymentTerms VALUES ('Net 30', 30);
INSERT INTO tblTaxGroups (GroupCode, GroupDescription) VALUES ('NY', 'New York');
INSERT INTO tblAccounting_Accounts (AccountNumber, Type, AccountType, ID) VALUES
 ('Accounts Receivable', 'N', 'Accounts Receivable', NULL), ('Other Income', 'N', 'Other Revenue', NULL),
 ('Discounts Given', 'N', 'Expense', NULL), ('Suspense', 'N', 'Suspense', NULL),
 ('Parts Sales', 'R', 'Parts', 1), ('Parts Inventory', 'A', 'Parts', 1), ('Parts Cost', 'C', 'Parts', 1);";

        public static void Start(string sRows, string sPreferences = "")
        {
            sCompanyFile = Path.Combine(Path.GetTempPath(), "qbtest-company.xml");
            File.WriteAllText(sCompanyFile, "<QBCompany/>");
            // Gathers every public table name into one comma list, such as "tblOptions,
            // tblPreferences", so a single TRUNCATE empties them all.
            string sTables = Scalar("SELECT string_agg(tablename, ', ') FROM pg_tables WHERE schemaname = 'public'");
            // RESTART IDENTITY resets identity counters, so generated IDs begin again for each
            // test.
            Execute(string.Format("TRUNCATE {0} RESTART IDENTITY CASCADE; DROP TABLE IF EXISTS ztblDocumentSelectQBD;", sTables));
            Execute("INSERT INTO tblAccounting_Preferences (lngQBFCVersion, strPackage, iAccountExportType) VALUES (13, 'QuickBooks US', 0);");
            // sPreferences is a raw SET clause such as "col = 1, col2 = 'x'". With no WHERE, it
            // changes the one row inserted just above.
            if (sPreferences.Length > 0)
                Execute("UPDATE tblAccounting_Preferences SET " + sPreferences);
            Execute(string.Format("INSERT INTO tblOptions VALUES ('{0}');", sCompanyFile) + BASE_ROWS + sRows);

            Program.sLogPath = Path.GetTempPath();
            // New preference objects stop values from a previous test carrying over.
            DB.oAccountingPref = new DB.AccountingPreferences();
            DB.oPref = new DB.Preferences();
            // The connection string must be set before createDBConnection.
            DB.ConnectionString = "Data Source=localhost;Persist Security Info=True;DATABASE=miracleservice;User ID=ms;Password=ms;MultipleActiveResultSets=true";
            DB.createDBConnection();
            DB.getAccountingPreferences();
            DB.getPreferences();
            if (DB.oAccountingPref.bGeneratePDF)
                DB.createBackendTable();
            // Fails the test at once if no QuickBooks session opens.
            Assert.True(QB.createConnection());
        }

        // ends the session and reads the company file QuickBooks wrote
        public static XElement Finish()
        {
            QB.closeConnection();
            return XDocument.Load(sCompanyFile).Root;
        }

        public static string Scalar(string sql)
        {
            // Opens a new connection for each call and disposes it afterwards.
            using (NpgsqlConnection connection = new NpgsqlConnection(POSTGRES))
            {
                connection.Open();
                using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
                    return Convert.ToString(command.ExecuteScalar());
            }
        }

        public static void Execute(string sql)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(POSTGRES))
            {
                connection.Open();
                using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
        }

        // the text at a path such as "BillAddress/City" below a record
        public static string Value(XElement record, string sPath)
        {
            // Each step uses ?. so a missing element anywhere along the path returns null instead
            // of throwing.
            return sPath.Split('/').Aggregate(record, (e, n) => e?.Element(n))?.Value;
        }
    }
}
