// Managed stand-in for the native custom dialogs DLL: the structures its functions take, as the
// callers fill and read them. Nothing is marshalled; the layout only keeps Marshal.SizeOf working.
using System;
using System.Runtime.InteropServices;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.CustomDialogs
{
    /// <summary>
    /// Separator of the parts of a filter or extension list string.
    /// </summary>
    public static class FileDialogConstants
    {
        public const string SingleFilter = "|";
    }

    /// <summary>
    /// Called by the batch dialog for a chosen file; fills in the batch details, true when read.
    /// </summary>
    public delegate bool GetBatchFileInfoCallback(ref BATCHFILEINFO info);

    /// <summary>
    /// Details of a batch file shown by the batch dialog. Dates are OLE automation dates.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct BATCHFILEINFO
    {
        public string BatchFile;
        public double DateLastSaved;
        public double DateAnalyzed;
        public long Size;
        public int DataVersion;
        public string Analyst;
        public bool AuditTrail;
    }

    /// <summary>
    /// Batch open/new/save-as dialog parameters; lpstrFile and Flags are written back.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct OPENBATCHDIALOG
    {
        public int lStructSize;
        public IntPtr hwndOwner;
        public string lpstrBatchFileExtensions;
        public string lpstrBatchFolderExtension;
        public string lpstrFile;
        public string lpstrResultsFolder;
        public string lpstrTitle;
        public string lpstrHelpFile;
        public string lpstrFilter;
        public string lpstrInitialDir;
        public GetBatchFileInfoCallback lpfnGetBatchFileInfo;
        public int Flags;
        public int nHelpTopicId;
    }

    /// <summary>
    /// Export file dialog parameters; lpstrFile and nFilterIndex are written back.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct EXPORTFILEDIALOG
    {
        public int lStructSize;
        public IntPtr hwndOwner;
        public string lpstrTitle;
        public string lpstrInitialDir;
        public string lpstrFilter;
        public int nFilterIndex;
        public string lpstrHelpFile;
        public int nHelpTopicId;
        public string lpstrFile;
        public bool fOpenFile;
    }

    /// <summary>
    /// Export graphics dialog parameters. Width and height are in pixels; dpix and dpiy convert
    /// them for display in inches or cm. lpstrFile, nFilterIndex, scale, width, height and Flags
    /// (<see cref="NativeMethods.ExportGraphicsFormatFlags"/>) are written back.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct EXPORTGRAPHICSFILEDIALOG
    {
        public int lStructSize;
        public IntPtr hwndOwner;
        public string lpstrTitle;
        public string lpstrInitialDir;
        public string lpstrFilter;
        public int nFilterIndex;
        public string lpstrHelpFile;
        public int nHelpTopicId;
        public float scale;
        public float width;
        public float height;
        public float dpix;
        public float dpiy;
        public int Flags;
        public string lpstrFile;
    }

    /// <summary>
    /// A range of pages to print, 1-based and inclusive.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PRINTPAGERANGE
    {
        public int nPageFrom;
        public int nPageTo;
    }

    /// <summary>
    /// Options of the print graphics dialog.
    /// </summary>
    [Flags]
    public enum PrintGraphicsDialogFlags
    {
        None = 0,
        PD_INCHES = 0x1,
        PD_ADJUSTTO = 0x2,
        PD_FITTO = 0x4,
        PD_FITTOSHEET = 0x8,
        PD_FITTOSHEETWIDTH = 0x10,
        PD_COLLATE = 0x20,
        PD_PRINTTOFILE = 0x40,
        PD_ALLPAGES = 0x80,
        PD_CURRENTPAGE = 0x100,
        PD_PAGENUMS = 0x200,
    }

    /// <summary>
    /// The button the print graphics dialog was closed with.
    /// </summary>
    public enum PrintGraphicsDialogResult
    {
        IDOK = 1,
        IDCANCEL = 2,
        IDAPPLY = 3,
    }

    /// <summary>
    /// Print graphics dialog parameters. Width and height are in inches with PD_INCHES, else in
    /// cm. Flags, nCopies, scale, width, height, the printer handles and the page ranges are
    /// written back.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PRINTGRAPHICSDIALOG
    {
        public int lStructSize;
        public IntPtr hwndOwner;
        public PrintGraphicsDialogFlags Flags;
        public int nCopies;
        public int nPages;
        public float scale;
        public float width;
        public float height;
        public IntPtr hDevMode;
        public IntPtr hDevNames;
        public int nPageRanges;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public PRINTPAGERANGE[] lpPageRanges;
    }
}
