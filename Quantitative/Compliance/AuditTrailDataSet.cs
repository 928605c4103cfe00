/*
 * Defines a typed DataSet for a batch's audit trail with a single table, Entry, whose EntryRow
 * class exposes the columns as typed properties. The constructor names the data set and adds the
 * table, so XML written from it uses that name as its root and Entry as each record's element. The
 * table's overrides make NewRow and cloning produce EntryRow and EntryDataTable instances, which
 * the Entry accessor and NewEntryRow rely on when they cast.
 */
using System;
using System.Data;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Compliance
{
    /// <summary>
    /// The audit trail of a batch: one <see cref="EntryRow"/> per audited command. Written as XML
    /// its root is <c>QuantAuditTrail</c>, the element the report's audit trail copy reads.
    /// </summary>
    public class AuditTrailDataSet : DataSet
    {
        public AuditTrailDataSet()
        {
            DataSetName = "QuantAuditTrail";
            Tables.Add(new EntryDataTable());
        }

        /// <summary>
        /// Gets the table of audit trail entries.
        /// </summary>
        public EntryDataTable Entry
        {
            // Looks the table up by the name its constructor passes to the base, so the two names
            // must stay equal for this lookup and cast to work.
            get { return (EntryDataTable)Tables["Entry"]; }
        }

        /// <summary>
        /// Audit trail entries: ID, Name (command), User, Time, Action, Reason, Comment,
        /// Succeeded, Message, Exception, and InSession (entry made in the current session).
        /// </summary>
        public class EntryDataTable : DataTable
        {
            public EntryDataTable()
                : base("Entry")
            {
                // No column sets a default value, so a new row holds DBNull in every cell until it
                // is assigned; each getter below handles that in its own way.
                Columns.Add("ID", typeof(int));
                Columns.Add("Name", typeof(string));
                Columns.Add("User", typeof(string));
                Columns.Add("Time", typeof(DateTime));
                Columns.Add("Action", typeof(string));
                Columns.Add("Reason", typeof(string));
                Columns.Add("Comment", typeof(string));
                Columns.Add("Succeeded", typeof(bool));
                Columns.Add("Message", typeof(string));
                Columns.Add("Exception", typeof(string));
                Columns.Add("InSession", typeof(bool));
            }

            public EntryRow NewEntryRow()
            {
                // NewRow builds the row through NewRowFromBuilder below, which is why this cast
                // holds.
                return (EntryRow)NewRow();
            }

            public void AddEntryRow(EntryRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// DataTable calls this when it clones, so a cloned or copied table keeps this typed
            /// class and its row type.
            /// </summary>
            protected override DataTable CreateInstance()
            {
                return new EntryDataTable();
            }

            protected override Type GetRowType()
            {
                return typeof(EntryRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new EntryRow(builder);
            }
        }

        /// <summary>
        /// One audit trail entry.
        /// </summary>
        public class EntryRow : DataRow
        {
            internal EntryRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public int ID
            {
                // Unlike the string and bool getters, this one has no null check, so the cell must
                // be set before it is read.
                get { return (int)this["ID"]; }
                set { this["ID"] = value; }
            }

            public string Name
            {
                get { return GetString("Name"); }
                set { this["Name"] = value; }
            }

            public string User
            {
                get { return GetString("User"); }
                set { this["User"] = value; }
            }

            public DateTime Time
            {
                get { return (DateTime)this["Time"]; }
                set { this["Time"] = value; }
            }

            public string Action
            {
                get { return GetString("Action"); }
                set { this["Action"] = value; }
            }

            public string Reason
            {
                get { return GetString("Reason"); }
                set { this["Reason"] = value; }
            }

            public bool Succeeded
            {
                // An unset cell reads as false instead of failing the cast.
                get { return !IsNull("Succeeded") && (bool)this["Succeeded"]; }
                set { this["Succeeded"] = value; }
            }

            public string Message
            {
                get { return GetString("Message"); }
                set { this["Message"] = value; }
            }

            public string Exception
            {
                get { return GetString("Exception"); }
                set { this["Exception"] = value; }
            }

            public bool InSession
            {
                get { return !IsNull("InSession") && (bool)this["InSession"]; }
                set { this["InSession"] = value; }
            }

            private string GetString(string column)
            {
                // Maps DBNull to null, so the string getters never hand back DBNull.Value.
                return IsNull(column) ? null : (string)this[column];
            }
        }
    }
}
