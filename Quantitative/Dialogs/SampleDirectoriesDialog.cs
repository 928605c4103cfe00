using System.Security.Permissions;
using System.Windows.Forms;

using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs
{
    /// <summary>
    /// Specifies a common Windows dialog box that selects sample folder paths.
    /// </summary>
    public class SampleDirectoriesDialog : DirectoriesDialog
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SampleDirectoriesDialog" /> class.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public SampleDirectoriesDialog()
        {
            // FileUtilities holds the extension without its dot, so the dot is prepended to give
            // the dotted form Extension is set to here.
            Extension = "." + FileUtilities.SampleFolderExtension;
        }
    }
}
