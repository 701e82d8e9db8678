/*
 * A typed DataSet with a single table, tblFilter, of two string columns, P1 and P2. The
 * constructor builds and registers the table. The table's overrides make each row it creates a
 * tblFilterRow, so the indexer's cast and the typed getters hold.
 */
using System;
using System.Data;

namespace QuickBooksDesktop
{
    // The documents the front end picked, as it writes them into QuickBooksFilter.index:
    // <DataSetFilter><tblFilter><P1>type</P1><P2>number</P2></tblFilter>...</DataSetFilter>
    internal class DataSetFilter : DataSet
    {
        public DataSetFilter()
        {
            // DataSet writes this name as the document element in XML, matching the root shown
            // above.
            DataSetName = "DataSetFilter";
            tblFilter = new tblFilterDataTable();
            Tables.Add(tblFilter);
        }

        public tblFilterDataTable tblFilter { get; private set; }

        internal class tblFilterDataTable : DataTable
        {
            public tblFilterDataTable() : base("tblFilter")
            {
                Columns.Add("P1", typeof(string));
                Columns.Add("P2", typeof(string));
            }

            public int Count
            {
                get { return Rows.Count; }
            }

            public tblFilterRow this[int index]
            {
                get { return (tblFilterRow)Rows[index]; }
            }

            protected override Type GetRowType()
            {
                return typeof(tblFilterRow);
            }

            /// <summary>
            /// Rows made through NewRow go through here. Without it, the indexer's cast would throw
            /// InvalidCastException.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new tblFilterRow(builder);
            }
        }

        internal class tblFilterRow : DataRow
        {
            internal tblFilterRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string P1
            {
                // An empty cell holds DBNull, and this cast then throws InvalidCastException; the
                // same holds for P2.
                get { return (string)this["P1"]; }
            }

            public string P2
            {
                get { return (string)this["P2"]; }
            }
        }
    }
}
