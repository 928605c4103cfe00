using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils.Properties;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
    /// <summary>
    /// Helper methods for working with files, specifically as they relate to UI functionality
    /// </summary>
    public sealed partial class FileUtilities
    {
        // We don't want any instances of this class being created, so the default constructor is (explicitly) marked as 'private'
        [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "In place to prevent instances of the class from being constructed" )]
        private FileUtilities()
        {
        }

        #region constants

        /// <summary>
        /// Specifies the name of the folder that contains the batch result files
        /// </summary>
        static readonly string s_ResultsFolder = BatchDataSet.QuantResultsDir;

        /// <summary>
        /// Category passed to Trace.WriteLineIf so warnings from this class can be told apart in
        /// the trace output.
        /// </summary>
        private const string CatWarning = "[WARNING] UiFileUtil";

        #endregion

        #region Filename Extension Public Properties

        /// <summary>
        /// Gets the name of the folder in the batch folder that contains the batch result files
        /// </summary>
        public static string ResultsFolderName
        {
            get { return s_ResultsFolder; }
        }

        /// <summary>
        /// These "extensions" are compound suffixes that follow the last dot, e.g.
        /// "Run1.quantmethod.xml", so they carry their own inner dots.
        /// </summary>
        private const string s_ExtColumnSettings = "quantcolumns.xml";
        private const string s_ExtGraphicsSettings = "quantgraphics.xml";
        private const string s_ExtFixedGraphicsFile = "quantfixedgr.xml";
        private const string s_ExtLayout = "quantlayout.xml";

        private const string s_ExtBatchFileBin = "batch.bin";
        private const string s_ExtBatchFileXml = "batch.xml";
        /// <summary>
        /// The batch and sample folder suffixes differ so a sample folder search ("*.d") never
        /// picks up a batch folder ("*.b").
        /// </summary>
        private const string s_ExtBatchFolder = "b";
        private const string s_ExtSampleFolder = "d";
        private const string s_ExtMethodFile = "quantmethod.xml";
        private const string s_ReportResultFileName = "report.results.xml";
        private const string s_ReportAuditTrailFileName = "report.audit.xml";
        private const string s_ReportTemplatesFolder = @"Report Templates\Quant";
        private const string s_ExtMSLibraryXml = "mslibrary.xml";
        private const string s_ExtMSLibraryBin = "mslibrary";
        private const string s_ExtRefLibrary = "reflibrary.xml";
        private const string s_ExtNistLibraryFolder = "L";
        private const string s_ExtRTCalibration = "rtc";

        public static string BinBatchFileExtension
        {
            get { return s_ExtBatchFileBin; }
        }

        public static string XmlBatchFileExtension
        {
            get { return s_ExtBatchFileXml; }
        }

        /// <summary>
        /// Dialog filter for batch files; with includeXml the binary and XML forms share one entry,
        /// e.g. "Batch Files (*.batch.bin;*.batch.xml)|*.batch.bin;*.batch.xml".
        /// </summary>
        public static string GetBatchFileFilter( bool includeXml )
        {
            if ( includeXml )
            {
                return string.Format( CultureInfo.CurrentUICulture, "{0} (*.{1};*.{2})|*.{1};*.{2}",
                    Resources.Label_BatchFiles, BinBatchFileExtension, XmlBatchFileExtension );
            }

            return string.Format( CultureInfo.CurrentUICulture, "{0} (*.{1})|*.{1}",
                Resources.Label_BatchFiles, BinBatchFileExtension );
        }

        /// <summary>
        /// Gets the string to be appended to the batch folder name to make it unique from <see cref="SampleFolderExtension"/>.
        /// </summary>
        public static string BatchFolderExtension
        {
            get { return s_ExtBatchFolder; }
        }

        /// <summary>
        /// Gets the file name of the report results file.
        /// </summary>
        public static string ReportResultFileName
        {
            get { return s_ReportResultFileName; }
        }

        /// <summary>
        /// Gets the file name that the report audit file will have
        /// </summary>
        public static string ReportAuditTrailFileName
        {
            get { return s_ReportAuditTrailFileName; }
        }

        /// <summary>
        /// Gets the string to be appended to the sample folder name to make it unique from <see cref="BatchFolderExtension"/>.
        /// </summary>
        public static string SampleFolderExtension
        {
            get { return s_ExtSampleFolder; }
        }

        public static string MethodFileExtension
        {
            get { return s_ExtMethodFile; }
        }

        public static string ReportTemplatesFolder
        {
            get { return s_ReportTemplatesFolder; }
        }

        public static string ColumnsSettingsFileExtension
        {
            get { return s_ExtColumnSettings; }
        }
        
        public static string RTCalibrationFileExtension
        {
            get { return s_ExtRTCalibration; }
        }

        public static string ColumnsSettingsFileFilter
        {
            get
            {
                // The "All Files" entry comes second, so the typed filter stays the default choice
                // in the dialog.
                return string.Format( CultureInfo.CurrentUICulture, "{0} (*.{1})|*.{1}|{2} (*.*)|*.*",
                    Resources.Label_ColumnSettingsFiles, ColumnsSettingsFileExtension, Resources.Label_AllFiles );
            }
        }

        public static string GraphicsSettingsFileExtension
        {
            get { return s_ExtGraphicsSettings; }
        }

        public static string GraphicsSettingsFileFilter
        {
            get
            {
                return string.Format( CultureInfo.CurrentUICulture, "{0} (*.{1})|*.{1}|{2} (*.*)|*.*",
                    Resources.Label_GraphicsSettingsFiles, GraphicsSettingsFileExtension, Resources.Label_AllFiles );
            }
        }

        public static string FixedGraphicsFileExtension
        {
            get { return s_ExtFixedGraphicsFile; }
        }

        public static string FixedGraphicsFileFilter
        {
            get
            {
                return string.Format( CultureInfo.CurrentUICulture, "{0} (*.{1})|*.{1}|{2} (*.*)|*.*",
                    Resources.Label_FixedGraphicsFiles, FixedGraphicsFileExtension, Resources.Label_AllFiles );
            }
        }

        public static string LayoutFileExtension
        {
            get { return s_ExtLayout; }
        }

        public static string LayoutFileFilter
        {
            get
            {
                return string.Format( CultureInfo.CurrentUICulture, "{0} (*.{1})|*.{1}|{2} (*.*)|*.*",
                    Resources.Label_LayoutFiles, LayoutFileExtension, Resources.Label_AllFiles );
            }
        }

        public static string SharedCustomerHome
        {
            get { return CoreUtilities.GetCustomerHomePath(); }
        }

        public static string MSLibraryExtensionXml 
        { 
            get { return s_ExtMSLibraryXml; } 
        }
        public static string MSLibraryExtensionBin 
        { 
            get { return s_ExtMSLibraryBin; } 
        }
        public static string RefLibraryExtension 
        { 
            get { return s_ExtRefLibrary; } 
        }
        public static string NistLibraryFolderExtension 
        { 
            get { return s_ExtNistLibraryFolder; } 
        }

        /// <summary>
        /// Resolves relative to the entry assembly's folder; Assembly.GetEntryAssembly can return
        /// null when no managed entry point exists, and the overload then throws
        /// ArgumentNullException.
        /// </summary>
        public static string GetFullPathName( string path )
        {
            return GetFullPathName( Assembly.GetEntryAssembly(), path );
        }

        public static string GetFullPathName( Assembly assembly, string path )
        {
            if ( null == assembly )
            {
                throw new ArgumentNullException( "assembly" );
            }
            return GetFullPathName( Path.GetDirectoryName( assembly.Location ), path );
        }

        /// <summary>
        /// Expands $(CustomerHome), roots a relative path at basePath and canonicalizes the result;
        /// a rooted path ignores basePath.
        /// </summary>
        public static string GetFullPathName( string basePath, string path )
        {
            if ( path == null )
            {
                throw new ArgumentNullException( "path" );
            }

            // Only this one variable is expanded; any other $(...) token stays in the path as
            // literal text.
            if ( path.Contains( @"$(CustomerHome)" ) )
            {
                // NOTE: Even the Shared Property can fail to retrieve a path when there is no registry entry
                string customerHome = SharedCustomerHome;
                if ( string.IsNullOrEmpty( customerHome ) )
                {
                    Trace.WriteLineIf( ts.TraceWarning,
                                       "GetFullPathName: Failed to retrieve CustomerHome path. Using '..' instead.",
                                       CatWarning );
                    // Falling back to ".." keeps the path usable: after Combine it resolves to the
                    // parent of basePath, e.g. "$(CustomerHome)\x.xml" with basePath "C:\App\bin"
                    // gives "C:\App\x.xml".
                    customerHome = @"..";
                }
                // expand the common variables
                path = path.Replace( @"$(CustomerHome)", customerHome );
            }

            // if it's already an absolute path, then use it as is
            if ( !Path.IsPathRooted( path ) )
            {
                // Path.Combine throws if basePath is null and path is not rooted.
                path = Path.Combine( basePath, path );
            }

            // got an absolute path - get the full path which canonicalizes the name
            // "e:\foo\bar\..\bing.xml" becomes "e:\foo\bing.xml"
            return Path.GetFullPath( path );
        }
        
        #endregion

        #region Filename Extension Information

        /// <summary>
        /// Gets the Open/Save dialog filter for Method Files
        /// </summary>
        public static string MethodFileFilter
        {
            get
            {
                return string.Format( CultureInfo.CurrentUICulture, "{0} (*.{1})|*.{1}|{2} (*.*)|*.*",
                    Resources.Label_MethodFiles, MethodFileExtension, Resources.Label_AllFiles );
            }
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Batch files live in the results subfolder, not in the batch folder itself.
        /// </summary>
        public static string GetResultsFolder( string batchFolder )
        {
            return Path.Combine( batchFolder, s_ResultsFolder );
        }

        public static string GetBatchFilePath( string batchFolder, string batchFile )
        {
            return Path.Combine( GetResultsFolder( batchFolder ), batchFile );
        }

        /// <summary>
        /// Searches and retrieves the .bin and .xml batch files in the specified batch folder.
        /// </summary>
        /// <param name="batchFolder">batch folder (table)</param>
        /// <returns>bin and xml batch files in the batch folder.</returns>
        public static string[] FindBatchFiles( string batchFolder )
        {
            // Names only, no directory part; all binary files come before all XML files, so a
            // caller that prefers the binary form finds it first.
            var batchFiles = new List<string>();
            string resultsFolder = GetResultsFolder( batchFolder );

            // A three-character extension pattern in GetFiles also matches longer extensions, but
            // these patterns contain a dot inside the suffix, so they are matched as written.
            string query = "*." + BinBatchFileExtension;
            // Directory.GetFiles throws DirectoryNotFoundException when the results folder is
            // missing; the caller must handle it.
            foreach ( var fileName in Directory.GetFiles( resultsFolder, query ) )
            {
                batchFiles.Add( Path.GetFileName( fileName ) );
            }

            query = "*." + XmlBatchFileExtension;
            foreach ( var fileName in Directory.GetFiles( resultsFolder, query ) )
            {
                batchFiles.Add( Path.GetFileName( fileName ) );
            }

            return batchFiles.ToArray();
        }

        /// <summary>
        /// Searches and retrieves the sample folders in the specified batch folder. 
        /// </summary>
        /// <param name="batchFolder">batch folder (table)</param>
        /// <returns>sample folders in the batch folder.</returns>
        public static string[] FindSampleDirectories( string batchFolder )
        {
            var directories = new List<string>();
            // Returns bare folder names such as "Sample1.d"; callers rebuild the full path with
            // the batch folder.
            foreach ( var sampleFolder in Directory.GetDirectories( batchFolder, "*." + SampleFolderExtension ) )
            {
                directories.Add( Path.GetFileName( sampleFolder ) );
            }
            return directories.ToArray();
        }

        /// <summary>
        /// Checks if the specified folder exists on the disk and is accessible
        /// </summary>
        /// <param name="folder">the folder to examine</param>
        /// <returns>the folder, if it exists</returns>
        public static string GetFolder( string folder )
        {
            // Null, empty, missing or inaccessible folders all give null, so callers test only for
            // null.
            if ( !string.IsNullOrEmpty( folder ) )
            {
                try
                {
                    // Exceptions from invalid paths or access are swallowed and treated as "not
                    // there".
                    if ( Directory.Exists( folder ) )
                    {
                        return folder;
                    }
                }
                catch
                {
                    // ignore
                }
            }
            return null;
        }

        #endregion
    }
}
