namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration
{
    /// <summary>
    /// Settings of the chromatogram and spectrum plots, from the section
    /// <c>ChromSpecConfiguration</c> of the program's configuration (<see cref="AppConfiguration"/>).
    /// "Fit to peak" fits the axes to the peaks found rather than to the whole trace; "fit to
    /// lowest/highest level" scales the y axis to the compound's peak in the lowest/highest
    /// calibration level.
    /// </summary>
    public static class ChromSpecConfiguration
    {
        private const string SectionName = "ChromSpecConfiguration";

        public static bool FitToPeakChromatogram
        {
            get { return AppConfiguration.GetBoolean(SectionName, "FitToPeakChromatogram", true); }
        }

        public static bool FitToPeakIstdChromatogram
        {
            get { return AppConfiguration.GetBoolean(SectionName, "FitToPeakIstdChromatogram", true); }
        }

        public static bool FitToPeakOverlay
        {
            get { return AppConfiguration.GetBoolean(SectionName, "FitToPeakOverlay", true); }
        }

        public static bool FitToPeakIstdOverlay
        {
            get { return AppConfiguration.GetBoolean(SectionName, "FitToPeakIstdOverlay", true); }
        }

        public static bool FitToLowestLevelChromatogram
        {
            get { return AppConfiguration.GetBoolean(SectionName, "FitToLowestLevelChromatogram", false); }
        }

        public static bool FitToHighestLevelChromatogram
        {
            get { return AppConfiguration.GetBoolean(SectionName, "FitToHighestLevelChromatogram", false); }
        }

        public static bool FitToLowestLevelOverlay
        {
            get { return AppConfiguration.GetBoolean(SectionName, "FitToLowestLevelOverlay", false); }
        }

        public static bool FitToHighestLevelOverlay
        {
            get { return AppConfiguration.GetBoolean(SectionName, "FitToHighestLevelOverlay", false); }
        }

        /// <summary>Whether peak chromatograms also show the deconvoluted components of full-scan data.</summary>
        public static bool ShowDeconvolutedComponents
        {
            get { return AppConfiguration.GetBoolean(SectionName, "ShowDeconvolutedComponents", false); }
        }

        /// <summary>Takes the settings of this section from another configuration file.</summary>
        public static void CopyFrom(System.Configuration.Configuration configuration)
        {
            AppConfiguration.CopySection(configuration, SectionName);
        }
    }
}
