// Part of the stand-in for the MS data core's data-file reading: the parser of the plain text
// scan format shared by sample data files and library files (see README, "Sample data format").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Reads the plain text scan format: "key=value" header lines, then one line per scan
    /// "rt mz:abundance mz:abundance ..." (invariant numbers, whitespace separated). Blank lines
    /// and lines starting with '#' are skipped. A header line after a scan line starts a new entry.
    /// </summary>
    internal static class ScanTextReader
    {
        /// <summary>
        /// One entry: its header and its scans in file order.
        /// </summary>
        internal class Entry
        {
            internal readonly Dictionary<string, string> Header = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            internal readonly List<double> RetentionTimes = new List<double>();
            internal readonly List<double[]> MZ = new List<double[]>();
            internal readonly List<double[]> Abundances = new List<double[]>();
        }

        internal static List<Entry> Read(string path)
        {
            List<Entry> entries = new List<Entry>();
            Entry entry = null;
            int lineNumber = 0;
            foreach (string rawLine in File.ReadLines(path))
            {
                lineNumber++;
                string line = rawLine.Trim();
                if (line.Length == 0 || line[0] == '#')
                {
                    continue;
                }
                int equals = line.IndexOf('=');
                if (equals > 0)
                {
                    if (entry == null || entry.RetentionTimes.Count > 0)
                    {
                        entry = new Entry();
                        entries.Add(entry);
                    }
                    entry.Header[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                    continue;
                }
                if (entry == null)
                {
                    entry = new Entry();
                    entries.Add(entry);
                }
                string[] fields = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                double[] mz = new double[fields.Length - 1];
                double[] abundances = new double[fields.Length - 1];
                try
                {
                    entry.RetentionTimes.Add(double.Parse(fields[0], CultureInfo.InvariantCulture));
                    for (int i = 1; i < fields.Length; i++)
                    {
                        string[] pair = fields[i].Split(':');
                        mz[i - 1] = double.Parse(pair[0], CultureInfo.InvariantCulture);
                        abundances[i - 1] = double.Parse(pair[1], CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception e)
                {
                    throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "{0}, line {1}: not a scan line.", path, lineNumber), e);
                }
                Array.Sort(mz, abundances);
                entry.MZ.Add(mz);
                entry.Abundances.Add(abundances);
            }
            return entries;
        }
    }
}
