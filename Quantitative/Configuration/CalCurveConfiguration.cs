namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration
{
    /// <summary>
    /// Settings of the calibration curve plot, from the section <c>CalCurveConfiguration</c> of
    /// the program's configuration (<see cref="AppConfiguration"/>).
    /// </summary>
    public static class CalCurveConfiguration
    {
        private const string SectionName = "CalCurveConfiguration";

        /// <summary>Whether the plot's title shows the fitted equation and R².</summary>
        public static bool ShowEquation
        {
            get { return AppConfiguration.GetBoolean(SectionName, "ShowEquation", true); }
        }

        /// <summary>Takes the settings of this section from another configuration file.</summary>
        public static void CopyFrom(System.Configuration.Configuration configuration)
        {
            AppConfiguration.CopySection(configuration, SectionName);
        }
    }
}
