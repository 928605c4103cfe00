using System;
using System.Globalization;
using System.Reflection;
using System.Xml;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// The attributes of a batch, saved as attributes of the batch file's root element. Every public
    /// property is part of the batch and report file formats (they are written by reflection).
    /// </summary>
    public class BatchAttributes
    {
        public DateTime AnalysisTimeStamp { get; set; }

        public string AnalystName { get; set; }

        public bool AuditTrail { get; set; }

        public BatchState BatchState { get; set; }

        public BracketingType BracketingType { get; set; }

        public bool StandardAddition { get; set; }

        public bool RelativeISTD { get; set; }

        public bool ApplyMultiplierISTD { get; set; }

        public bool ApplyMultiplierTarget { get; set; }

        public bool ApplyMultiplierSurrogate { get; set; }

        public bool DynamicBackgroundSubtraction { get; set; }

        public bool IgnorePeaksNotFound { get; set; }

        public DateTime CalibrationLastUpdatedTimeStamp { get; set; }

        public double CorrelationWindow { get; set; }

        public string RefLibraryPathFileName { get; set; }

        public string ReportGeneratorName { get; set; }

        public DateTime ReportGenerationStartedTimeStamp { get; set; }

        public string ReportResultsDataPathFileName { get; set; }

        /// <summary>The hash of the batch file as last read or written; null for a file without one.</summary>
        public string HashCode { get; internal set; }

        /// <summary>
        /// Copies the attributes into the data set's extended properties, by name, as invariant text.
        /// </summary>
        public void ApplyToExtendedProperties(BatchDataSet dataSet)
        {
            foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                dataSet.ExtendedProperties[property.Name] = ToText(property.GetValue(this, null));
            }
        }

        /// <summary>Writes every set attribute (the hash excepted) on the current element.</summary>
        internal void WriteTo(XmlWriter writer)
        {
            foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                string text = ToText(property.GetValue(this, null));
                if (text != null && property.Name != "HashCode")
                {
                    writer.WriteAttributeString(property.Name, text);
                }
            }
        }

        /// <summary>Reads the attributes of the reader's current element that name a property.</summary>
        internal void ReadFrom(XmlReader reader)
        {
            foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                string text = reader.GetAttribute(property.Name);
                if (text != null)
                {
                    property.SetValue(this, FromText(text, property.PropertyType), null);
                }
            }
        }

        private static string ToText(object value)
        {
            if (value is DateTime)
            {
                DateTime time = (DateTime)value;
                return time == DateTime.MinValue ? null : XmlConvert.ToString(time, XmlDateTimeSerializationMode.RoundtripKind);
            }
            if (value is bool)
            {
                return XmlConvert.ToString((bool)value);
            }
            if (value is double)
            {
                return XmlConvert.ToString((double)value);
            }
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object FromText(string text, Type type)
        {
            if (type == typeof(DateTime))
            {
                return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
            }
            if (type == typeof(bool))
            {
                return XmlConvert.ToBoolean(text);
            }
            if (type == typeof(double))
            {
                return XmlConvert.ToDouble(text);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
