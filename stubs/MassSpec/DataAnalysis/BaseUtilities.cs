// Stand-in for the MS data core's enum display strings (BaseUtilities.GetEnumString).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Display strings of the data enums.
    /// </summary>
    public static class BaseUtilities
    {
        // Short and medium abbreviations; values not listed use their full name.
        private static readonly Dictionary<Enum, string[]> s_abbreviations = new Dictionary<Enum, string[]>
        {
            { DataUnit.Minutes, new[] { "min", "min" } },
            { DataUnit.Seconds, new[] { "s", "sec" } },
            { DataUnit.MassToCharge, new[] { "m/z", "m/z" } },
            { DataUnit.AbsoluteCounts, new[] { "counts", "counts" } },
            { DataUnit.AbsoluteAbundance, new[] { "abund.", "abundance" } },
            { DataValueType.AcqTime, new[] { "acq. time", "acquisition time" } },
            { DataValueType.MassToCharge, new[] { "m/z", "m/z" } },
        };

        /// <summary>
        /// The value's name as words (e.g. "Acquisition Time") or abbreviated (e.g. "min"), in the
        /// given casing. The context value type and the last flag do not change the text here.
        /// </summary>
        public static string GetEnumString(Enum value, DataValueType context, StringType type, StringCasing casing, bool localize)
        {
            string text;
            string[] abbreviations;
            if (type != StringType.Full && s_abbreviations.TryGetValue(value, out abbreviations))
            {
                text = abbreviations[type == StringType.ShortAbbreviation ? 0 : 1];
            }
            else if (value.Equals(DataValueType.AcqTime))
            {
                text = "acquisition time";
            }
            else
            {
                text = SplitWords(value.ToString());
            }
            switch (casing)
            {
                case StringCasing.Uppercase:
                    return text.ToUpper(CultureInfo.InvariantCulture);
                case StringCasing.TitleCase:
                    return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(text);
                default:
                    return text;
            }
        }

        private static string SplitWords(string name)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i]) && char.IsLower(name[i - 1]))
                {
                    sb.Append(' ');
                }
                sb.Append(char.ToLowerInvariant(name[i]));
            }
            return sb.ToString();
        }
    }
}
