using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Security.Permissions;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.CustomDialogs;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils.Properties;
using System.Windows.Forms;
using System.Xml;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs {
	/// <summary>
	/// This class is used to display a custom New/Open/SaveAs dialog for batches.
	/// </summary>
	/// <remarks>The dialog reads batch files for batch information.</remarks>
	public sealed class BatchFileDialog : IDisposable {
        /// <summary>
        /// Setup constructor.
        /// </summary>
        /// <param name="mode">The dialog mode (Open or Save As)</param>
        public BatchFileDialog( BatchFileDialogMode mode ) {
            // The mode is fixed for the object's life. ShowDialog returns false for a mode other
            // than New, Open or SaveAs.
            m_mode = mode;
        }
        /// <summary>
        /// Destructor.
        /// </summary>
        ~BatchFileDialog() {
        }
        /// <summary>
        /// Suppresses finalization.
        /// </summary>
        public void Dispose() {
            // No resources are held, so Dispose only suppresses the empty finalizer.
            GC.SuppressFinalize( this );
        }
        /// <summary>
        /// Get/set the initial folder.
        /// </summary>
        public String InitialDir {
            get { return m_initialDir; }
            set { m_initialDir = value; }
        }
        /// <summary>
        /// Accessor.
        /// </summary>
        /// <value>The batch folder (after a Yes result).</value>
        public string BatchFolder {
            // Null until ShowDialog succeeds. A cancelled dialog leaves earlier values in place.
            get { return m_batchFolder; }
        }
        /// <summary>
        /// Accessor.
        /// </summary>
        /// <value>The batch file (after a Yes result).</value>
        public string BatchFile {
            get { return m_batchFile; }
        }
        /// <summary>
        /// Accessor.
        /// </summary>
        public string Title {
            get {
                // With no explicit title the mode picks a resource string. An unknown mode yields
                // null.
                if ( null == m_title ) {
                    switch ( m_mode ) {
                    case BatchFileDialogMode.New:
                        return Resources.DlgTitle_NewBatch;
                    case BatchFileDialogMode.Open:
                        return Resources.DlgTitle_OpenBatch;
                    case BatchFileDialogMode.SaveAs:
                        return Resources.DlgTitle_SaveBatchAs;
                    default:
                        break;
                    }
                }
                return m_title;
            }
            set { m_title = value; }
        }
        /// <summary>
        /// Accessor.
        /// </summary>
        public string HelpFile {
            get { return m_helpFile; }
            set { m_helpFile = value; }
        }
        /// <summary>
        /// Accessor.
        /// </summary>
        public int HelpId {
            // -1 keeps the help topic chosen by the mode. Any other value replaces it.
            get { return m_helpId; }
            set { m_helpId = value; }
        }
        /// <summary>
        /// Gets/sets whether to allow selecting a readonly batch.
        /// </summary>
        public bool AllowReadonly {
            get { return m_allowReadonly; }
            set { m_allowReadonly = value; }
        }
        /// <summary>
        /// Gets/sets the readonly status.
        /// </summary>
        public bool Readonly {
            get { return m_readonly; }
            set { m_readonly = value; }
        }
        /// <summary>
        /// Gets/sets whether to show the audit trail options.
        /// </summary>
        public bool AllowAuditTrail {
            get { return m_allowAuditTrail; }
            set { m_allowAuditTrail = value; }
        }
        /// <summary>
        /// Gets/sets the audit trail status.
        /// </summary>
        public bool AuditTrail {
            get { return m_auditTrail; }
            set { m_auditTrail = value; }
        }
        /// <summary>
        /// Gets/sets whether the audit trail checkbox is enabled.
        /// </summary>
        public bool AuditTrailCheckboxEnabled {
            // Stored inverted, so the default false field leaves the checkbox enabled.
            get { return !m_auditTrailCheckboxDisabled; }
            set { m_auditTrailCheckboxDisabled = !value; }
        }
        /// <summary>
        /// This method shows the dialog as modal.
        /// </summary>
        /// <param name="parent">The modal owner.</param>
        /// <returns>
        /// True on success.  Use BatchFile and BatchFolder to get the specific file and containing folder.
        /// </returns>
        [SecurityPermissionAttribute( SecurityAction.LinkDemand, UnmanagedCode = true )]
        public bool ShowDialog( IWin32Window parent ) {
            return ShowCustomDialog( parent );
        }
        /// <summary>
        /// Retrieve information about the passed batch file.
        /// </summary>
        /// <param name="batchInfo">The batch file info structure.</param>
        /// <returns>True if the batch information was read.</returns>
        private bool GetBatchInfo( ref BATCHFILEINFO batchInfo ) {
            int nSize = Marshal.SizeOf( typeof( BATCHFILEINFO ) );
            FileInfo info = new FileInfo( batchInfo.BatchFile );
            // Date and size are set before any check, so they are reported even for empty or
            // unreadable files.
            batchInfo.DateLastSaved = info.LastWriteTime.ToOADate();
            batchInfo.Size = info.Length;
            // An empty file cannot hold a header, so it is reported as unread without being
            // opened.
            if ( 0 == info.Length ) {
                return false;
            }
            try {
                // FileShare.ReadWrite lets a batch that another process has open for writing still
                // be read.
                using ( Stream stream = new FileStream( batchInfo.BatchFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite ) ) {
                    using ( BinaryReader br = new BinaryReader( stream ) ) {
                        int iHeaderSize, iCheckData, iDataVersion, iDataSize;
                        byte[] abyHeaderBits;
                        BatchAttributes attrs = new BatchAttributes();
                        // The binary header is tried first. If it does not match, or reading
                        // throws one of the caught exceptions, the XML form is tried next.
                        if ( BinaryBatch.ReadFileHeader( out iHeaderSize,
                            out iCheckData, out iDataSize, out iDataVersion, out abyHeaderBits, br, attrs ) ) {
                            batchInfo.DataVersion = iDataVersion;
                            batchInfo.DateAnalyzed = attrs.AnalysisTimeStamp.ToOADate();
                            batchInfo.Analyst = attrs.AnalystName;
                            batchInfo.AuditTrail = attrs.AuditTrail;
                            return true;
                        }
                    }
                }
            } catch ( ApplicationCommandException ) {
            } catch ( UnauthorizedAccessException ) {
                // Skip this file.
            } catch ( IOException ) {
                // Skip this file.
            }
            // The file is opened again so the XML reader starts from the first byte.
            try {
                using ( Stream stream = new FileStream( batchInfo.BatchFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite ) ) {
                    using ( XmlTextReader xmlr = new XmlTextReader( stream ) ) {
                        // A null resolver stops the reader from fetching external DTDs or
                        // entities.
                        xmlr.XmlResolver = null;
                        // Without a QuantitationDataSet element the file is not treated as a
                        // batch.
                        if ( !xmlr.ReadToDescendant( "QuantitationDataSet" ) ) {
                            return false;
                        }
                        // This is a valid batch file.  Get the attributes.
                        string sAttribute = xmlr.GetAttribute( "AnalysisTimeStamp" );
                        if ( !String.IsNullOrEmpty( sAttribute ) ) {
                            // Local mode converts the stored timestamp to local time before the
                            // OLE date conversion.
                            DateTime dt = XmlConvert.ToDateTime( sAttribute, XmlDateTimeSerializationMode.Local );
                            batchInfo.DateAnalyzed = dt.ToOADate();
                        }
                        sAttribute = xmlr.GetAttribute( "DataVersion" );
                        if ( !String.IsNullOrEmpty( sAttribute ) ) {
                            // Invariant culture, so the version number parses the same under any
                            // regional settings.
                            batchInfo.DataVersion = Int32.Parse( sAttribute, System.Globalization.CultureInfo.InvariantCulture );
                        }
                        string sAnalyst = xmlr.GetAttribute( "AnalystName" );
                        // GetAttribute returns null when the attribute is absent, so Analyst may
                        // be null.
                        batchInfo.Analyst = sAnalyst;
                        sAttribute = xmlr.GetAttribute( "AuditTrail" );
                        if ( !String.IsNullOrEmpty( sAttribute ) ) {
                            batchInfo.AuditTrail = XmlConvert.ToBoolean( sAttribute );
                        }
                    }
                }
                // Success needs only the element. Missing attributes leave the matching fields as
                // they were.
                return true;
            } catch ( UnauthorizedAccessException ) {
                return false;
            } catch ( IOException ) {
                return false;
            } catch ( ArgumentException ) {
                return false;
            } catch ( XmlException ) {
                return false;
            } catch ( FormatException ) {
                // A malformed timestamp, version or audit trail attribute.
                return false;
            } catch ( OverflowException ) {
                return false;
            }
        }
        /// <summary>
        /// Show the custom dialog
        /// </summary>
        /// <param name="parent">The owner for modality.</param>
        /// <returns>True on Yes.</returns>
        private bool ShowCustomDialog( IWin32Window parent ) {
            OPENBATCHDIALOG obd = new OPENBATCHDIALOG();
            // Set from the marshaled layout, so a field added to OPENBATCHDIALOG changes it
            // automatically.
            obd.lStructSize = Marshal.SizeOf( typeof( OPENBATCHDIALOG ) );
            // With no owner the dialog is shown unowned.
            obd.hwndOwner = parent != null ? parent.Handle : IntPtr.Zero;
            // Binary and XML extensions, joined by the filter separator.
            obd.lpstrBatchFileExtensions = FileUtilities.BinBatchFileExtension + FileDialogConstants.SingleFilter + FileUtilities.XmlBatchFileExtension;
            obd.lpstrBatchFolderExtension = FileUtilities.BatchFolderExtension;
            obd.lpstrFile = null;
            obd.lpstrResultsFolder = FileUtilities.ResultsFolderName;
            obd.lpstrTitle = Title;
            obd.lpstrHelpFile = String.IsNullOrEmpty( m_helpFile ) ? UIUtils.Utilities.HelpFilePath : m_helpFile;
            // The native dialog calls back through this delegate to fill in batch details for the
            // files it lists. The delegate must stay reachable while ShowOpenBatchDialog runs.
            obd.lpfnGetBatchFileInfo = this.GetBatchInfo;
            switch ( m_mode ) {
            case BatchFileDialogMode.Open:
                obd.lpstrFilter = FileUtilities.GetBatchFileFilter( true ) + FileDialogConstants.SingleFilter;
                obd.Flags = NativeMethods.OFNX_BROWSEFORFILE | NativeMethods.OFNX_JANUS_MODE | NativeMethods.OFNX_CREATE_EXISTING;
                obd.nHelpTopicId = HelpTopic.QuantitateSaveOpenBatch;
                // The read-only flags are passed only when read-only selection is allowed.
                if ( m_allowReadonly ) {
                    obd.Flags |= NativeMethods.OFNX_QUANT_VIEW;
                    if ( m_readonly ) {
                        obd.Flags |= NativeMethods.OFNX_QUANT_READONLY;
                    }
                }
                break;
            case BatchFileDialogMode.SaveAs:
                obd.lpstrFilter = FileUtilities.GetBatchFileFilter( false ) + FileDialogConstants.SingleFilter;
                obd.Flags = NativeMethods.OFNX_SAVEAS_CREATE | NativeMethods.OFNX_BROWSEFORFILE;
                obd.nHelpTopicId = HelpTopic.QuantitateSaveBatchAs;
                break;
            case BatchFileDialogMode.New:
                obd.lpstrFilter = FileUtilities.GetBatchFileFilter( false ) + FileDialogConstants.SingleFilter;
                obd.Flags = NativeMethods.OFNX_BROWSEFORFILE | NativeMethods.OFNX_NEW_BATCH;
                obd.nHelpTopicId = HelpTopic.QuantitateCreateBatch;
                // Audit trail flags are sent only in New mode, and only when AllowAuditTrail is
                // set.
                if ( m_allowAuditTrail ) {
                    obd.Flags |= NativeMethods.OFNX_AUDIT_TRAIL;
                    if ( m_auditTrail ) {
                        obd.Flags |= NativeMethods.OFNX_USE_AUDIT_TRAIL;
                    }
                    if ( m_auditTrailCheckboxDisabled ) {
                        obd.Flags |= NativeMethods.OFNX_AUDIT_TRAIL_DISABLE;
                    }
                }
                break;
            default:
                // For an unknown mode the native dialog is never shown.
                return false;
            }
            if ( -1 != m_helpId ) {
                obd.nHelpTopicId = m_helpId;
            }
            string sInitialDir = m_initialDir;
            // Falls back to the shared customer home. If that is missing too, no initial folder is
            // passed.
            if ( String.IsNullOrEmpty( sInitialDir ) || !Directory.Exists( sInitialDir ) ) {
                sInitialDir = FileUtilities.SharedCustomerHome;
            }
            if ( !String.IsNullOrEmpty( sInitialDir ) && Directory.Exists( sInitialDir ) ) {
                obd.lpstrInitialDir = sInitialDir;
            }
            bool bResult = NativeMethods.ShowOpenBatchDialog( ref obd );
            if ( bResult ) {
                // On success lpstrFile holds the full path, split here into folder and file name.
                m_batchFolder = Path.GetDirectoryName( obd.lpstrFile );
                m_batchFile = Path.GetFileName( obd.lpstrFile );
                // The flags are read back because the user can change read-only and audit trail in
                // the dialog. On cancel the earlier values stay.
                m_readonly = ( 0 != ( NativeMethods.OFNX_QUANT_READONLY & obd.Flags ) );
                m_auditTrail = ( 0 != ( NativeMethods.OFNX_USE_AUDIT_TRAIL & obd.Flags ) );
            }
            return bResult;
        }
        /// <summary>
        /// Data member data.
        /// </summary>
        BatchFileDialogMode m_mode;
        /// <summary>
        /// Data member data.
        /// </summary>
        string m_batchFolder;
        /// <summary>
        /// Data member data.
        /// </summary>
        string m_batchFile;
        /// <summary>
        /// Data member data.
        /// </summary>
        string m_initialDir;
        /// <summary>
        /// Data member data.
        /// </summary>
        string m_title;
        /// <summary>
        /// Data member data.
        /// </summary>
        bool m_allowReadonly;
        /// <summary>
        /// Data member data.
        /// </summary>
        bool m_readonly;
        /// <summary>
        /// Data member data.
        /// </summary>
        bool m_allowAuditTrail;
        /// <summary>
        /// Data member data.
        /// </summary>
        bool m_auditTrail;
        /// <summary>
        /// Data member data.
        /// </summary>
        bool m_auditTrailCheckboxDisabled;
        /// <summary>
        /// Data member data.
        /// </summary>
        string m_helpFile;
        /// <summary>
        /// Data member data.
        /// </summary>
        int m_helpId = -1;
	}
}
