using System;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Display strings of enum values.
    /// </summary>
    public static class EnumUtils
    {
        /// <summary>
        /// The value's name as words in title case, e.g. "Absolute Counts", from the data core's
        /// enum strings.
        /// </summary>
        public static string LocalizeEnumString(Enum value)
        {
            return BaseUtilities.GetEnumString(value, DataValueType.Unknown, StringType.Full, StringCasing.TitleCase, true);
        }
    }
}
