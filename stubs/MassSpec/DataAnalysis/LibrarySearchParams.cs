// Stand-in for the MS data core's library search parameters and their retention time enums.
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// How a retention time difference weighs on a library match: not at all, by a trapezoid
    /// (full weight within RTRangeNoPenalty, falling to none at RTRange) or by a Gaussian of
    /// width RTRange.
    /// </summary>
    public enum RTMatchFactorType
    {
        None,
        Trapezoidal,
        Gaussian
    }

    /// <summary>
    /// Whether the retention time penalty multiplies the match score or is subtracted from it.
    /// </summary>
    public enum RTPenaltyType
    {
        Multiplicative,
        Additive
    }

    /// <summary>
    /// Parameters of a spectral library search. Retention time ranges are in minutes, scores and
    /// penalties in percent.
    /// </summary>
    public class LibrarySearchParams
    {
        public LibrarySearchParams()
        {
            MaxHitCount = 10;
            MinScreenCount = 10;
            MinMatchScore = 50;
            MinMz = 1;
            RTRange = 0.1;
            MaxRTPenalty = 20;
            RatioPercentUncertainty = 40;
            PureWeightFactor = 0.7;
            ScreeningEnabled = true;
        }

        /// <summary>
        /// The parameters saved in the given XML file (relative paths are taken from the
        /// application folder); the defaults where there is no such file.
        /// </summary>
        public LibrarySearchParams(string xmlFile)
            : this()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, xmlFile);
            if (File.Exists(path))
            {
                using (Stream stream = File.OpenRead(path))
                {
                    object saved = new XmlSerializer(typeof(LibrarySearchParams)).Deserialize(stream);
                    foreach (PropertyInfo property in typeof(LibrarySearchParams).GetProperties())
                    {
                        property.SetValue(this, property.GetValue(saved, null), null);
                    }
                }
            }
        }

        public int MaxHitCount { get; set; }

        public int MinScreenCount { get; set; }

        public double MinMatchScore { get; set; }

        public double MinMz { get; set; }

        public double RTRange { get; set; }

        public double RTRangeNoPenalty { get; set; }

        public double MaxRTPenalty { get; set; }

        public double RatioPercentUncertainty { get; set; }

        public double PureWeightFactor { get; set; }

        public bool ScreeningEnabled { get; set; }

        public bool NISTCompatibility { get; set; }

        public RTMatchFactorType RTMatchFactorType { get; set; }

        public RTPenaltyType RTPenaltyType { get; set; }

        public string RTCalibrationFile { get; set; }
    }
}
