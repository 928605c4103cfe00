using System;
using System.Data;
using System.Globalization;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Fixed axis ranges of the report pictures, read from a <c>*.quantfixedgr.xml</c> file: per
    /// sample name the x (time) and y ranges of the sample chromatogram, per compound name those of
    /// its peak chromatograms and the m/z range of its spectrum. For example:
    /// <code>
    /// &lt;ReportFixedGraphicsDataSet&gt;
    ///   &lt;Compound&gt;&lt;CompoundName&gt;Analyte A&lt;/CompoundName&gt;&lt;MinX&gt;4.8&lt;/MinX&gt;&lt;MaxX&gt;5.2&lt;/MaxX&gt;&lt;/Compound&gt;
    /// &lt;/ReportFixedGraphicsDataSet&gt;
    /// </code>
    /// A missing value leaves that range to the data.
    /// </summary>
    public class ReportFixedGraphicsDataSet : DataSet
    {
        private readonly SampleDataTable m_sample = new SampleDataTable();
        private readonly CompoundDataTable m_compound = new CompoundDataTable();

        public ReportFixedGraphicsDataSet()
        {
            DataSetName = "ReportFixedGraphicsDataSet";
            Locale = CultureInfo.InvariantCulture;
            Tables.Add(m_sample);
            Tables.Add(m_compound);
        }

        public SampleDataTable Sample
        {
            get { return m_sample; }
        }

        public CompoundDataTable Compound
        {
            get { return m_compound; }
        }

        /// <summary>A table of ranges keyed by a name column.</summary>
        public abstract class RangeDataTable : DataTable
        {
            protected RangeDataTable(string tableName, string nameColumn, params string[] rangeColumns)
                : base(tableName)
            {
                DataColumn key = Columns.Add(nameColumn, typeof(string));
                PrimaryKey = new DataColumn[] { key };
                foreach (string column in rangeColumns)
                {
                    Columns.Add(column, typeof(double));
                }
            }

            protected DataRow FindByName(string name)
            {
                return Rows.Find(new object[] { name });
            }
        }

        public class SampleDataTable : RangeDataTable
        {
            public SampleDataTable()
                : base("Sample", "SampleName", "MinX", "MaxX", "MinY", "MaxY")
            {
            }

            public SampleRow FindBySampleName(string sampleName)
            {
                return (SampleRow)FindByName(sampleName);
            }

            protected override Type GetRowType()
            {
                return typeof(SampleRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new SampleRow(builder);
            }
        }

        public class CompoundDataTable : RangeDataTable
        {
            public CompoundDataTable()
                : base("Compound", "CompoundName", "MinX", "MaxX", "MinY", "MaxY", "MinMz", "MaxMz")
            {
            }

            public CompoundRow FindByCompoundName(string compoundName)
            {
                return (CompoundRow)FindByName(compoundName);
            }

            protected override Type GetRowType()
            {
                return typeof(CompoundRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new CompoundRow(builder);
            }
        }

        /// <summary>A row with x and y ranges; a null value means no fixed range.</summary>
        public abstract class RangeRow : DataRow
        {
            protected RangeRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public double MinX { get { return (double)this["MinX"]; } }
            public double MaxX { get { return (double)this["MaxX"]; } }
            public double MinY { get { return (double)this["MinY"]; } }
            public double MaxY { get { return (double)this["MaxY"]; } }

            public bool IsMinXNull() { return IsNull("MinX"); }
            public bool IsMaxXNull() { return IsNull("MaxX"); }
            public bool IsMinYNull() { return IsNull("MinY"); }
            public bool IsMaxYNull() { return IsNull("MaxY"); }
        }

        /// <summary>A sample's ranges: time and abundance of its total ion chromatogram.</summary>
        public class SampleRow : RangeRow
        {
            protected internal SampleRow(DataRowBuilder builder)
                : base(builder)
            {
            }
        }

        /// <summary>A compound's ranges: time and abundance of its chromatograms, m/z of its spectrum.</summary>
        public class CompoundRow : RangeRow
        {
            protected internal CompoundRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public double MinMz { get { return (double)this["MinMz"]; } }
            public double MaxMz { get { return (double)this["MaxMz"]; } }

            public bool IsMinMzNull() { return IsNull("MinMz"); }
            public bool IsMaxMzNull() { return IsNull("MaxMz"); }
        }
    }
}
