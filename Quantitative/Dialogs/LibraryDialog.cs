using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.Permissions;
using System.Windows.Forms;

using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils.Properties;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs
{
    /// <summary>
    /// Specifies a common Windows dialog box that selects and/or stores libraries or
    /// library folder's enties.
    /// </summary>
    public class LibraryDialog : DirectoriesDialog
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LibraryDialog" /> class.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public LibraryDialog()
        {
            Extension = "." + FileUtilities.NistLibraryFolderExtension;

            // 
            // Translated filters.
            //
            FileFilter = string.Format(
                CultureInfo.CurrentUICulture,
                "{0} (*.{1};*.{2};*.{3})|*.{1};*.{2}|{4} (*.*)|*.*|",
                Resources.Label_LibraryFiles,
                FileUtilities.MSLibraryExtensionXml,
                FileUtilities.MSLibraryExtensionBin,
                FileUtilities.NistLibraryFolderExtension,
                Resources.Label_AllFiles);

            // Restore last dialog location...
            //
            string lastPath = UIConfiguration.LastLibraryPath;
            // With no stored path, InitialDir keeps whatever default the base dialog has.
            if (!string.IsNullOrEmpty(lastPath))
            {
                // Only IOException is caught, such as PathTooLongException from a stored path that
                // is too long; the dialog then opens without a restored folder.
                try
                {
                    // last path may be last library file loaded: -> get library file folder or
                    // the file's folder.
                    //
                    lastPath = Path.GetDirectoryName(lastPath);
                    // GetDirectoryName returns null for a root path, and Directory.Exists(null) is
                    // false. A saved folder that has since been removed is also skipped.
                    if (Directory.Exists(lastPath))
                    {
                        InitialDir = lastPath;
                    }
                }
                catch (IOException ioEx)
                {
                    Trace.WriteLineIf(ts.TraceError, ioEx, CatError);
                }
            }
        }

        /// <summary>
        /// Runs a dialog box with the specified parent.
        /// </summary>
        /// <param name="parent">The dialog owner</param>
        /// <returns>true if user clicks the OK button.</returns>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public override bool ShowDialog(IWin32Window parent)
        {
            bool success = base.ShowDialog(parent);
            // Only a single-selection result is stored. The constructor reopens at the parent of
            // the stored path, so choosing C:\Libs\main.L opens C:\Libs next time. Cancel leaves
            // the stored path unchanged.
            if (success && !AllowMultiSelect)
            {
                UIConfiguration.LastLibraryPath = Directories;
            }
            return success;
        }

        private const string CatError = "[ERROR] LibraryDialog";
    }
}
