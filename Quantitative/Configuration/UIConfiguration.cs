namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration
{
    /// <summary>
    /// The user's last choices in the dialogs, kept between runs in
    /// <c>Quantitative/UIConfiguration.xml</c> under the user's application data folder: read once,
    /// written on each change. An unset value is null.
    /// </summary>
    public static class UIConfiguration
    {
        private static readonly SettingsFile s_file = new SettingsFile("UIConfiguration");

        /// <summary>Folder of the last exported or saved file.</summary>
        public static string LastFileFolder
        {
            get { return s_file.GetValue("LastFileFolder"); }
            set { s_file.SetValue("LastFileFolder", value); }
        }

        /// <summary>Folder of the last exported graphics file.</summary>
        public static string ExportGraphicsLastFolder
        {
            get { return s_file.GetValue("ExportGraphicsLastFolder"); }
            set { s_file.SetValue("ExportGraphicsLastFolder", value); }
        }

        /// <summary>Size units of the graphics export: "inches", "cm" or "pixels".</summary>
        public static string ExportGraphicsSizeUnits
        {
            get { return s_file.GetValue("ExportGraphicsSizeUnits"); }
            set { s_file.SetValue("ExportGraphicsSizeUnits", value); }
        }

        /// <summary>Last library path(s) picked.</summary>
        public static string LastLibraryPath
        {
            get { return s_file.GetValue("LastLibraryPath"); }
            set { s_file.SetValue("LastLibraryPath", value); }
        }

        /// <summary>Folder of the last opened or created batch.</summary>
        public static string LastBatchFolder
        {
            get { return s_file.GetValue("LastBatchFolder"); }
            set { s_file.SetValue("LastBatchFolder", value); }
        }

        /// <summary>Folder of the last saved method.</summary>
        public static string LastMethodFolder
        {
            get { return s_file.GetValue("LastMethodFolder"); }
            set { s_file.SetValue("LastMethodFolder", value); }
        }
    }
}
