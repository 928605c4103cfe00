/*
 * Holds a batch's data as six typed tables whose composite keys nest. A sample is keyed by
 * (BatchID, SampleID), its compounds add CompoundID, and qualifiers, peaks and calibration levels
 * each add one more ID; peak qualifiers are keyed by both a peak and a qualifier. The constructor
 * creates the tables, then one named relation and one cascading foreign key for each parent and
 * child pair, and the row classes follow these by name. Typed properties read through GetValue,
 * which throws on DBNull, and write through SetValue. TableBase dispatches per-column change
 * events, suppressed while ColumnEventsDisabled is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration.Reporting;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// The typed data set of a batch: its samples (Batch), the method's compounds and qualifiers per
    /// sample (TargetCompound, TargetQualifier), the peaks found (Peak, PeakQualifier) and the
    /// calibration levels (Calibration). Written in the style of a generated typed data set: typed
    /// tables and rows, keyed Find methods, relations, and per-column change events.
    /// </summary>
    public partial class QuantitationDataSet : DataSet
    {
        /// <summary>
        /// Each field holds the table created in the constructor. The same object sits in Tables,
        /// so changes made through the typed property and through Tables["Batch"] reach one table.
        /// </summary>
        private BatchDataTable tableBatch;
        private TargetCompoundDataTable tableTargetCompound;
        private TargetQualifierDataTable tableTargetQualifier;
        private PeakDataTable tablePeak;
        private PeakQualifierDataTable tablePeakQualifier;
        private CalibrationDataTable tableCalibration;
        /// <summary>
        /// One lock object per data set, created with it and handed out unchanged by LockObject, so
        /// all code that locks through that property shares it.
        /// </summary>
        private readonly object m_lockObject = new object();

        /// <summary>
        /// Tables are created and added to Tables first and relations afterwards, because a
        /// relation and its foreign key can only join tables that already belong to this data set.
        /// </summary>
        public QuantitationDataSet()
        {
            // DataSetName and Namespace name the root element and the XML namespace that DataSet
            // uses when it writes or reads XML.
            DataSetName = "QuantitationDataSet";
            Namespace = "Quantitation";
            // The invariant locale makes string comparison, sorting and Select filter parsing
            // behave the same on every machine. Tables added afterwards take this locale because
            // none sets its own.
            Locale = CultureInfo.InvariantCulture;
            // The table constructors are internal, so code outside this assembly obtains these
            // tables only through a data set built here, with its relations in place.
            tableBatch = new BatchDataTable();
            Tables.Add(tableBatch);
            tableTargetCompound = new TargetCompoundDataTable();
            Tables.Add(tableTargetCompound);
            tableTargetQualifier = new TargetQualifierDataTable();
            Tables.Add(tableTargetQualifier);
            tablePeak = new PeakDataTable();
            Tables.Add(tablePeak);
            tablePeakQualifier = new PeakQualifierDataTable();
            Tables.Add(tablePeakQualifier);
            tableCalibration = new CalibrationDataTable();
            Tables.Add(tableCalibration);
            // This link joins on the whole Batch key. Every deeper relation likewise joins on the
            // whole key of its parent, which is the leading part of the child key; for example,
            // peak (1, 3, 7, 2) belongs to compound (1, 3, 7) of sample (1, 3).
            AddRelation("FK_Batch_TargetCompound", tableBatch, tableTargetCompound, "BatchID", "SampleID");
            // Qualifiers, peaks and calibration levels all hang off the compound by the same three
            // columns, so deleting a compound deletes all three kinds of child rows through the
            // cascade rule.
            AddRelation("FK_TargetCompound_TargetQualifier", tableTargetCompound, tableTargetQualifier, "BatchID", "SampleID", "CompoundID");
            AddRelation("FK_TargetCompound_Peak", tableTargetCompound, tablePeak, "BatchID", "SampleID", "CompoundID");
            AddRelation("FK_TargetCompound_Calibration", tableTargetCompound, tableCalibration, "BatchID", "SampleID", "CompoundID");
            // PeakQualifier has two parents: the Peak that shares its PeakID and the
            // TargetQualifier that shares its QualifierID. With constraints enforced, a peak
            // qualifier row can only be added when both parents exist, and deleting either parent
            // deletes it.
            AddRelation("FK_Peak_PeakQualifier", tablePeak, tablePeakQualifier, "BatchID", "SampleID", "CompoundID", "PeakID");
            AddRelation("FK_TargetQualifier_PeakQualifier", tableTargetQualifier, tablePeakQualifier, "BatchID", "SampleID", "CompoundID", "QualifierID");
        }

        /// <summary>
        /// These accessors return the fields set in the constructor and are never null.
        /// </summary>
        public BatchDataTable Batch { get { return tableBatch; } }
        public TargetCompoundDataTable TargetCompound { get { return tableTargetCompound; } }
        public TargetQualifierDataTable TargetQualifier { get { return tableTargetQualifier; } }
        public PeakDataTable Peak { get { return tablePeak; } }
        public PeakQualifierDataTable PeakQualifier { get { return tablePeakQualifier; } }
        public CalibrationDataTable Calibration { get { return tableCalibration; } }

        /// <summary>Lock taken by the analysis while it changes rows from worker threads.</summary>
        public object LockObject
        {
            get { return m_lockObject; }
        }

        /// <summary>While true, the per-column change events (SampleTypeChanged, ...) are not raised.</summary>
        public bool ColumnEventsDisabled { get; set; }

        /// <summary>Number formats used for messages about masses and times.</summary>
        public INumericFormat NumberFormat { get; set; }

        /// <summary>
        /// Uses one list of column names for both sides, so parent and child must name the joined
        /// columns alike and list them in key order.
        /// </summary>
        private void AddRelation(string name, DataTable parent, DataTable child, params string[] columns)
        {
            // Array.ConvertAll keeps the order of the names. The constraint and the relation both
            // pair parent and child columns by position, so the i-th name links the i-th column of
            // each table.
            DataColumn[] parentColumns = Array.ConvertAll(columns, c => parent.Columns[c]);
            DataColumn[] childColumns = Array.ConvertAll(columns, c => child.Columns[c]);
            // The foreign key shares its name with the relation: report code looks one up by the other.
            ForeignKeyConstraint key = new ForeignKeyConstraint(name, parentColumns, childColumns);
            // AcceptChanges or RejectChanges on a parent row is not passed on to its child rows;
            // each row's change state is handled on its own.
            key.AcceptRejectRule = AcceptRejectRule.None;
            // A deleted parent takes its child rows with it, and a changed parent key value is
            // copied into the matching child key columns. For example, changing a sample's
            // SampleID from 3 to 4 rewrites SampleID in its compounds, and from there in their
            // qualifiers, peaks and calibration levels.
            key.DeleteRule = Rule.Cascade;
            key.UpdateRule = Rule.Cascade;
            child.Constraints.Add(key);
            // The relation is made with createConstraints false, so it adds no constraint of its
            // own; the foreign key above, with its cascade rules, enforces the link.
            Relations.Add(new DataRelation(name, parentColumns, childColumns, false));
        }

        /// <summary>
        /// Reads the current value and unboxes it as T, so T must be exactly the column's type. The
        /// IDs are short, and reading one as int would throw InvalidCastException.
        /// </summary>
        private static T GetValue<T>(DataRow row, DataColumn column)
        {
            // For a row marked Deleted this read already throws DeletedRowInaccessibleException,
            // before any DBNull check.
            object value = row[column];
            // An empty cell becomes a StrongTypingException naming the column and table. This is
            // why nullable columns are tested with their Is...Null method before being read.
            if (value == DBNull.Value)
            {
                throw new StrongTypingException(string.Format(CultureInfo.InvariantCulture,
                    "The value for column '{0}' in table '{1}' is DBNull.", column.ColumnName, column.Table.TableName), null);
            }
            return (T)value;
        }

        /// <summary>
        /// A null reference is stored as DBNull, so assigning null to a string property empties the
        /// cell. The value types used by the typed properties are stored as given.
        /// </summary>
        private static void SetValue(DataRow row, DataColumn column, object value)
        {
            row[column] = value ?? DBNull.Value;
        }

        /// <summary>
        /// Base of the typed tables: typed row arrays for Select and relations (DataTable makes them
        /// from GetRowType), typed enumeration,
        /// and the per-column change events, gated by <see cref="ColumnEventsDisabled"/>.
        /// </summary>
        public abstract class TableBase<TRow> : DataTable, IEnumerable<TRow> where TRow : DataRow
        {
            /// <summary>
            /// Maps a column name to the combined delegate of every handler added through that
            /// column's ...Changed event. After the last handler is removed, the entry stays with a
            /// null delegate.
            /// </summary>
            private readonly Dictionary<string, DataColumnChangeEventHandler> m_columnHandlers =
                new Dictionary<string, DataColumnChangeEventHandler>();
            /// <summary>
            /// Names of the columns whose handlers run from ColumnChanging instead of
            /// ColumnChanged; the Batch table adds LevelName here in its constructor.
            /// </summary>
            private readonly List<string> m_beforeCommit = new List<string>();

            /// <summary>
            /// The name becomes TableName, which GetValue puts in its StrongTypingException
            /// message.
            /// </summary>
            protected TableBase(string name) : base(name)
            {
            }

            /// <summary>
            /// Counts every entry of Rows, including rows marked Deleted, because DataRowCollection
            /// keeps them until AcceptChanges.
            /// </summary>
            public int Count
            {
                get { return Rows.Count; }
            }

            /// <summary>
            /// Positions follow the Rows collection, so they shift when a row is removed; an index
            /// outside 0 to Count - 1 throws.
            /// </summary>
            public TRow this[int index]
            {
                get { return (TRow)Rows[index]; }
            }

            /// <summary>
            /// Yields rows in Rows order, including rows marked Deleted, whose current values throw
            /// when read; a caller that reads columns has to skip those by RowState.
            /// </summary>
            public IEnumerator<TRow> GetEnumerator()
            {
                foreach (DataRow row in Rows)
                {
                    yield return (TRow)row;
                }
            }

            /// <summary>
            /// The non-generic form hands back the same typed iterator.
            /// </summary>
            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            /// <summary>
            /// The key flag only sets AllowDBNull: key columns reject DBNull and all other columns
            /// accept it. The primary key itself is set by each table's constructor after its
            /// columns.
            /// </summary>
            protected DataColumn AddColumn(string name, Type type, bool key)
            {
                DataColumn column = new DataColumn(name, type);
                column.AllowDBNull = !key;
                Columns.Add(column);
                return column;
            }

            /// <summary>
            /// The column's event fires from ColumnChanging, before the value is stored, so a
            /// handler sees the old value in the row and the new one as ProposedValue.
            /// </summary>
            protected void FireBeforeCommit(string column)
            {
                // Only membership is tested later, so registering a column twice has no further
                // effect.
                m_beforeCommit.Add(column);
            }

            protected void AddColumnHandler(string column, DataColumnChangeEventHandler handler)
            {
                DataColumnChangeEventHandler handlers;
                m_columnHandlers.TryGetValue(column, out handlers);
                // TryGetValue leaves handlers null when the column has no entry yet, and null plus
                // a handler is that handler. The first subscription therefore creates the entry,
                // and later ones combine with it.
                m_columnHandlers[column] = handlers + handler;
            }

            protected void RemoveColumnHandler(string column, DataColumnChangeEventHandler handler)
            {
                DataColumnChangeEventHandler handlers;
                if (m_columnHandlers.TryGetValue(column, out handlers))
                {
                    // Removing a handler that was never added leaves the delegate unchanged.
                    // Removing the last one stores null, which RaiseColumnEvent checks before
                    // invoking.
                    m_columnHandlers[column] = handlers - handler;
                }
            }

            /// <summary>
            /// The row type must be the class NewRowFromBuilder creates. Select and GetChildRows
            /// build arrays of this type, and the typed array casts in the row classes rely on it.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(TRow);
            }

            protected override void OnColumnChanging(DataColumnChangeEventArgs e)
            {
                // The base call raises the ordinary ColumnChanging event first, so DataTable
                // subscribers run before the per-column handler. For before-commit columns the row
                // still holds the old value at this point.
                base.OnColumnChanging(e);
                // A column is raised either here or in OnColumnChanged, never both, so each change
                // of a watched column reaches its handlers once.
                if (m_beforeCommit.Contains(e.Column.ColumnName))
                {
                    RaiseColumnEvent(e);
                }
            }

            protected override void OnColumnChanged(DataColumnChangeEventArgs e)
            {
                base.OnColumnChanged(e);
                // Columns not registered as before-commit are raised here, after the value is
                // stored, so e.Row already returns the new value.
                if (!m_beforeCommit.Contains(e.Column.ColumnName))
                {
                    RaiseColumnEvent(e);
                }
            }

            private void RaiseColumnEvent(DataColumnChangeEventArgs e)
            {
                // DataSet is null while the table belongs to no data set; the events are then
                // raised, as there is no ColumnEventsDisabled flag to consult.
                QuantitationDataSet dataSet = DataSet as QuantitationDataSet;
                DataColumnChangeEventHandler handlers;
                // A detached row (a copy being filled) is no edit of the table.
                if ((dataSet == null || !dataSet.ColumnEventsDisabled) && e.Row.RowState != DataRowState.Detached &&
                    m_columnHandlers.TryGetValue(e.Column.ColumnName, out handlers) && handlers != null)
                {
                    // Handlers get the table as sender and the original arguments, so e.Row and
                    // e.Column identify the changed cell and e.ProposedValue carries the new
                    // value.
                    handlers(this, e);
                }
            }
        }

        /// <summary>The Batch table.</summary>
        public partial class BatchDataTable : TableBase<BatchRow>
        {
            /// <summary>
            /// Column objects, assigned once in the constructor and read by BatchRow through the
            /// ...Column properties.
            /// </summary>
            private DataColumn columnBatchID;
            private DataColumn columnSampleID;
            private DataColumn columnSampleName;
            private DataColumn columnSampleType;
            private DataColumn columnDataFileName;
            private DataColumn columnAcqDateTime;
            private DataColumn columnLevelName;
            private DataColumn columnCalibrationReferenceSampleID;
            private DataColumn columnDilution;
            private DataColumn columnSampleAmount;
            private DataColumn columnTotalSampleAmount;
            private DataColumn columnISTDDilution;
            private DataColumn columnQuantitationMessage;
            private DataColumn columnDADateTime;
            private DataColumn columnGraphicSampleChromatogram;

            /// <summary>
            /// Columns are added in this order, which fixes their ordinals. Only BatchID and
            /// SampleID are key columns, so every other column accepts DBNull.
            /// </summary>
            internal BatchDataTable() : base("Batch")
            {
                columnBatchID = AddColumn("BatchID", typeof(short), true);
                columnSampleID = AddColumn("SampleID", typeof(short), true);
                columnSampleName = AddColumn("SampleName", typeof(string), false);
                columnSampleType = AddColumn("SampleType", typeof(string), false);
                columnDataFileName = AddColumn("DataFileName", typeof(string), false);
                columnAcqDateTime = AddColumn("AcqDateTime", typeof(DateTime), false);
                columnLevelName = AddColumn("LevelName", typeof(string), false);
                // Holds the SampleID of the sample whose calibration this one uses.
                // GetCalReferenceCompoundRow pairs it with the compound's own BatchID and
                // CompoundID, and null means the sample uses its own calibration.
                columnCalibrationReferenceSampleID = AddColumn("CalibrationReferenceSampleID", typeof(short), false);
                columnDilution = AddColumn("Dilution", typeof(double), false);
                columnSampleAmount = AddColumn("SampleAmount", typeof(double), false);
                columnTotalSampleAmount = AddColumn("TotalSampleAmount", typeof(double), false);
                columnISTDDilution = AddColumn("ISTDDilution", typeof(double), false);
                columnQuantitationMessage = AddColumn("QuantitationMessage", typeof(string), false);
                columnDADateTime = AddColumn("DADateTime", typeof(DateTime), false);
                columnGraphicSampleChromatogram = AddColumn("GraphicSampleChromatogram", typeof(string), false);
                // Setting the primary key also makes (BatchID, SampleID) unique, so one batch
                // cannot hold two samples with the same SampleID. FindByBatchIDSampleID searches
                // on this key and FK_Batch_TargetCompound joins on it.
                PrimaryKey = new DataColumn[] { columnBatchID, columnSampleID };
                // With this call, LevelNameChanged handlers run before a new level name is stored,
                // while the row still reports the old one.
                FireBeforeCommit("LevelName");
            }

            /// <summary>
            /// The column objects let callers use DataRow.IsNull, the row indexer or DataColumn
            /// settings without spelling out names.
            /// </summary>
            public DataColumn BatchIDColumn { get { return columnBatchID; } }
            public DataColumn SampleIDColumn { get { return columnSampleID; } }
            public DataColumn SampleNameColumn { get { return columnSampleName; } }
            public DataColumn SampleTypeColumn { get { return columnSampleType; } }
            public DataColumn DataFileNameColumn { get { return columnDataFileName; } }
            public DataColumn AcqDateTimeColumn { get { return columnAcqDateTime; } }
            public DataColumn LevelNameColumn { get { return columnLevelName; } }
            public DataColumn CalibrationReferenceSampleIDColumn { get { return columnCalibrationReferenceSampleID; } }
            public DataColumn DilutionColumn { get { return columnDilution; } }
            public DataColumn SampleAmountColumn { get { return columnSampleAmount; } }
            public DataColumn TotalSampleAmountColumn { get { return columnTotalSampleAmount; } }
            public DataColumn ISTDDilutionColumn { get { return columnISTDDilution; } }
            public DataColumn QuantitationMessageColumn { get { return columnQuantitationMessage; } }
            public DataColumn DADateTimeColumn { get { return columnDADateTime; } }
            public DataColumn GraphicSampleChromatogramColumn { get { return columnGraphicSampleChromatogram; } }

            /// <summary>
            /// Each ...Changed event stores its handler in TableBase's per-column map instead of a
            /// delegate field; six Batch columns can be watched this way.
            /// </summary>
            public event DataColumnChangeEventHandler SampleTypeChanged
            {
                add { AddColumnHandler("SampleType", value); }
                remove { RemoveColumnHandler("SampleType", value); }
            }

            /// <summary>
            /// Raised from ColumnChanging, so e.Row[LevelNameColumn] still returns the old name and
            /// e.ProposedValue the new one.
            /// </summary>
            public event DataColumnChangeEventHandler LevelNameChanged
            {
                add { AddColumnHandler("LevelName", value); }
                remove { RemoveColumnHandler("LevelName", value); }
            }

            /// <summary>
            /// Raised after the value is stored, like SampleAmountChanged,
            /// TotalSampleAmountChanged, ISTDDilutionChanged and SampleTypeChanged.
            /// </summary>
            public event DataColumnChangeEventHandler DilutionChanged
            {
                add { AddColumnHandler("Dilution", value); }
                remove { RemoveColumnHandler("Dilution", value); }
            }

            public event DataColumnChangeEventHandler SampleAmountChanged
            {
                add { AddColumnHandler("SampleAmount", value); }
                remove { RemoveColumnHandler("SampleAmount", value); }
            }

            public event DataColumnChangeEventHandler TotalSampleAmountChanged
            {
                add { AddColumnHandler("TotalSampleAmount", value); }
                remove { RemoveColumnHandler("TotalSampleAmount", value); }
            }

            public event DataColumnChangeEventHandler ISTDDilutionChanged
            {
                add { AddColumnHandler("ISTDDilution", value); }
                remove { RemoveColumnHandler("ISTDDilution", value); }
            }

            /// <summary>
            /// Returns a detached BatchRow made through NewRowFromBuilder. BatchID and SampleID
            /// must be set before AddBatchRow because they reject DBNull, and column events stay
            /// silent while the row is detached.
            /// </summary>
            public BatchRow NewBatchRow() { return (BatchRow)NewRow(); }
            /// <summary>
            /// Rows.Add checks the constraints, so a second row with the same (BatchID, SampleID)
            /// throws ConstraintException.
            /// </summary>
            public void AddBatchRow(BatchRow row) { Rows.Add(row); }
            /// <summary>
            /// Unlike DataRow.Delete, Rows.Remove takes the row out of Rows at once; the cascade
            /// delete rule also deletes the sample's compound rows.
            /// </summary>
            public void RemoveBatchRow(BatchRow row) { Rows.Remove(row); }

            /// <summary>
            /// Returns null when no row has that key pair.
            /// </summary>
            public BatchRow FindByBatchIDSampleID(short batchID, short sampleID)
            {
                return (BatchRow)Rows.Find(new object[] { batchID, sampleID });
            }

            /// <summary>
            /// DataTable calls this for every row it makes, from NewRow as well as when loading or
            /// merging. Every row of this table is therefore a BatchRow, and the typed casts hold.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new BatchRow(builder); }
        }

        /// <summary>A row of the Batch table.</summary>
        public partial class BatchRow : DataRow
        {
            /// <summary>
            /// The row's table, cast once at construction, so each accessor reaches its column
            /// object without a lookup by name.
            /// </summary>
            private readonly BatchDataTable tableBatch;

            internal BatchRow(DataRowBuilder builder) : base(builder)
            {
                // The builder has already tied the row to its table, so Table is set and the cast
                // holds for rows made by BatchDataTable.
                tableBatch = (BatchDataTable)Table;
            }

            /// <summary>
            /// Once a row is in the table its key columns cannot hold DBNull. On a new detached row
            /// they are still empty, and reading them throws StrongTypingException.
            /// </summary>
            public short BatchID { get { return GetValue<short>(this, tableBatch.BatchIDColumn); } set { SetValue(this, tableBatch.BatchIDColumn, value); } }
            public short SampleID { get { return GetValue<short>(this, tableBatch.SampleIDColumn); } set { SetValue(this, tableBatch.SampleIDColumn, value); } }
            /// <summary>
            /// Nullable columns such as SampleName throw when read while empty; ValidateMethod
            /// tests IsSampleNameNull first and shows the SampleID instead.
            /// </summary>
            public string SampleName { get { return GetValue<string>(this, tableBatch.SampleNameColumn); } set { SetValue(this, tableBatch.SampleNameColumn, value); } }
            /// <summary>
            /// SampleType is stored as text, so conversion to the SampleType enum is left to
            /// callers; ValidateMethod checks the text against the member names.
            /// </summary>
            public string SampleType { get { return GetValue<string>(this, tableBatch.SampleTypeColumn); } set { SetValue(this, tableBatch.SampleTypeColumn, value); } }
            public string DataFileName { get { return GetValue<string>(this, tableBatch.DataFileNameColumn); } set { SetValue(this, tableBatch.DataFileNameColumn, value); } }
            public DateTime AcqDateTime { get { return GetValue<DateTime>(this, tableBatch.AcqDateTimeColumn); } set { SetValue(this, tableBatch.AcqDateTimeColumn, value); } }
            public string LevelName { get { return GetValue<string>(this, tableBatch.LevelNameColumn); } set { SetValue(this, tableBatch.LevelNameColumn, value); } }
            public short CalibrationReferenceSampleID { get { return GetValue<short>(this, tableBatch.CalibrationReferenceSampleIDColumn); } set { SetValue(this, tableBatch.CalibrationReferenceSampleIDColumn, value); } }
            public double Dilution { get { return GetValue<double>(this, tableBatch.DilutionColumn); } set { SetValue(this, tableBatch.DilutionColumn, value); } }
            public double SampleAmount { get { return GetValue<double>(this, tableBatch.SampleAmountColumn); } set { SetValue(this, tableBatch.SampleAmountColumn, value); } }
            public double TotalSampleAmount { get { return GetValue<double>(this, tableBatch.TotalSampleAmountColumn); } set { SetValue(this, tableBatch.TotalSampleAmountColumn, value); } }
            public double ISTDDilution { get { return GetValue<double>(this, tableBatch.ISTDDilutionColumn); } set { SetValue(this, tableBatch.ISTDDilutionColumn, value); } }
            public string QuantitationMessage { get { return GetValue<string>(this, tableBatch.QuantitationMessageColumn); } set { SetValue(this, tableBatch.QuantitationMessageColumn, value); } }
            /// <summary>
            /// DADateTime and GraphicSampleChromatogram have no Is...Null method below; test them
            /// with IsNull and the matching ...Column property before reading.
            /// </summary>
            public DateTime DADateTime { get { return GetValue<DateTime>(this, tableBatch.DADateTimeColumn); } set { SetValue(this, tableBatch.DADateTimeColumn, value); } }
            public string GraphicSampleChromatogram { get { return GetValue<string>(this, tableBatch.GraphicSampleChromatogramColumn); } set { SetValue(this, tableBatch.GraphicSampleChromatogramColumn, value); } }

            /// <summary>
            /// Each Is...Null method tests one column's current value. On a fresh row, every column
            /// without a default value reports null.
            /// </summary>
            public bool IsSampleNameNull() { return IsNull(tableBatch.SampleNameColumn); }
            public bool IsSampleTypeNull() { return IsNull(tableBatch.SampleTypeColumn); }
            public bool IsDataFileNameNull() { return IsNull(tableBatch.DataFileNameColumn); }
            public bool IsAcqDateTimeNull() { return IsNull(tableBatch.AcqDateTimeColumn); }
            public bool IsLevelNameNull() { return IsNull(tableBatch.LevelNameColumn); }
            public bool IsCalibrationReferenceSampleIDNull() { return IsNull(tableBatch.CalibrationReferenceSampleIDColumn); }
            public bool IsDilutionNull() { return IsNull(tableBatch.DilutionColumn); }
            public bool IsSampleAmountNull() { return IsNull(tableBatch.SampleAmountColumn); }
            public bool IsTotalSampleAmountNull() { return IsNull(tableBatch.TotalSampleAmountColumn); }
            public bool IsISTDDilutionNull() { return IsNull(tableBatch.ISTDDilutionColumn); }
            public bool IsQuantitationMessageNull() { return IsNull(tableBatch.QuantitationMessageColumn); }

            /// <summary>
            /// Follows FK_Batch_TargetCompound to the compounds with this row's BatchID and
            /// SampleID. Because of GetRowType the array is already a TargetCompoundRow[], and it
            /// is empty when the sample has no compounds.
            /// </summary>
            public TargetCompoundRow[] GetTargetCompoundRows() { return (TargetCompoundRow[])GetChildRows(Table.ChildRelations["FK_Batch_TargetCompound"]); }
        }

        /// <summary>The TargetCompound table.</summary>
        public partial class TargetCompoundDataTable : TableBase<TargetCompoundRow>
        {
            /// <summary>
            /// Column objects for the compound columns, set in the constructor; NoiseRegions is
            /// added there without a field.
            /// </summary>
            private DataColumn columnBatchID;
            private DataColumn columnSampleID;
            private DataColumn columnCompoundID;
            private DataColumn columnCompoundName;
            private DataColumn columnCompoundType;
            private DataColumn columnCompoundGroup;
            private DataColumn columnTimeSegment;
            private DataColumn columnUserDefined;
            private DataColumn columnCASNumber;
            private DataColumn columnISTDFlag;
            private DataColumn columnISTDCompoundID;
            private DataColumn columnISTDConcentration;
            private DataColumn columnConcentrationUnits;
            private DataColumn columnMZ;
            private DataColumn columnSelectedMZ;
            private DataColumn columnRetentionTime;
            private DataColumn columnTimeReferenceFlag;
            private DataColumn columnQuantitateByHeight;
            private DataColumn columnScanType;
            private DataColumn columnIonPolarity;
            private DataColumn columnCollisionEnergy;
            private DataColumn columnCollisionEnergyDelta;
            private DataColumn columnMZExtractionWindowFilterLeft;
            private DataColumn columnMZExtractionWindowFilterRight;
            private DataColumn columnMZExtractionWindowUnits;
            private DataColumn columnAreaCorrectionMZ;
            private DataColumn columnAreaCorrectionFactor;
            private DataColumn columnPeakSelectionCriterion;
            private DataColumn columnNoiseAlgorithmType;
            private DataColumn columnNoiseStandardDeviationMultiplier;
            private DataColumn columnIntegrator;
            private DataColumn columnIntegrationParameters;
            private DataColumn columnMinimumPercentPurity;
            private DataColumn columnRelativeISTDMultiplier;
            private DataColumn columnRxUnlabeledIsotopicDilution;
            private DataColumn columnRyLabeledIsotopicDilution;
            private DataColumn columnCurveFit;
            private DataColumn columnCurveFitOrigin;
            private DataColumn columnCurveFitWeight;
            private DataColumn columnBlankResponseOffset;
            private DataColumn columnExpectedConcentration;
            private DataColumn columnMultiplier;
            private DataColumn columnPrimaryHitPeakID;
            private DataColumn columnCurveFitR2;
            private DataColumn columnCurveFitFormula;
            private DataColumn columnCurveFitStatus;
            private DataColumn columnCurveFitLimitLow;
            private DataColumn columnCurveFitLimitHigh;
            private DataColumn columnAverageResponseFactor;
            private DataColumn columnAverageRelativeRetentionTime;
            private DataColumn columnOutlierMinimumCurveFitR2;
            private DataColumn columnOutlierResponseCheckBelowLimit;
            private DataColumn columnQuantitationMessage;
            private DataColumn columnGraphicTargetCompoundCalibration;
            private DataColumn columnGraphicPeakChromatogram;
            private DataColumn columnGraphicPeakSpectrum;
            private DataColumn columnGraphicPeakQualifiers;

            /// <summary>
            /// Only BatchID, SampleID and CompoundID are key columns. Everything else accepts
            /// DBNull, including MZ, RetentionTime and the curve fit settings that ValidateMethod
            /// reports as required.
            /// </summary>
            internal TargetCompoundDataTable() : base("TargetCompound")
            {
                columnBatchID = AddColumn("BatchID", typeof(short), true);
                columnSampleID = AddColumn("SampleID", typeof(short), true);
                columnCompoundID = AddColumn("CompoundID", typeof(short), true);
                columnCompoundName = AddColumn("CompoundName", typeof(string), false);
                columnCompoundType = AddColumn("CompoundType", typeof(string), false);
                columnCompoundGroup = AddColumn("CompoundGroup", typeof(string), false);
                columnTimeSegment = AddColumn("TimeSegment", typeof(int), false);
                columnUserDefined = AddColumn("UserDefined", typeof(string), false);
                columnCASNumber = AddColumn("CASNumber", typeof(string), false);
                // ISTDFlag can be null as well as true or false; ValidateMethod treats null like
                // false.
                columnISTDFlag = AddColumn("ISTDFlag", typeof(bool), false);
                columnISTDCompoundID = AddColumn("ISTDCompoundID", typeof(short), false);
                columnISTDConcentration = AddColumn("ISTDConcentration", typeof(double), false);
                columnConcentrationUnits = AddColumn("ConcentrationUnits", typeof(string), false);
                columnMZ = AddColumn("MZ", typeof(double), false);
                columnSelectedMZ = AddColumn("SelectedMZ", typeof(double), false);
                columnRetentionTime = AddColumn("RetentionTime", typeof(double), false);
                columnTimeReferenceFlag = AddColumn("TimeReferenceFlag", typeof(bool), false);
                columnQuantitateByHeight = AddColumn("QuantitateByHeight", typeof(bool), false);
                columnScanType = AddColumn("ScanType", typeof(string), false);
                columnIonPolarity = AddColumn("IonPolarity", typeof(string), false);
                columnCollisionEnergy = AddColumn("CollisionEnergy", typeof(double), false);
                columnCollisionEnergyDelta = AddColumn("CollisionEnergyDelta", typeof(double), false);
                columnMZExtractionWindowFilterLeft = AddColumn("MZExtractionWindowFilterLeft", typeof(double), false);
                columnMZExtractionWindowFilterRight = AddColumn("MZExtractionWindowFilterRight", typeof(double), false);
                columnMZExtractionWindowUnits = AddColumn("MZExtractionWindowUnits", typeof(string), false);
                columnAreaCorrectionMZ = AddColumn("AreaCorrectionMZ", typeof(double), false);
                columnAreaCorrectionFactor = AddColumn("AreaCorrectionFactor", typeof(double), false);
                columnPeakSelectionCriterion = AddColumn("PeakSelectionCriterion", typeof(string), false);
                columnNoiseAlgorithmType = AddColumn("NoiseAlgorithmType", typeof(string), false);
                columnNoiseStandardDeviationMultiplier = AddColumn("NoiseStandardDeviationMultiplier", typeof(double), false);
                columnIntegrator = AddColumn("Integrator", typeof(string), false);
                columnIntegrationParameters = AddColumn("IntegrationParameters", typeof(string), false);
                columnMinimumPercentPurity = AddColumn("MinimumPercentPurity", typeof(double), false);
                columnRelativeISTDMultiplier = AddColumn("RelativeISTDMultiplier", typeof(double), false);
                columnRxUnlabeledIsotopicDilution = AddColumn("RxUnlabeledIsotopicDilution", typeof(double), false);
                columnRyLabeledIsotopicDilution = AddColumn("RyLabeledIsotopicDilution", typeof(double), false);
                // CurveFit, CurveFitOrigin and CurveFitWeight hold enum member names as text,
                // which ValidateMethod checks against CurveFitType, CurveFitOrigin and
                // CurveFitWeighting.
                columnCurveFit = AddColumn("CurveFit", typeof(string), false);
                columnCurveFitOrigin = AddColumn("CurveFitOrigin", typeof(string), false);
                columnCurveFitWeight = AddColumn("CurveFitWeight", typeof(string), false);
                columnBlankResponseOffset = AddColumn("BlankResponseOffset", typeof(double), false);
                columnExpectedConcentration = AddColumn("ExpectedConcentration", typeof(double), false);
                columnMultiplier = AddColumn("Multiplier", typeof(double), false);
                // PrimaryHitPeakID holds the PeakID of one of this compound's Peak rows. No
                // constraint ties the two, so FindPrimaryPeak can return null even when this
                // column is set.
                columnPrimaryHitPeakID = AddColumn("PrimaryHitPeakID", typeof(short), false);
                columnCurveFitR2 = AddColumn("CurveFitR2", typeof(double), false);
                columnCurveFitFormula = AddColumn("CurveFitFormula", typeof(string), false);
                columnCurveFitStatus = AddColumn("CurveFitStatus", typeof(string), false);
                columnCurveFitLimitLow = AddColumn("CurveFitLimitLow", typeof(double), false);
                columnCurveFitLimitHigh = AddColumn("CurveFitLimitHigh", typeof(double), false);
                columnAverageResponseFactor = AddColumn("AverageResponseFactor", typeof(double), false);
                columnAverageRelativeRetentionTime = AddColumn("AverageRelativeRetentionTime", typeof(double), false);
                columnOutlierMinimumCurveFitR2 = AddColumn("OutlierMinimumCurveFitR2", typeof(string), false);
                columnOutlierResponseCheckBelowLimit = AddColumn("OutlierResponseCheckBelowLimit", typeof(string), false);
                columnQuantitationMessage = AddColumn("QuantitationMessage", typeof(string), false);
                columnGraphicTargetCompoundCalibration = AddColumn("GraphicTargetCompoundCalibration", typeof(string), false);
                columnGraphicPeakChromatogram = AddColumn("GraphicPeakChromatogram", typeof(string), false);
                columnGraphicPeakSpectrum = AddColumn("GraphicPeakSpectrum", typeof(string), false);
                columnGraphicPeakQualifiers = AddColumn("GraphicPeakQualifiers", typeof(string), false);
                // NoiseRegions gets no field and no typed accessor; ParseNoiseRegions reads it by
                // name.
                AddColumn("NoiseRegions", typeof(string), false);
                // The three-part key lets each sample carry its own copy of every compound, so
                // CompoundID 7 can appear once per sample of the batch. FK_Batch_TargetCompound
                // uses the first two parts to reach the sample.
                PrimaryKey = new DataColumn[] { columnBatchID, columnSampleID, columnCompoundID };
            }

            public DataColumn BatchIDColumn { get { return columnBatchID; } }
            public DataColumn SampleIDColumn { get { return columnSampleID; } }
            public DataColumn CompoundIDColumn { get { return columnCompoundID; } }
            public DataColumn CompoundNameColumn { get { return columnCompoundName; } }
            public DataColumn CompoundTypeColumn { get { return columnCompoundType; } }
            public DataColumn CompoundGroupColumn { get { return columnCompoundGroup; } }
            public DataColumn TimeSegmentColumn { get { return columnTimeSegment; } }
            public DataColumn UserDefinedColumn { get { return columnUserDefined; } }
            public DataColumn CASNumberColumn { get { return columnCASNumber; } }
            public DataColumn ISTDFlagColumn { get { return columnISTDFlag; } }
            public DataColumn ISTDCompoundIDColumn { get { return columnISTDCompoundID; } }
            public DataColumn ISTDConcentrationColumn { get { return columnISTDConcentration; } }
            public DataColumn ConcentrationUnitsColumn { get { return columnConcentrationUnits; } }
            public DataColumn MZColumn { get { return columnMZ; } }
            public DataColumn SelectedMZColumn { get { return columnSelectedMZ; } }
            public DataColumn RetentionTimeColumn { get { return columnRetentionTime; } }
            public DataColumn TimeReferenceFlagColumn { get { return columnTimeReferenceFlag; } }
            public DataColumn QuantitateByHeightColumn { get { return columnQuantitateByHeight; } }
            public DataColumn ScanTypeColumn { get { return columnScanType; } }
            public DataColumn IonPolarityColumn { get { return columnIonPolarity; } }
            public DataColumn CollisionEnergyColumn { get { return columnCollisionEnergy; } }
            public DataColumn CollisionEnergyDeltaColumn { get { return columnCollisionEnergyDelta; } }
            public DataColumn MZExtractionWindowFilterLeftColumn { get { return columnMZExtractionWindowFilterLeft; } }
            public DataColumn MZExtractionWindowFilterRightColumn { get { return columnMZExtractionWindowFilterRight; } }
            public DataColumn MZExtractionWindowUnitsColumn { get { return columnMZExtractionWindowUnits; } }
            public DataColumn AreaCorrectionMZColumn { get { return columnAreaCorrectionMZ; } }
            public DataColumn AreaCorrectionFactorColumn { get { return columnAreaCorrectionFactor; } }
            public DataColumn PeakSelectionCriterionColumn { get { return columnPeakSelectionCriterion; } }
            public DataColumn NoiseAlgorithmTypeColumn { get { return columnNoiseAlgorithmType; } }
            public DataColumn NoiseStandardDeviationMultiplierColumn { get { return columnNoiseStandardDeviationMultiplier; } }
            public DataColumn IntegratorColumn { get { return columnIntegrator; } }
            public DataColumn IntegrationParametersColumn { get { return columnIntegrationParameters; } }
            public DataColumn MinimumPercentPurityColumn { get { return columnMinimumPercentPurity; } }
            public DataColumn RelativeISTDMultiplierColumn { get { return columnRelativeISTDMultiplier; } }
            public DataColumn RxUnlabeledIsotopicDilutionColumn { get { return columnRxUnlabeledIsotopicDilution; } }
            public DataColumn RyLabeledIsotopicDilutionColumn { get { return columnRyLabeledIsotopicDilution; } }
            public DataColumn CurveFitColumn { get { return columnCurveFit; } }
            public DataColumn CurveFitOriginColumn { get { return columnCurveFitOrigin; } }
            public DataColumn CurveFitWeightColumn { get { return columnCurveFitWeight; } }
            public DataColumn BlankResponseOffsetColumn { get { return columnBlankResponseOffset; } }
            public DataColumn ExpectedConcentrationColumn { get { return columnExpectedConcentration; } }
            public DataColumn MultiplierColumn { get { return columnMultiplier; } }
            public DataColumn PrimaryHitPeakIDColumn { get { return columnPrimaryHitPeakID; } }
            public DataColumn CurveFitR2Column { get { return columnCurveFitR2; } }
            public DataColumn CurveFitFormulaColumn { get { return columnCurveFitFormula; } }
            public DataColumn CurveFitStatusColumn { get { return columnCurveFitStatus; } }
            public DataColumn CurveFitLimitLowColumn { get { return columnCurveFitLimitLow; } }
            public DataColumn CurveFitLimitHighColumn { get { return columnCurveFitLimitHigh; } }
            public DataColumn AverageResponseFactorColumn { get { return columnAverageResponseFactor; } }
            public DataColumn AverageRelativeRetentionTimeColumn { get { return columnAverageRelativeRetentionTime; } }
            public DataColumn OutlierMinimumCurveFitR2Column { get { return columnOutlierMinimumCurveFitR2; } }
            public DataColumn OutlierResponseCheckBelowLimitColumn { get { return columnOutlierResponseCheckBelowLimit; } }
            public DataColumn QuantitationMessageColumn { get { return columnQuantitationMessage; } }
            public DataColumn GraphicTargetCompoundCalibrationColumn { get { return columnGraphicTargetCompoundCalibration; } }
            public DataColumn GraphicPeakChromatogramColumn { get { return columnGraphicPeakChromatogram; } }
            public DataColumn GraphicPeakSpectrumColumn { get { return columnGraphicPeakSpectrum; } }
            public DataColumn GraphicPeakQualifiersColumn { get { return columnGraphicPeakQualifiers; } }

            /// <summary>
            /// The five TargetCompound events cover curve fit and integration settings. This table
            /// registers no before-commit column, so all of them are raised after the new value is
            /// stored.
            /// </summary>
            public event DataColumnChangeEventHandler CurveFitChanged
            {
                add { AddColumnHandler("CurveFit", value); }
                remove { RemoveColumnHandler("CurveFit", value); }
            }

            public event DataColumnChangeEventHandler CurveFitOriginChanged
            {
                add { AddColumnHandler("CurveFitOrigin", value); }
                remove { RemoveColumnHandler("CurveFitOrigin", value); }
            }

            public event DataColumnChangeEventHandler CurveFitWeightChanged
            {
                add { AddColumnHandler("CurveFitWeight", value); }
                remove { RemoveColumnHandler("CurveFitWeight", value); }
            }

            public event DataColumnChangeEventHandler IntegratorChanged
            {
                add { AddColumnHandler("Integrator", value); }
                remove { RemoveColumnHandler("Integrator", value); }
            }

            public event DataColumnChangeEventHandler IntegrationParametersChanged
            {
                add { AddColumnHandler("IntegrationParameters", value); }
                remove { RemoveColumnHandler("IntegrationParameters", value); }
            }

            /// <summary>
            /// Returns a detached row. When it is added, its BatchID and SampleID must match an
            /// existing Batch row, or the foreign key throws InvalidConstraintException.
            /// </summary>
            public TargetCompoundRow NewTargetCompoundRow() { return (TargetCompoundRow)NewRow(); }
            public void AddTargetCompoundRow(TargetCompoundRow row) { Rows.Add(row); }
            /// <summary>
            /// Removing a compound also deletes, through the cascade rules, its qualifiers, peaks,
            /// calibration levels and the peak qualifiers below them.
            /// </summary>
            public void RemoveTargetCompoundRow(TargetCompoundRow row) { Rows.Remove(row); }

            /// <summary>
            /// Returns null when the key is absent; GetCalReferenceCompoundRow passes that null on
            /// when the reference sample lacks the compound.
            /// </summary>
            public TargetCompoundRow FindByBatchIDSampleIDCompoundID(short batchID, short sampleID, short compoundID)
            {
                return (TargetCompoundRow)Rows.Find(new object[] { batchID, sampleID, compoundID });
            }

            /// <summary>
            /// Makes every row of this table a TargetCompoundRow, which the typed child-row casts
            /// in BatchRow rely on.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new TargetCompoundRow(builder); }
        }

        /// <summary>A row of the TargetCompound table.</summary>
        public partial class TargetCompoundRow : DataRow
        {
            /// <summary>
            /// The row's table, cast once at construction; the helper part of this class also reads
            /// it for PrimaryHitPeakIDColumn.
            /// </summary>
            private readonly TargetCompoundDataTable tableTargetCompound;

            internal TargetCompoundRow(DataRowBuilder builder) : base(builder)
            {
                tableTargetCompound = (TargetCompoundDataTable)Table;
            }

            /// <summary>
            /// Key parts. Changing one on a row that has children rewrites theirs through the
            /// cascade update rule, and the new key must stay unique.
            /// </summary>
            public short BatchID { get { return GetValue<short>(this, tableTargetCompound.BatchIDColumn); } set { SetValue(this, tableTargetCompound.BatchIDColumn, value); } }
            public short SampleID { get { return GetValue<short>(this, tableTargetCompound.SampleIDColumn); } set { SetValue(this, tableTargetCompound.SampleIDColumn, value); } }
            public short CompoundID { get { return GetValue<short>(this, tableTargetCompound.CompoundIDColumn); } set { SetValue(this, tableTargetCompound.CompoundIDColumn, value); } }
            public string CompoundName { get { return GetValue<string>(this, tableTargetCompound.CompoundNameColumn); } set { SetValue(this, tableTargetCompound.CompoundNameColumn, value); } }
            public string CompoundType { get { return GetValue<string>(this, tableTargetCompound.CompoundTypeColumn); } set { SetValue(this, tableTargetCompound.CompoundTypeColumn, value); } }
            public string CompoundGroup { get { return GetValue<string>(this, tableTargetCompound.CompoundGroupColumn); } set { SetValue(this, tableTargetCompound.CompoundGroupColumn, value); } }
            public int TimeSegment { get { return GetValue<int>(this, tableTargetCompound.TimeSegmentColumn); } set { SetValue(this, tableTargetCompound.TimeSegmentColumn, value); } }
            public string UserDefined { get { return GetValue<string>(this, tableTargetCompound.UserDefinedColumn); } set { SetValue(this, tableTargetCompound.UserDefinedColumn, value); } }
            public string CASNumber { get { return GetValue<string>(this, tableTargetCompound.CASNumberColumn); } set { SetValue(this, tableTargetCompound.CASNumberColumn, value); } }
            /// <summary>
            /// Reading ISTDFlag while it is null throws StrongTypingException, so IsISTDFlagNull
            /// comes first.
            /// </summary>
            public bool ISTDFlag { get { return GetValue<bool>(this, tableTargetCompound.ISTDFlagColumn); } set { SetValue(this, tableTargetCompound.ISTDFlagColumn, value); } }
            public short ISTDCompoundID { get { return GetValue<short>(this, tableTargetCompound.ISTDCompoundIDColumn); } set { SetValue(this, tableTargetCompound.ISTDCompoundIDColumn, value); } }
            public double ISTDConcentration { get { return GetValue<double>(this, tableTargetCompound.ISTDConcentrationColumn); } set { SetValue(this, tableTargetCompound.ISTDConcentrationColumn, value); } }
            public string ConcentrationUnits { get { return GetValue<string>(this, tableTargetCompound.ConcentrationUnitsColumn); } set { SetValue(this, tableTargetCompound.ConcentrationUnitsColumn, value); } }
            /// <summary>
            /// MZ and RetentionTime are plain doubles; the setter applies no range check.
            /// </summary>
            public double MZ { get { return GetValue<double>(this, tableTargetCompound.MZColumn); } set { SetValue(this, tableTargetCompound.MZColumn, value); } }
            public double SelectedMZ { get { return GetValue<double>(this, tableTargetCompound.SelectedMZColumn); } set { SetValue(this, tableTargetCompound.SelectedMZColumn, value); } }
            public double RetentionTime { get { return GetValue<double>(this, tableTargetCompound.RetentionTimeColumn); } set { SetValue(this, tableTargetCompound.RetentionTimeColumn, value); } }
            public bool TimeReferenceFlag { get { return GetValue<bool>(this, tableTargetCompound.TimeReferenceFlagColumn); } set { SetValue(this, tableTargetCompound.TimeReferenceFlagColumn, value); } }
            public bool QuantitateByHeight { get { return GetValue<bool>(this, tableTargetCompound.QuantitateByHeightColumn); } set { SetValue(this, tableTargetCompound.QuantitateByHeightColumn, value); } }
            public string ScanType { get { return GetValue<string>(this, tableTargetCompound.ScanTypeColumn); } set { SetValue(this, tableTargetCompound.ScanTypeColumn, value); } }
            public string IonPolarity { get { return GetValue<string>(this, tableTargetCompound.IonPolarityColumn); } set { SetValue(this, tableTargetCompound.IonPolarityColumn, value); } }
            public double CollisionEnergy { get { return GetValue<double>(this, tableTargetCompound.CollisionEnergyColumn); } set { SetValue(this, tableTargetCompound.CollisionEnergyColumn, value); } }
            public double CollisionEnergyDelta { get { return GetValue<double>(this, tableTargetCompound.CollisionEnergyDeltaColumn); } set { SetValue(this, tableTargetCompound.CollisionEnergyDeltaColumn, value); } }
            public double MZExtractionWindowFilterLeft { get { return GetValue<double>(this, tableTargetCompound.MZExtractionWindowFilterLeftColumn); } set { SetValue(this, tableTargetCompound.MZExtractionWindowFilterLeftColumn, value); } }
            public double MZExtractionWindowFilterRight { get { return GetValue<double>(this, tableTargetCompound.MZExtractionWindowFilterRightColumn); } set { SetValue(this, tableTargetCompound.MZExtractionWindowFilterRightColumn, value); } }
            public string MZExtractionWindowUnits { get { return GetValue<string>(this, tableTargetCompound.MZExtractionWindowUnitsColumn); } set { SetValue(this, tableTargetCompound.MZExtractionWindowUnitsColumn, value); } }
            public double AreaCorrectionMZ { get { return GetValue<double>(this, tableTargetCompound.AreaCorrectionMZColumn); } set { SetValue(this, tableTargetCompound.AreaCorrectionMZColumn, value); } }
            public double AreaCorrectionFactor { get { return GetValue<double>(this, tableTargetCompound.AreaCorrectionFactorColumn); } set { SetValue(this, tableTargetCompound.AreaCorrectionFactorColumn, value); } }
            public string PeakSelectionCriterion { get { return GetValue<string>(this, tableTargetCompound.PeakSelectionCriterionColumn); } set { SetValue(this, tableTargetCompound.PeakSelectionCriterionColumn, value); } }
            public string NoiseAlgorithmType { get { return GetValue<string>(this, tableTargetCompound.NoiseAlgorithmTypeColumn); } set { SetValue(this, tableTargetCompound.NoiseAlgorithmTypeColumn, value); } }
            public double NoiseStandardDeviationMultiplier { get { return GetValue<double>(this, tableTargetCompound.NoiseStandardDeviationMultiplierColumn); } set { SetValue(this, tableTargetCompound.NoiseStandardDeviationMultiplierColumn, value); } }
            public string Integrator { get { return GetValue<string>(this, tableTargetCompound.IntegratorColumn); } set { SetValue(this, tableTargetCompound.IntegratorColumn, value); } }
            public string IntegrationParameters { get { return GetValue<string>(this, tableTargetCompound.IntegrationParametersColumn); } set { SetValue(this, tableTargetCompound.IntegrationParametersColumn, value); } }
            public double MinimumPercentPurity { get { return GetValue<double>(this, tableTargetCompound.MinimumPercentPurityColumn); } set { SetValue(this, tableTargetCompound.MinimumPercentPurityColumn, value); } }
            public double RelativeISTDMultiplier { get { return GetValue<double>(this, tableTargetCompound.RelativeISTDMultiplierColumn); } set { SetValue(this, tableTargetCompound.RelativeISTDMultiplierColumn, value); } }
            public double RxUnlabeledIsotopicDilution { get { return GetValue<double>(this, tableTargetCompound.RxUnlabeledIsotopicDilutionColumn); } set { SetValue(this, tableTargetCompound.RxUnlabeledIsotopicDilutionColumn, value); } }
            public double RyLabeledIsotopicDilution { get { return GetValue<double>(this, tableTargetCompound.RyLabeledIsotopicDilutionColumn); } set { SetValue(this, tableTargetCompound.RyLabeledIsotopicDilutionColumn, value); } }
            public string CurveFit { get { return GetValue<string>(this, tableTargetCompound.CurveFitColumn); } set { SetValue(this, tableTargetCompound.CurveFitColumn, value); } }
            public string CurveFitOrigin { get { return GetValue<string>(this, tableTargetCompound.CurveFitOriginColumn); } set { SetValue(this, tableTargetCompound.CurveFitOriginColumn, value); } }
            public string CurveFitWeight { get { return GetValue<string>(this, tableTargetCompound.CurveFitWeightColumn); } set { SetValue(this, tableTargetCompound.CurveFitWeightColumn, value); } }
            public double BlankResponseOffset { get { return GetValue<double>(this, tableTargetCompound.BlankResponseOffsetColumn); } set { SetValue(this, tableTargetCompound.BlankResponseOffsetColumn, value); } }
            public double ExpectedConcentration { get { return GetValue<double>(this, tableTargetCompound.ExpectedConcentrationColumn); } set { SetValue(this, tableTargetCompound.ExpectedConcentrationColumn, value); } }
            public double Multiplier { get { return GetValue<double>(this, tableTargetCompound.MultiplierColumn); } set { SetValue(this, tableTargetCompound.MultiplierColumn, value); } }
            /// <summary>
            /// The setter takes no lock. The lock exposed by PrimaryHitPeakIDLockObj is for callers
            /// that write this column from several threads.
            /// </summary>
            public short PrimaryHitPeakID { get { return GetValue<short>(this, tableTargetCompound.PrimaryHitPeakIDColumn); } set { SetValue(this, tableTargetCompound.PrimaryHitPeakIDColumn, value); } }
            public double CurveFitR2 { get { return GetValue<double>(this, tableTargetCompound.CurveFitR2Column); } set { SetValue(this, tableTargetCompound.CurveFitR2Column, value); } }
            public string CurveFitFormula { get { return GetValue<string>(this, tableTargetCompound.CurveFitFormulaColumn); } set { SetValue(this, tableTargetCompound.CurveFitFormulaColumn, value); } }
            public string CurveFitStatus { get { return GetValue<string>(this, tableTargetCompound.CurveFitStatusColumn); } set { SetValue(this, tableTargetCompound.CurveFitStatusColumn, value); } }
            public double CurveFitLimitLow { get { return GetValue<double>(this, tableTargetCompound.CurveFitLimitLowColumn); } set { SetValue(this, tableTargetCompound.CurveFitLimitLowColumn, value); } }
            public double CurveFitLimitHigh { get { return GetValue<double>(this, tableTargetCompound.CurveFitLimitHighColumn); } set { SetValue(this, tableTargetCompound.CurveFitLimitHighColumn, value); } }
            public double AverageResponseFactor { get { return GetValue<double>(this, tableTargetCompound.AverageResponseFactorColumn); } set { SetValue(this, tableTargetCompound.AverageResponseFactorColumn, value); } }
            public double AverageRelativeRetentionTime { get { return GetValue<double>(this, tableTargetCompound.AverageRelativeRetentionTimeColumn); } set { SetValue(this, tableTargetCompound.AverageRelativeRetentionTimeColumn, value); } }
            public string OutlierMinimumCurveFitR2 { get { return GetValue<string>(this, tableTargetCompound.OutlierMinimumCurveFitR2Column); } set { SetValue(this, tableTargetCompound.OutlierMinimumCurveFitR2Column, value); } }
            public string OutlierResponseCheckBelowLimit { get { return GetValue<string>(this, tableTargetCompound.OutlierResponseCheckBelowLimitColumn); } set { SetValue(this, tableTargetCompound.OutlierResponseCheckBelowLimitColumn, value); } }
            public string QuantitationMessage { get { return GetValue<string>(this, tableTargetCompound.QuantitationMessageColumn); } set { SetValue(this, tableTargetCompound.QuantitationMessageColumn, value); } }
            public string GraphicTargetCompoundCalibration { get { return GetValue<string>(this, tableTargetCompound.GraphicTargetCompoundCalibrationColumn); } set { SetValue(this, tableTargetCompound.GraphicTargetCompoundCalibrationColumn, value); } }
            public string GraphicPeakChromatogram { get { return GetValue<string>(this, tableTargetCompound.GraphicPeakChromatogramColumn); } set { SetValue(this, tableTargetCompound.GraphicPeakChromatogramColumn, value); } }
            public string GraphicPeakSpectrum { get { return GetValue<string>(this, tableTargetCompound.GraphicPeakSpectrumColumn); } set { SetValue(this, tableTargetCompound.GraphicPeakSpectrumColumn, value); } }
            public string GraphicPeakQualifiers { get { return GetValue<string>(this, tableTargetCompound.GraphicPeakQualifiersColumn); } set { SetValue(this, tableTargetCompound.GraphicPeakQualifiersColumn, value); } }

            /// <summary>
            /// Only some nullable columns have an Is...Null method. For the others, such as
            /// CompoundType, CurveFit or Integrator, use IsNull with the column, as ValidateMethod
            /// does by name.
            /// </summary>
            public bool IsCompoundNameNull() { return IsNull(tableTargetCompound.CompoundNameColumn); }
            public bool IsCompoundGroupNull() { return IsNull(tableTargetCompound.CompoundGroupColumn); }
            public bool IsTimeSegmentNull() { return IsNull(tableTargetCompound.TimeSegmentColumn); }
            public bool IsUserDefinedNull() { return IsNull(tableTargetCompound.UserDefinedColumn); }
            public bool IsCASNumberNull() { return IsNull(tableTargetCompound.CASNumberColumn); }
            public bool IsISTDFlagNull() { return IsNull(tableTargetCompound.ISTDFlagColumn); }
            public bool IsISTDCompoundIDNull() { return IsNull(tableTargetCompound.ISTDCompoundIDColumn); }
            public bool IsISTDConcentrationNull() { return IsNull(tableTargetCompound.ISTDConcentrationColumn); }
            public bool IsConcentrationUnitsNull() { return IsNull(tableTargetCompound.ConcentrationUnitsColumn); }
            public bool IsMZNull() { return IsNull(tableTargetCompound.MZColumn); }
            public bool IsSelectedMZNull() { return IsNull(tableTargetCompound.SelectedMZColumn); }
            public bool IsRetentionTimeNull() { return IsNull(tableTargetCompound.RetentionTimeColumn); }
            public bool IsTimeReferenceFlagNull() { return IsNull(tableTargetCompound.TimeReferenceFlagColumn); }
            public bool IsQuantitateByHeightNull() { return IsNull(tableTargetCompound.QuantitateByHeightColumn); }
            public bool IsScanTypeNull() { return IsNull(tableTargetCompound.ScanTypeColumn); }
            public bool IsIonPolarityNull() { return IsNull(tableTargetCompound.IonPolarityColumn); }
            public bool IsCollisionEnergyNull() { return IsNull(tableTargetCompound.CollisionEnergyColumn); }
            public bool IsCollisionEnergyDeltaNull() { return IsNull(tableTargetCompound.CollisionEnergyDeltaColumn); }
            public bool IsMZExtractionWindowFilterLeftNull() { return IsNull(tableTargetCompound.MZExtractionWindowFilterLeftColumn); }
            public bool IsMZExtractionWindowFilterRightNull() { return IsNull(tableTargetCompound.MZExtractionWindowFilterRightColumn); }
            public bool IsMZExtractionWindowUnitsNull() { return IsNull(tableTargetCompound.MZExtractionWindowUnitsColumn); }
            public bool IsAreaCorrectionMZNull() { return IsNull(tableTargetCompound.AreaCorrectionMZColumn); }
            public bool IsAreaCorrectionFactorNull() { return IsNull(tableTargetCompound.AreaCorrectionFactorColumn); }
            public bool IsPeakSelectionCriterionNull() { return IsNull(tableTargetCompound.PeakSelectionCriterionColumn); }
            public bool IsNoiseAlgorithmTypeNull() { return IsNull(tableTargetCompound.NoiseAlgorithmTypeColumn); }
            public bool IsNoiseStandardDeviationMultiplierNull() { return IsNull(tableTargetCompound.NoiseStandardDeviationMultiplierColumn); }
            public bool IsMinimumPercentPurityNull() { return IsNull(tableTargetCompound.MinimumPercentPurityColumn); }
            public bool IsRelativeISTDMultiplierNull() { return IsNull(tableTargetCompound.RelativeISTDMultiplierColumn); }
            public bool IsRxUnlabeledIsotopicDilutionNull() { return IsNull(tableTargetCompound.RxUnlabeledIsotopicDilutionColumn); }
            public bool IsRyLabeledIsotopicDilutionNull() { return IsNull(tableTargetCompound.RyLabeledIsotopicDilutionColumn); }
            public bool IsExpectedConcentrationNull() { return IsNull(tableTargetCompound.ExpectedConcentrationColumn); }
            public bool IsMultiplierNull() { return IsNull(tableTargetCompound.MultiplierColumn); }
            /// <summary>
            /// FindPrimaryPeak checks this before reading PrimaryHitPeakID, which would otherwise
            /// throw on an empty cell.
            /// </summary>
            public bool IsPrimaryHitPeakIDNull() { return IsNull(tableTargetCompound.PrimaryHitPeakIDColumn); }
            public bool IsCurveFitStatusNull() { return IsNull(tableTargetCompound.CurveFitStatusColumn); }
            public bool IsQuantitationMessageNull() { return IsNull(tableTargetCompound.QuantitationMessageColumn); }

            /// <summary>
            /// Follows FK_Batch_TargetCompound upwards. It is null when no Batch row has this row's
            /// BatchID and SampleID, a case GetCalReferenceCompoundRow answers with the row itself.
            /// </summary>
            public BatchRow BatchRowParent { get { return (BatchRow)GetParentRow(Table.ParentRelations["FK_Batch_TargetCompound"]); } }

            /// <summary>
            /// Qualifiers of this compound in this sample; empty when it has none.
            /// </summary>
            public TargetQualifierRow[] GetTargetQualifierRows() { return (TargetQualifierRow[])GetChildRows(Table.ChildRelations["FK_TargetCompound_TargetQualifier"]); }

            /// <summary>
            /// All peaks found for the compound, not only the primary one; the primary is the row
            /// whose PeakID equals PrimaryHitPeakID.
            /// </summary>
            public PeakRow[] GetPeakRowsByFK_TargetCompound_Peak() { return (PeakRow[])GetChildRows(Table.ChildRelations["FK_TargetCompound_Peak"]); }

            /// <summary>
            /// The compound's own calibration levels; QuantitationDataSet.GetCalibrationRows
            /// instead goes through the sample's calibration reference first.
            /// </summary>
            public CalibrationRow[] GetCalibrationRows() { return (CalibrationRow[])GetChildRows(Table.ChildRelations["FK_TargetCompound_Calibration"]); }
        }

        /// <summary>The TargetQualifier table.</summary>
        public partial class TargetQualifierDataTable : TableBase<TargetQualifierRow>
        {
            /// <summary>
            /// Column objects for the qualifier columns, set in the constructor.
            /// </summary>
            private DataColumn columnBatchID;
            private DataColumn columnSampleID;
            private DataColumn columnCompoundID;
            private DataColumn columnQualifierID;
            private DataColumn columnMZ;
            private DataColumn columnSelectedMZ;
            private DataColumn columnQuantitationMessage;
            private DataColumn columnGraphicPeakQualifierChromatogram;

            internal TargetQualifierDataTable() : base("TargetQualifier")
            {
                columnBatchID = AddColumn("BatchID", typeof(short), true);
                columnSampleID = AddColumn("SampleID", typeof(short), true);
                columnCompoundID = AddColumn("CompoundID", typeof(short), true);
                columnQualifierID = AddColumn("QualifierID", typeof(short), true);
                columnMZ = AddColumn("MZ", typeof(double), false);
                columnSelectedMZ = AddColumn("SelectedMZ", typeof(double), false);
                columnQuantitationMessage = AddColumn("QuantitationMessage", typeof(string), false);
                columnGraphicPeakQualifierChromatogram = AddColumn("GraphicPeakQualifierChromatogram", typeof(string), false);
                // QualifierID extends the compound key, so qualifier IDs need only be unique
                // within one compound of one sample. FK_TargetCompound_TargetQualifier joins on
                // the first three parts.
                PrimaryKey = new DataColumn[] { columnBatchID, columnSampleID, columnCompoundID, columnQualifierID };
            }

            public DataColumn BatchIDColumn { get { return columnBatchID; } }
            public DataColumn SampleIDColumn { get { return columnSampleID; } }
            public DataColumn CompoundIDColumn { get { return columnCompoundID; } }
            public DataColumn QualifierIDColumn { get { return columnQualifierID; } }
            public DataColumn MZColumn { get { return columnMZ; } }
            public DataColumn SelectedMZColumn { get { return columnSelectedMZ; } }
            public DataColumn QuantitationMessageColumn { get { return columnQuantitationMessage; } }
            public DataColumn GraphicPeakQualifierChromatogramColumn { get { return columnGraphicPeakQualifierChromatogram; } }

            public TargetQualifierRow NewTargetQualifierRow() { return (TargetQualifierRow)NewRow(); }
            /// <summary>
            /// Adding needs the compound row with the same first three key values; otherwise the
            /// foreign key throws InvalidConstraintException.
            /// </summary>
            public void AddTargetQualifierRow(TargetQualifierRow row) { Rows.Add(row); }
            /// <summary>
            /// Removing a qualifier deletes its peak qualifier rows as well.
            /// </summary>
            public void RemoveTargetQualifierRow(TargetQualifierRow row) { Rows.Remove(row); }

            /// <summary>
            /// Returns null when no qualifier row has that key.
            /// </summary>
            public TargetQualifierRow FindByBatchIDSampleIDCompoundIDQualifierID(short batchID, short sampleID, short compoundID, short qualifierID)
            {
                return (TargetQualifierRow)Rows.Find(new object[] { batchID, sampleID, compoundID, qualifierID });
            }

            /// <summary>
            /// Makes every row of this table a TargetQualifierRow for the typed casts in
            /// TargetCompoundRow.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new TargetQualifierRow(builder); }
        }

        /// <summary>A row of the TargetQualifier table.</summary>
        public partial class TargetQualifierRow : DataRow
        {
            /// <summary>
            /// The row's table, cast once at construction.
            /// </summary>
            private readonly TargetQualifierDataTable tableTargetQualifier;

            internal TargetQualifierRow(DataRowBuilder builder) : base(builder)
            {
                tableTargetQualifier = (TargetQualifierDataTable)Table;
            }

            /// <summary>
            /// Key parts; the first three must match the owning compound row.
            /// </summary>
            public short BatchID { get { return GetValue<short>(this, tableTargetQualifier.BatchIDColumn); } set { SetValue(this, tableTargetQualifier.BatchIDColumn, value); } }
            public short SampleID { get { return GetValue<short>(this, tableTargetQualifier.SampleIDColumn); } set { SetValue(this, tableTargetQualifier.SampleIDColumn, value); } }
            public short CompoundID { get { return GetValue<short>(this, tableTargetQualifier.CompoundIDColumn); } set { SetValue(this, tableTargetQualifier.CompoundIDColumn, value); } }
            public short QualifierID { get { return GetValue<short>(this, tableTargetQualifier.QualifierIDColumn); } set { SetValue(this, tableTargetQualifier.QualifierIDColumn, value); } }
            public double MZ { get { return GetValue<double>(this, tableTargetQualifier.MZColumn); } set { SetValue(this, tableTargetQualifier.MZColumn, value); } }
            public double SelectedMZ { get { return GetValue<double>(this, tableTargetQualifier.SelectedMZColumn); } set { SetValue(this, tableTargetQualifier.SelectedMZColumn, value); } }
            public string QuantitationMessage { get { return GetValue<string>(this, tableTargetQualifier.QuantitationMessageColumn); } set { SetValue(this, tableTargetQualifier.QuantitationMessageColumn, value); } }
            public string GraphicPeakQualifierChromatogram { get { return GetValue<string>(this, tableTargetQualifier.GraphicPeakQualifierChromatogramColumn); } set { SetValue(this, tableTargetQualifier.GraphicPeakQualifierChromatogramColumn, value); } }

            /// <summary>
            /// MZ and SelectedMZ may be empty, and their getters throw when they are, so test them
            /// with these methods first.
            /// </summary>
            public bool IsMZNull() { return IsNull(tableTargetQualifier.MZColumn); }
            public bool IsSelectedMZNull() { return IsNull(tableTargetQualifier.SelectedMZColumn); }
            public bool IsQuantitationMessageNull() { return IsNull(tableTargetQualifier.QuantitationMessageColumn); }

            /// <summary>
            /// Null when no compound row has this row's BatchID, SampleID and CompoundID.
            /// </summary>
            public TargetCompoundRow TargetCompoundRowParent { get { return (TargetCompoundRow)GetParentRow(Table.ParentRelations["FK_TargetCompound_TargetQualifier"]); } }

            /// <summary>
            /// Peak qualifier rows measured for this qualifier across every peak of the compound.
            /// PeakRow.GetPeakQualifierRows instead returns those of one peak across all
            /// qualifiers.
            /// </summary>
            public PeakQualifierRow[] GetPeakQualifierRows() { return (PeakQualifierRow[])GetChildRows(Table.ChildRelations["FK_TargetQualifier_PeakQualifier"]); }
        }

        /// <summary>The Peak table.</summary>
        public partial class PeakDataTable : TableBase<PeakRow>
        {
            /// <summary>
            /// Column objects for the peak columns, set in the constructor.
            /// </summary>
            private DataColumn columnBatchID;
            private DataColumn columnSampleID;
            private DataColumn columnCompoundID;
            private DataColumn columnPeakID;
            private DataColumn columnRetentionTime;
            private DataColumn columnArea;
            private DataColumn columnHeight;
            private DataColumn columnTargetResponse;
            private DataColumn columnAreaCorrectionResponse;
            private DataColumn columnIntegrationStartTime;
            private DataColumn columnIntegrationEndTime;
            private DataColumn columnBaselineStart;
            private DataColumn columnBaselineEnd;
            private DataColumn columnCalculatedConcentration;
            private DataColumn columnFinalConcentration;
            private DataColumn columnAccuracy;
            private DataColumn columnISTDConcentrationRatio;
            private DataColumn columnResponseRatio;
            private DataColumn columnISTDResponseRatio;
            private DataColumn columnSignalToNoiseRatio;
            private DataColumn columnPurity;
            private DataColumn columnReferenceLibraryMatchScore;
            private DataColumn columnManuallyIntegrated;

            internal PeakDataTable() : base("Peak")
            {
                columnBatchID = AddColumn("BatchID", typeof(short), true);
                columnSampleID = AddColumn("SampleID", typeof(short), true);
                columnCompoundID = AddColumn("CompoundID", typeof(short), true);
                // PeakID numbers the peaks within one compound of one sample;
                // TargetCompound.PrimaryHitPeakID refers to one of these numbers.
                columnPeakID = AddColumn("PeakID", typeof(short), true);
                columnRetentionTime = AddColumn("RetentionTime", typeof(double), false);
                columnArea = AddColumn("Area", typeof(double), false);
                columnHeight = AddColumn("Height", typeof(double), false);
                columnTargetResponse = AddColumn("TargetResponse", typeof(double), false);
                columnAreaCorrectionResponse = AddColumn("AreaCorrectionResponse", typeof(double), false);
                columnIntegrationStartTime = AddColumn("IntegrationStartTime", typeof(double), false);
                columnIntegrationEndTime = AddColumn("IntegrationEndTime", typeof(double), false);
                columnBaselineStart = AddColumn("BaselineStart", typeof(double), false);
                columnBaselineEnd = AddColumn("BaselineEnd", typeof(double), false);
                columnCalculatedConcentration = AddColumn("CalculatedConcentration", typeof(double), false);
                columnFinalConcentration = AddColumn("FinalConcentration", typeof(double), false);
                columnAccuracy = AddColumn("Accuracy", typeof(double), false);
                columnISTDConcentrationRatio = AddColumn("ISTDConcentrationRatio", typeof(double), false);
                columnResponseRatio = AddColumn("ResponseRatio", typeof(double), false);
                columnISTDResponseRatio = AddColumn("ISTDResponseRatio", typeof(double), false);
                columnSignalToNoiseRatio = AddColumn("SignalToNoiseRatio", typeof(double), false);
                columnPurity = AddColumn("Purity", typeof(double), false);
                columnReferenceLibraryMatchScore = AddColumn("ReferenceLibraryMatchScore", typeof(double), false);
                columnManuallyIntegrated = AddColumn("ManuallyIntegrated", typeof(bool), false);
                // The four-part key lets a compound have several peak rows. FK_TargetCompound_Peak
                // joins on the first three parts and FK_Peak_PeakQualifier on all four.
                PrimaryKey = new DataColumn[] { columnBatchID, columnSampleID, columnCompoundID, columnPeakID };
            }

            public DataColumn BatchIDColumn { get { return columnBatchID; } }
            public DataColumn SampleIDColumn { get { return columnSampleID; } }
            public DataColumn CompoundIDColumn { get { return columnCompoundID; } }
            public DataColumn PeakIDColumn { get { return columnPeakID; } }
            public DataColumn RetentionTimeColumn { get { return columnRetentionTime; } }
            public DataColumn AreaColumn { get { return columnArea; } }
            public DataColumn HeightColumn { get { return columnHeight; } }
            public DataColumn TargetResponseColumn { get { return columnTargetResponse; } }
            public DataColumn AreaCorrectionResponseColumn { get { return columnAreaCorrectionResponse; } }
            public DataColumn IntegrationStartTimeColumn { get { return columnIntegrationStartTime; } }
            public DataColumn IntegrationEndTimeColumn { get { return columnIntegrationEndTime; } }
            public DataColumn BaselineStartColumn { get { return columnBaselineStart; } }
            public DataColumn BaselineEndColumn { get { return columnBaselineEnd; } }
            public DataColumn CalculatedConcentrationColumn { get { return columnCalculatedConcentration; } }
            public DataColumn FinalConcentrationColumn { get { return columnFinalConcentration; } }
            public DataColumn AccuracyColumn { get { return columnAccuracy; } }
            public DataColumn ISTDConcentrationRatioColumn { get { return columnISTDConcentrationRatio; } }
            public DataColumn ResponseRatioColumn { get { return columnResponseRatio; } }
            public DataColumn ISTDResponseRatioColumn { get { return columnISTDResponseRatio; } }
            public DataColumn SignalToNoiseRatioColumn { get { return columnSignalToNoiseRatio; } }
            public DataColumn PurityColumn { get { return columnPurity; } }
            public DataColumn ReferenceLibraryMatchScoreColumn { get { return columnReferenceLibraryMatchScore; } }
            public DataColumn ManuallyIntegratedColumn { get { return columnManuallyIntegrated; } }

            public PeakRow NewPeakRow() { return (PeakRow)NewRow(); }
            /// <summary>
            /// Adding needs the compound row with the same BatchID, SampleID and CompoundID, or the
            /// foreign key throws InvalidConstraintException.
            /// </summary>
            public void AddPeakRow(PeakRow row) { Rows.Add(row); }
            /// <summary>
            /// Removing a peak deletes its peak qualifier rows through the cascade rule; the
            /// compound's PrimaryHitPeakID is left unchanged.
            /// </summary>
            public void RemovePeakRow(PeakRow row) { Rows.Remove(row); }

            /// <summary>
            /// Returns null when the key is absent; FindPrimaryPeak calls it with the compound's
            /// PrimaryHitPeakID.
            /// </summary>
            public PeakRow FindByBatchIDSampleIDCompoundIDPeakID(short batchID, short sampleID, short compoundID, short peakID)
            {
                return (PeakRow)Rows.Find(new object[] { batchID, sampleID, compoundID, peakID });
            }

            /// <summary>
            /// Makes every Peak row a PeakRow, which GetPeakRowsByFK_TargetCompound_Peak and Select
            /// rely on.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new PeakRow(builder); }
        }

        /// <summary>A row of the Peak table.</summary>
        public partial class PeakRow : DataRow
        {
            /// <summary>
            /// The row's table, cast once at construction.
            /// </summary>
            private readonly PeakDataTable tablePeak;

            internal PeakRow(DataRowBuilder builder) : base(builder)
            {
                tablePeak = (PeakDataTable)Table;
            }

            /// <summary>
            /// Key parts; PeakID is the value that PrimaryHitPeakID in the compound row refers to.
            /// </summary>
            public short BatchID { get { return GetValue<short>(this, tablePeak.BatchIDColumn); } set { SetValue(this, tablePeak.BatchIDColumn, value); } }
            public short SampleID { get { return GetValue<short>(this, tablePeak.SampleIDColumn); } set { SetValue(this, tablePeak.SampleIDColumn, value); } }
            public short CompoundID { get { return GetValue<short>(this, tablePeak.CompoundIDColumn); } set { SetValue(this, tablePeak.CompoundIDColumn, value); } }
            public short PeakID { get { return GetValue<short>(this, tablePeak.PeakIDColumn); } set { SetValue(this, tablePeak.PeakIDColumn, value); } }
            public double RetentionTime { get { return GetValue<double>(this, tablePeak.RetentionTimeColumn); } set { SetValue(this, tablePeak.RetentionTimeColumn, value); } }
            /// <summary>
            /// Area has no Is...Null method; check it with IsNull(AreaColumn) before reading, since
            /// an empty cell throws.
            /// </summary>
            public double Area { get { return GetValue<double>(this, tablePeak.AreaColumn); } set { SetValue(this, tablePeak.AreaColumn, value); } }
            public double Height { get { return GetValue<double>(this, tablePeak.HeightColumn); } set { SetValue(this, tablePeak.HeightColumn, value); } }
            public double TargetResponse { get { return GetValue<double>(this, tablePeak.TargetResponseColumn); } set { SetValue(this, tablePeak.TargetResponseColumn, value); } }
            public double AreaCorrectionResponse { get { return GetValue<double>(this, tablePeak.AreaCorrectionResponseColumn); } set { SetValue(this, tablePeak.AreaCorrectionResponseColumn, value); } }
            public double IntegrationStartTime { get { return GetValue<double>(this, tablePeak.IntegrationStartTimeColumn); } set { SetValue(this, tablePeak.IntegrationStartTimeColumn, value); } }
            public double IntegrationEndTime { get { return GetValue<double>(this, tablePeak.IntegrationEndTimeColumn); } set { SetValue(this, tablePeak.IntegrationEndTimeColumn, value); } }
            public double BaselineStart { get { return GetValue<double>(this, tablePeak.BaselineStartColumn); } set { SetValue(this, tablePeak.BaselineStartColumn, value); } }
            public double BaselineEnd { get { return GetValue<double>(this, tablePeak.BaselineEndColumn); } set { SetValue(this, tablePeak.BaselineEndColumn, value); } }
            public double CalculatedConcentration { get { return GetValue<double>(this, tablePeak.CalculatedConcentrationColumn); } set { SetValue(this, tablePeak.CalculatedConcentrationColumn, value); } }
            public double FinalConcentration { get { return GetValue<double>(this, tablePeak.FinalConcentrationColumn); } set { SetValue(this, tablePeak.FinalConcentrationColumn, value); } }
            public double Accuracy { get { return GetValue<double>(this, tablePeak.AccuracyColumn); } set { SetValue(this, tablePeak.AccuracyColumn, value); } }
            public double ISTDConcentrationRatio { get { return GetValue<double>(this, tablePeak.ISTDConcentrationRatioColumn); } set { SetValue(this, tablePeak.ISTDConcentrationRatioColumn, value); } }
            public double ResponseRatio { get { return GetValue<double>(this, tablePeak.ResponseRatioColumn); } set { SetValue(this, tablePeak.ResponseRatioColumn, value); } }
            public double ISTDResponseRatio { get { return GetValue<double>(this, tablePeak.ISTDResponseRatioColumn); } set { SetValue(this, tablePeak.ISTDResponseRatioColumn, value); } }
            public double SignalToNoiseRatio { get { return GetValue<double>(this, tablePeak.SignalToNoiseRatioColumn); } set { SetValue(this, tablePeak.SignalToNoiseRatioColumn, value); } }
            public double Purity { get { return GetValue<double>(this, tablePeak.PurityColumn); } set { SetValue(this, tablePeak.PurityColumn, value); } }
            public double ReferenceLibraryMatchScore { get { return GetValue<double>(this, tablePeak.ReferenceLibraryMatchScoreColumn); } set { SetValue(this, tablePeak.ReferenceLibraryMatchScoreColumn, value); } }
            public bool ManuallyIntegrated { get { return GetValue<bool>(this, tablePeak.ManuallyIntegratedColumn); } set { SetValue(this, tablePeak.ManuallyIntegratedColumn, value); } }

            /// <summary>
            /// Accuracy, Purity, the ratio columns and ReferenceLibraryMatchScore have no Is...Null
            /// method either; IsNull with their column does the same test.
            /// </summary>
            public bool IsRetentionTimeNull() { return IsNull(tablePeak.RetentionTimeColumn); }
            public bool IsHeightNull() { return IsNull(tablePeak.HeightColumn); }
            public bool IsTargetResponseNull() { return IsNull(tablePeak.TargetResponseColumn); }
            public bool IsIntegrationStartTimeNull() { return IsNull(tablePeak.IntegrationStartTimeColumn); }
            public bool IsIntegrationEndTimeNull() { return IsNull(tablePeak.IntegrationEndTimeColumn); }
            public bool IsBaselineStartNull() { return IsNull(tablePeak.BaselineStartColumn); }
            public bool IsBaselineEndNull() { return IsNull(tablePeak.BaselineEndColumn); }
            public bool IsCalculatedConcentrationNull() { return IsNull(tablePeak.CalculatedConcentrationColumn); }
            public bool IsFinalConcentrationNull() { return IsNull(tablePeak.FinalConcentrationColumn); }
            public bool IsSignalToNoiseRatioNull() { return IsNull(tablePeak.SignalToNoiseRatioColumn); }
            public bool IsManuallyIntegratedNull() { return IsNull(tablePeak.ManuallyIntegratedColumn); }

            /// <summary>
            /// Null when no compound row has this peak's first three key values.
            /// </summary>
            public TargetCompoundRow TargetCompoundRowParent { get { return (TargetCompoundRow)GetParentRow(Table.ParentRelations["FK_TargetCompound_Peak"]); } }

            /// <summary>
            /// Qualifier rows for this peak, one for each qualifier measured on it; empty when
            /// there are none.
            /// </summary>
            public PeakQualifierRow[] GetPeakQualifierRows() { return (PeakQualifierRow[])GetChildRows(Table.ChildRelations["FK_Peak_PeakQualifier"]); }
        }

        /// <summary>The PeakQualifier table.</summary>
        public partial class PeakQualifierDataTable : TableBase<PeakQualifierRow>
        {
            /// <summary>
            /// Column objects for the peak qualifier columns, set in the constructor.
            /// </summary>
            private DataColumn columnBatchID;
            private DataColumn columnSampleID;
            private DataColumn columnCompoundID;
            private DataColumn columnQualifierID;
            private DataColumn columnPeakID;
            private DataColumn columnRetentionTime;
            private DataColumn columnArea;
            private DataColumn columnHeight;
            private DataColumn columnIntegrationStartTime;
            private DataColumn columnIntegrationEndTime;
            private DataColumn columnBaselineStart;
            private DataColumn columnBaselineEnd;
            private DataColumn columnQualifierResponseRatio;
            private DataColumn columnSignalToNoiseRatio;
            private DataColumn columnManuallyIntegrated;

            internal PeakQualifierDataTable() : base("PeakQualifier")
            {
                columnBatchID = AddColumn("BatchID", typeof(short), true);
                columnSampleID = AddColumn("SampleID", typeof(short), true);
                columnCompoundID = AddColumn("CompoundID", typeof(short), true);
                columnQualifierID = AddColumn("QualifierID", typeof(short), true);
                columnPeakID = AddColumn("PeakID", typeof(short), true);
                columnRetentionTime = AddColumn("RetentionTime", typeof(double), false);
                columnArea = AddColumn("Area", typeof(double), false);
                columnHeight = AddColumn("Height", typeof(double), false);
                columnIntegrationStartTime = AddColumn("IntegrationStartTime", typeof(double), false);
                columnIntegrationEndTime = AddColumn("IntegrationEndTime", typeof(double), false);
                columnBaselineStart = AddColumn("BaselineStart", typeof(double), false);
                columnBaselineEnd = AddColumn("BaselineEnd", typeof(double), false);
                columnQualifierResponseRatio = AddColumn("QualifierResponseRatio", typeof(double), false);
                columnSignalToNoiseRatio = AddColumn("SignalToNoiseRatio", typeof(double), false);
                columnManuallyIntegrated = AddColumn("ManuallyIntegrated", typeof(bool), false);
                // The five-part key is a peak key plus a QualifierID, so each qualifier has at
                // most one row per peak. The two relations each join on four of these parts.
                PrimaryKey = new DataColumn[] { columnBatchID, columnSampleID, columnCompoundID, columnQualifierID, columnPeakID };
            }

            public DataColumn BatchIDColumn { get { return columnBatchID; } }
            public DataColumn SampleIDColumn { get { return columnSampleID; } }
            public DataColumn CompoundIDColumn { get { return columnCompoundID; } }
            public DataColumn QualifierIDColumn { get { return columnQualifierID; } }
            public DataColumn PeakIDColumn { get { return columnPeakID; } }
            public DataColumn RetentionTimeColumn { get { return columnRetentionTime; } }
            public DataColumn AreaColumn { get { return columnArea; } }
            public DataColumn HeightColumn { get { return columnHeight; } }
            public DataColumn IntegrationStartTimeColumn { get { return columnIntegrationStartTime; } }
            public DataColumn IntegrationEndTimeColumn { get { return columnIntegrationEndTime; } }
            public DataColumn BaselineStartColumn { get { return columnBaselineStart; } }
            public DataColumn BaselineEndColumn { get { return columnBaselineEnd; } }
            public DataColumn QualifierResponseRatioColumn { get { return columnQualifierResponseRatio; } }
            public DataColumn SignalToNoiseRatioColumn { get { return columnSignalToNoiseRatio; } }
            public DataColumn ManuallyIntegratedColumn { get { return columnManuallyIntegrated; } }

            public PeakQualifierRow NewPeakQualifierRow() { return (PeakQualifierRow)NewRow(); }
            /// <summary>
            /// Adding needs both the Peak row and the TargetQualifier row that share its key parts,
            /// with one foreign key per parent; otherwise it throws InvalidConstraintException.
            /// </summary>
            public void AddPeakQualifierRow(PeakQualifierRow row) { Rows.Add(row); }
            public void RemovePeakQualifierRow(PeakQualifierRow row) { Rows.Remove(row); }

            public PeakQualifierRow FindByBatchIDSampleIDCompoundIDQualifierIDPeakID(short batchID, short sampleID, short compoundID, short qualifierID, short peakID)
            {
                // Returns null when no row has that exact five-part key.
                return (PeakQualifierRow)Rows.Find(new object[] { batchID, sampleID, compoundID, qualifierID, peakID });
            }

            /// <summary>
            /// Makes every row a PeakQualifierRow for the typed casts in PeakRow and
            /// TargetQualifierRow.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new PeakQualifierRow(builder); }
        }

        /// <summary>A row of the PeakQualifier table.</summary>
        public partial class PeakQualifierRow : DataRow
        {
            /// <summary>
            /// The row's table, cast once at construction.
            /// </summary>
            private readonly PeakQualifierDataTable tablePeakQualifier;

            internal PeakQualifierRow(DataRowBuilder builder) : base(builder)
            {
                tablePeakQualifier = (PeakQualifierDataTable)Table;
            }

            public short BatchID { get { return GetValue<short>(this, tablePeakQualifier.BatchIDColumn); } set { SetValue(this, tablePeakQualifier.BatchIDColumn, value); } }
            public short SampleID { get { return GetValue<short>(this, tablePeakQualifier.SampleIDColumn); } set { SetValue(this, tablePeakQualifier.SampleIDColumn, value); } }
            public short CompoundID { get { return GetValue<short>(this, tablePeakQualifier.CompoundIDColumn); } set { SetValue(this, tablePeakQualifier.CompoundIDColumn, value); } }
            public short QualifierID { get { return GetValue<short>(this, tablePeakQualifier.QualifierIDColumn); } set { SetValue(this, tablePeakQualifier.QualifierIDColumn, value); } }
            public short PeakID { get { return GetValue<short>(this, tablePeakQualifier.PeakIDColumn); } set { SetValue(this, tablePeakQualifier.PeakIDColumn, value); } }
            public double RetentionTime { get { return GetValue<double>(this, tablePeakQualifier.RetentionTimeColumn); } set { SetValue(this, tablePeakQualifier.RetentionTimeColumn, value); } }
            public double Area { get { return GetValue<double>(this, tablePeakQualifier.AreaColumn); } set { SetValue(this, tablePeakQualifier.AreaColumn, value); } }
            public double Height { get { return GetValue<double>(this, tablePeakQualifier.HeightColumn); } set { SetValue(this, tablePeakQualifier.HeightColumn, value); } }
            public double IntegrationStartTime { get { return GetValue<double>(this, tablePeakQualifier.IntegrationStartTimeColumn); } set { SetValue(this, tablePeakQualifier.IntegrationStartTimeColumn, value); } }
            public double IntegrationEndTime { get { return GetValue<double>(this, tablePeakQualifier.IntegrationEndTimeColumn); } set { SetValue(this, tablePeakQualifier.IntegrationEndTimeColumn, value); } }
            public double BaselineStart { get { return GetValue<double>(this, tablePeakQualifier.BaselineStartColumn); } set { SetValue(this, tablePeakQualifier.BaselineStartColumn, value); } }
            public double BaselineEnd { get { return GetValue<double>(this, tablePeakQualifier.BaselineEndColumn); } set { SetValue(this, tablePeakQualifier.BaselineEndColumn, value); } }
            /// <summary>
            /// QualifierResponseRatio has no Is...Null method; an empty cell makes this getter
            /// throw StrongTypingException.
            /// </summary>
            public double QualifierResponseRatio { get { return GetValue<double>(this, tablePeakQualifier.QualifierResponseRatioColumn); } set { SetValue(this, tablePeakQualifier.QualifierResponseRatioColumn, value); } }
            public double SignalToNoiseRatio { get { return GetValue<double>(this, tablePeakQualifier.SignalToNoiseRatioColumn); } set { SetValue(this, tablePeakQualifier.SignalToNoiseRatioColumn, value); } }
            public bool ManuallyIntegrated { get { return GetValue<bool>(this, tablePeakQualifier.ManuallyIntegratedColumn); } set { SetValue(this, tablePeakQualifier.ManuallyIntegratedColumn, value); } }

            public bool IsRetentionTimeNull() { return IsNull(tablePeakQualifier.RetentionTimeColumn); }
            public bool IsHeightNull() { return IsNull(tablePeakQualifier.HeightColumn); }
            public bool IsIntegrationStartTimeNull() { return IsNull(tablePeakQualifier.IntegrationStartTimeColumn); }
            public bool IsIntegrationEndTimeNull() { return IsNull(tablePeakQualifier.IntegrationEndTimeColumn); }
            public bool IsBaselineStartNull() { return IsNull(tablePeakQualifier.BaselineStartColumn); }
            public bool IsBaselineEndNull() { return IsNull(tablePeakQualifier.BaselineEndColumn); }
            public bool IsSignalToNoiseRatioNull() { return IsNull(tablePeakQualifier.SignalToNoiseRatioColumn); }
            public bool IsManuallyIntegratedNull() { return IsNull(tablePeakQualifier.ManuallyIntegratedColumn); }

            /// <summary>
            /// Null when no peak exists with this row's BatchID, SampleID, CompoundID and PeakID.
            /// </summary>
            public PeakRow PeakRowParent { get { return (PeakRow)GetParentRow(Table.ParentRelations["FK_Peak_PeakQualifier"]); } }

            /// <summary>
            /// Both parents share BatchID, SampleID and CompoundID with this row, so the peak and
            /// the qualifier always belong to the same compound.
            /// </summary>
            public TargetQualifierRow TargetQualifierRowParent { get { return (TargetQualifierRow)GetParentRow(Table.ParentRelations["FK_TargetQualifier_PeakQualifier"]); } }
        }

        /// <summary>The Calibration table.</summary>
        public partial class CalibrationDataTable : TableBase<CalibrationRow>
        {
            /// <summary>
            /// Column objects for the calibration level columns, set in the constructor.
            /// </summary>
            private DataColumn columnBatchID;
            private DataColumn columnSampleID;
            private DataColumn columnCompoundID;
            private DataColumn columnLevelID;
            private DataColumn columnCalibrationType;
            private DataColumn columnLevelName;
            private DataColumn columnLevelEnable;
            private DataColumn columnLevelConcentration;
            private DataColumn columnLevelResponse;
            private DataColumn columnLevelResponseFactor;
            private DataColumn columnLevelAverageCounter;
            private DataColumn columnLevelRSD;
            private DataColumn columnLevelLastUpdateTime;
            private DataColumn columnCalibrationSTDPathName;
            private DataColumn columnCalibrationSTDAcquisitionDateTime;

            internal CalibrationDataTable() : base("Calibration")
            {
                columnBatchID = AddColumn("BatchID", typeof(short), true);
                columnSampleID = AddColumn("SampleID", typeof(short), true);
                columnCompoundID = AddColumn("CompoundID", typeof(short), true);
                // LevelID numbers the levels within one compound of one sample.
                // FindUnusedCalibrationLevelID returns one more than the largest, so levels 1, 2
                // and 5 give 6, and no levels give 1.
                columnLevelID = AddColumn("LevelID", typeof(short), true);
                columnCalibrationType = AddColumn("CalibrationType", typeof(string), false);
                columnLevelName = AddColumn("LevelName", typeof(string), false);
                // LevelEnable is a nullable bool and the only Calibration column with a change
                // event.
                columnLevelEnable = AddColumn("LevelEnable", typeof(bool), false);
                columnLevelConcentration = AddColumn("LevelConcentration", typeof(double), false);
                columnLevelResponse = AddColumn("LevelResponse", typeof(double), false);
                columnLevelResponseFactor = AddColumn("LevelResponseFactor", typeof(double), false);
                columnLevelAverageCounter = AddColumn("LevelAverageCounter", typeof(double), false);
                columnLevelRSD = AddColumn("LevelRSD", typeof(double), false);
                columnLevelLastUpdateTime = AddColumn("LevelLastUpdateTime", typeof(DateTime), false);
                columnCalibrationSTDPathName = AddColumn("CalibrationSTDPathName", typeof(string), false);
                columnCalibrationSTDAcquisitionDateTime = AddColumn("CalibrationSTDAcquisitionDateTime", typeof(DateTime), false);
                // The key lets a compound hold many levels; FK_TargetCompound_Calibration joins on
                // its first three parts.
                PrimaryKey = new DataColumn[] { columnBatchID, columnSampleID, columnCompoundID, columnLevelID };
            }

            public DataColumn BatchIDColumn { get { return columnBatchID; } }
            public DataColumn SampleIDColumn { get { return columnSampleID; } }
            public DataColumn CompoundIDColumn { get { return columnCompoundID; } }
            public DataColumn LevelIDColumn { get { return columnLevelID; } }
            public DataColumn CalibrationTypeColumn { get { return columnCalibrationType; } }
            public DataColumn LevelNameColumn { get { return columnLevelName; } }
            public DataColumn LevelEnableColumn { get { return columnLevelEnable; } }
            public DataColumn LevelConcentrationColumn { get { return columnLevelConcentration; } }
            public DataColumn LevelResponseColumn { get { return columnLevelResponse; } }
            public DataColumn LevelResponseFactorColumn { get { return columnLevelResponseFactor; } }
            public DataColumn LevelAverageCounterColumn { get { return columnLevelAverageCounter; } }
            public DataColumn LevelRSDColumn { get { return columnLevelRSD; } }
            public DataColumn LevelLastUpdateTimeColumn { get { return columnLevelLastUpdateTime; } }
            public DataColumn CalibrationSTDPathNameColumn { get { return columnCalibrationSTDPathName; } }
            public DataColumn CalibrationSTDAcquisitionDateTimeColumn { get { return columnCalibrationSTDAcquisitionDateTime; } }

            /// <summary>
            /// Raised after the new flag is stored, so e.Row already returns it; it is suppressed
            /// for detached rows and while ColumnEventsDisabled is true.
            /// </summary>
            public event DataColumnChangeEventHandler LevelEnableChanged
            {
                add { AddColumnHandler("LevelEnable", value); }
                remove { RemoveColumnHandler("LevelEnable", value); }
            }

            public CalibrationRow NewCalibrationRow() { return (CalibrationRow)NewRow(); }
            /// <summary>
            /// Adding needs the compound row and a LevelID not yet used by that compound. A missing
            /// compound throws InvalidConstraintException, and a used LevelID throws
            /// ConstraintException.
            /// </summary>
            public void AddCalibrationRow(CalibrationRow row) { Rows.Add(row); }
            public void RemoveCalibrationRow(CalibrationRow row) { Rows.Remove(row); }

            /// <summary>
            /// Returns null when the compound has no level with that LevelID.
            /// </summary>
            public CalibrationRow FindByBatchIDSampleIDCompoundIDLevelID(short batchID, short sampleID, short compoundID, short levelID)
            {
                return (CalibrationRow)Rows.Find(new object[] { batchID, sampleID, compoundID, levelID });
            }

            /// <summary>
            /// Makes every row a CalibrationRow for the casts in GetCalibrationRows.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new CalibrationRow(builder); }
        }

        /// <summary>A row of the Calibration table.</summary>
        public partial class CalibrationRow : DataRow
        {
            /// <summary>
            /// The row's table, cast once at construction.
            /// </summary>
            private readonly CalibrationDataTable tableCalibration;

            internal CalibrationRow(DataRowBuilder builder) : base(builder)
            {
                tableCalibration = (CalibrationDataTable)Table;
            }

            public short BatchID { get { return GetValue<short>(this, tableCalibration.BatchIDColumn); } set { SetValue(this, tableCalibration.BatchIDColumn, value); } }
            public short SampleID { get { return GetValue<short>(this, tableCalibration.SampleIDColumn); } set { SetValue(this, tableCalibration.SampleIDColumn, value); } }
            public short CompoundID { get { return GetValue<short>(this, tableCalibration.CompoundIDColumn); } set { SetValue(this, tableCalibration.CompoundIDColumn, value); } }
            public short LevelID { get { return GetValue<short>(this, tableCalibration.LevelIDColumn); } set { SetValue(this, tableCalibration.LevelIDColumn, value); } }
            public string CalibrationType { get { return GetValue<string>(this, tableCalibration.CalibrationTypeColumn); } set { SetValue(this, tableCalibration.CalibrationTypeColumn, value); } }
            public string LevelName { get { return GetValue<string>(this, tableCalibration.LevelNameColumn); } set { SetValue(this, tableCalibration.LevelNameColumn, value); } }
            /// <summary>
            /// LevelEnable has no Is...Null method; test it with IsNull(LevelEnableColumn) first,
            /// as an empty cell throws here.
            /// </summary>
            public bool LevelEnable { get { return GetValue<bool>(this, tableCalibration.LevelEnableColumn); } set { SetValue(this, tableCalibration.LevelEnableColumn, value); } }
            public double LevelConcentration { get { return GetValue<double>(this, tableCalibration.LevelConcentrationColumn); } set { SetValue(this, tableCalibration.LevelConcentrationColumn, value); } }
            public double LevelResponse { get { return GetValue<double>(this, tableCalibration.LevelResponseColumn); } set { SetValue(this, tableCalibration.LevelResponseColumn, value); } }
            public double LevelResponseFactor { get { return GetValue<double>(this, tableCalibration.LevelResponseFactorColumn); } set { SetValue(this, tableCalibration.LevelResponseFactorColumn, value); } }
            public double LevelAverageCounter { get { return GetValue<double>(this, tableCalibration.LevelAverageCounterColumn); } set { SetValue(this, tableCalibration.LevelAverageCounterColumn, value); } }
            public double LevelRSD { get { return GetValue<double>(this, tableCalibration.LevelRSDColumn); } set { SetValue(this, tableCalibration.LevelRSDColumn, value); } }
            /// <summary>
            /// The two date columns, LevelAverageCounter and LevelRSD also have no Is...Null method
            /// and throw when read while empty.
            /// </summary>
            public DateTime LevelLastUpdateTime { get { return GetValue<DateTime>(this, tableCalibration.LevelLastUpdateTimeColumn); } set { SetValue(this, tableCalibration.LevelLastUpdateTimeColumn, value); } }
            public string CalibrationSTDPathName { get { return GetValue<string>(this, tableCalibration.CalibrationSTDPathNameColumn); } set { SetValue(this, tableCalibration.CalibrationSTDPathNameColumn, value); } }
            public DateTime CalibrationSTDAcquisitionDateTime { get { return GetValue<DateTime>(this, tableCalibration.CalibrationSTDAcquisitionDateTimeColumn); } set { SetValue(this, tableCalibration.CalibrationSTDAcquisitionDateTimeColumn, value); } }

            public bool IsCalibrationTypeNull() { return IsNull(tableCalibration.CalibrationTypeColumn); }
            public bool IsLevelNameNull() { return IsNull(tableCalibration.LevelNameColumn); }
            public bool IsLevelConcentrationNull() { return IsNull(tableCalibration.LevelConcentrationColumn); }
            public bool IsLevelResponseNull() { return IsNull(tableCalibration.LevelResponseColumn); }
            public bool IsLevelResponseFactorNull() { return IsNull(tableCalibration.LevelResponseFactorColumn); }
            public bool IsCalibrationSTDPathNameNull() { return IsNull(tableCalibration.CalibrationSTDPathNameColumn); }

            /// <summary>
            /// Null when no compound row has this level's BatchID, SampleID and CompoundID. This is
            /// the compound that owns the level, not the calibration reference.
            /// </summary>
            public TargetCompoundRow TargetCompoundRowParent { get { return (TargetCompoundRow)GetParentRow(Table.ParentRelations["FK_TargetCompound_Calibration"]); } }
        }
    }
}
