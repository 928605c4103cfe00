namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// The method defaults a compound falls back on where its own column is empty.
    /// </summary>
    public static class MethodSetupConfig
    {
        /// <summary>The noise algorithm (a NoiseType name) for the signal-to-noise ratio.</summary>
        public static string NoiseAlgorithmType
        {
            get { return NoiseType.PeakToPeak.ToString(); }
        }

        /// <summary>Multiplier of the noise standard deviation in the signal-to-noise ratio.</summary>
        public static double NoiseStandardDeviationMultiplier
        {
            get { return 5.0; }
        }
    }
}
