/*
 * Shows a native export-file dialog: each property reads or writes one field of a single interop
 * structure held by the instance, and ShowDialog sets the owner window and hands that structure to
 * a native function, returning its boolean result. Set the properties before calling ShowDialog
 * and read them afterwards to see anything the native call wrote back.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs
{
    using System;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    using System.Windows.Forms;

    public sealed class ExportFileDialog : IDisposable
    {
        /// <summary>
        /// The only state of the instance; every property and the native call use this one
        /// structure.
        /// </summary>
        private Agilent.MassSpectrometry.DataAnalysis.Quantitative.CustomDialogs.EXPORTFILEDIALOG m_dlg;

        /// <summary>
        /// The LinkDemand requires the immediate caller to hold unmanaged-code permission, because
        /// the instance exists to call native code.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.UnmanagedCode)]
        public ExportFileDialog()
        {
            this.m_dlg = new Agilent.MassSpectrometry.DataAnalysis.Quantitative.CustomDialogs.EXPORTFILEDIALOG();
            // Records the marshalled size of the structure in its own size field, so the value is
            // in place before any ShowDialog call passes the structure on.
            this.m_dlg.lStructSize = Marshal.SizeOf(this.m_dlg);
        }

        ~ExportFileDialog()
        {
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        public string Title
        {
            get
            {
                return this.m_dlg.lpstrTitle;
            }
            set
            {
                this.m_dlg.lpstrTitle = value;
            }
        }

        public string InitialDir
        {
            get
            {
                return this.m_dlg.lpstrInitialDir;
            }
            set
            {
                this.m_dlg.lpstrInitialDir = value;
            }
        }

        public string Filter
        {
            get
            {
                return this.m_dlg.lpstrFilter;
            }
            set
            {
                this.m_dlg.lpstrFilter = value;
            }
        }

        public int FilterIndex
        {
            get
            {
                return this.m_dlg.nFilterIndex;
            }
            set
            {
                this.m_dlg.nFilterIndex = value;
            }
        }

        public string HelpFile
        {
            get
            {
                return this.m_dlg.lpstrHelpFile;
            }
            set
            {
                this.m_dlg.lpstrHelpFile = value;
            }
        }

        public int HelpTopicId
        {
            get
            {
                return this.m_dlg.nHelpTopicId;
            }
            set
            {
                this.m_dlg.nHelpTopicId = value;
            }
        }

        /// <summary>
        /// The value set here goes into the native call, and the getter returns whatever the
        /// structure holds after ShowDialog.
        /// </summary>
        public string FileName
        {
            get
            {
                return this.m_dlg.lpstrFile;
            }
            set
            {
                this.m_dlg.lpstrFile = value;
            }
        }

        public bool OpenFile
        {
            get
            {
                return this.m_dlg.fOpenFile;
            }
            set
            {
                this.m_dlg.fOpenFile = value;
            }
        }

        public bool ShowDialog(IWin32Window parent)
        {
            // The owner handle is taken from parent on every call, so a null parent throws before
            // the native call.
            this.m_dlg.hwndOwner = parent.Handle;
            // Passing the structure by reference lets any fields the native function writes show
            // through the properties afterwards.
            return CustomDialogs.NativeMethods.ExportFileDialog(ref this.m_dlg);
        }
    }
}
