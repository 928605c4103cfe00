// Stand-in for the MS data core's library format detection (LibraryManager, MSLibraryFormat,
// LibrarySearchMassAccuracy).
using System.IO;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// The format of a spectral library file.
    /// </summary>
    public enum MSLibraryFormat
    {
        Unknown,
        PlainText
    }

    /// <summary>
    /// How closely m/z values must agree in a library search: to the nearest 1 (unit resolution)
    /// or the nearest 0.01 (high resolution).
    /// </summary>
    public enum LibrarySearchMassAccuracy
    {
        UnitResolution,
        HighResolution
    }

    /// <summary>
    /// Spectral library files.
    /// </summary>
    public static class LibraryManager
    {
        /// <summary>
        /// PlainText when the file's first line that is not blank or a '#' comment is a
        /// "key=value" header line; Unknown otherwise or when the path is not a file.
        /// </summary>
        public static MSLibraryFormat InferLibraryFormat(string path)
        {
            if (File.Exists(path))
            {
                foreach (string rawLine in File.ReadLines(path))
                {
                    string line = rawLine.Trim();
                    if (line.Length > 0 && line[0] != '#')
                    {
                        return line.IndexOf('=') > 0 ? MSLibraryFormat.PlainText : MSLibraryFormat.Unknown;
                    }
                }
            }
            return MSLibraryFormat.Unknown;
        }
    }
}
