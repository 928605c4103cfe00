using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration
{
    /// <summary>
    /// How the program's grids look, kept in <c>Quantitative/GridConfiguration.xml</c> under the
    /// user's application data folder. Each value is an element named by its dot-joined key:
    /// <c>TableCaption.section.band</c>, <c>VisibleColumns.section.band</c> (column names joined by
    /// commas), <c>ColumnCaption.section.band.column</c>, <c>ColumnHidden.band.column</c> (true or
    /// false), <c>ColumnTooltip.band.column</c>, <c>CellPadding</c> and <c>HeaderStyle</c>. A column
    /// key may end with <c>.instrument</c> (for example <c>.QQQ</c>), which wins for that instrument.
    /// Without a value, captions are the band and column names, the given defaults are visible,
    /// nothing is hidden and no tooltip is shown.
    /// </summary>
    public static class GridConfiguration
    {
        private static readonly SettingsFile s_file = new SettingsFile("GridConfiguration");

        /// <summary>Padding of the grid cells; negative when not set (the grid keeps its own).</summary>
        public static int CellPadding
        {
            get
            {
                int padding;
                return int.TryParse(s_file.GetValue("CellPadding"), NumberStyles.Integer, CultureInfo.InvariantCulture, out padding) ? padding : -1;
            }
        }

        /// <summary>Name of the column header style; null when not set.</summary>
        public static string HeaderStyle
        {
            get { return s_file.GetValue("HeaderStyle"); }
        }

        public static string GetTableCaption(string section, string band)
        {
            return s_file.GetValue(Key("TableCaption", section, band)) ?? band;
        }

        public static string[] GetVisibleColumns(string section, string band, string[] defaults)
        {
            string names = s_file.GetValue(Key("VisibleColumns", section, band));
            return null == names ? defaults : names.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public static void SetVisibleColumns(string section, string band, List<string> columns)
        {
            s_file.SetValue(Key("VisibleColumns", section, band), string.Join(",", columns));
        }

        public static bool IsColumnHidden(string band, string column, InstrumentType instrumentType)
        {
            return "true" == GetColumnValue(instrumentType, "ColumnHidden", band, column);
        }

        public static string GetColumnCaption(string section, string band, string column, InstrumentType instrumentType)
        {
            return GetColumnValue(instrumentType, "ColumnCaption", section, band, column) ?? column;
        }

        /// <summary>
        /// The tooltip of a column header, or null when none is set. Tooltips are kept per band
        /// and column, whatever results the grid shows.
        /// </summary>
        public static string GetColumnTooltipText(QuantitativeResults.ResultsIdentifier results, string band, string column, InstrumentType instrumentType)
        {
            return GetColumnValue(instrumentType, "ColumnTooltip", band, column);
        }

        private static string GetColumnValue(InstrumentType instrumentType, params string[] parts)
        {
            string key = Key(parts);
            string value = InstrumentType.Unknown == instrumentType ? null : s_file.GetValue(key + "." + instrumentType);
            return value ?? s_file.GetValue(key);
        }

        private static string Key(params string[] parts)
        {
            return XmlConvert.EncodeLocalName(string.Join(".", parts));
        }
    }
}
