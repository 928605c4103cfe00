/*
 * Shows a native export-graphics dialog for a plot control and writes the user's choices back into
 * an IExportPlotParameters object. ShowDialog first gathers image formats into an ordered list,
 * which fixes filter indices, and a dictionary keyed by format GUID for lookups. EMF and BMP go at
 * the front, then every GDI+ encoder. It packs the current parameters, saved folder and size units
 * into an EXPORTGRAPHICSFILEDIALOG structure and calls the native method. Only when that call
 * returns true does it copy path, pane, fit, zoom, size and format back and save the folder and
 * units to UIConfiguration for the next call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;

using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.CustomDialogs;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils.Properties;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIScriptIF;
using Agilent.MassSpectrometry.GUI.Plot;

using R = Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils.Properties.Resources;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs
{
  public sealed class ExportPlotDialog
  {
    /// <summary>
    /// One filter entry holds a format GUID, a display label and a semicolon-separated pattern
    /// string such as "*.BMP".
    /// </summary>
    private class ImageFormatInfo
    {
      internal ImageFormatInfo (ImageCodecInfo codec)
      {
        m_formatId = codec.FormatID;
        m_description = codec.FormatDescription;
        m_extension = codec.FilenameExtension;
      }

      internal ImageFormatInfo (Guid formatId, string description, string extension)
      {
        m_formatId = formatId;
        m_description = description;
        m_extension = extension;
      }

      internal Guid FormatId { get { return m_formatId; } }
      internal string Description { get { return m_description; } }
      /// <summary>
      /// Settable so that a GDI+ encoder met later can replace the pattern of an entry already in
      /// the list.
      /// </summary>
      internal string Extension
      {
        get { return m_extension; }
        set { m_extension = value; }
      }

      /// <summary>
      /// Takes the first pattern and strips its leading asterisks, e.g. "*.JPG;*.JPEG" gives
      /// ".JPG"; a null pattern gives an empty string.
      /// </summary>
      internal string GetDefaultExtension ()
      {
        if (null == m_extension)
          return string.Empty;

        string[] extensions = m_extension.Split (new char [] { ';' });
        if (0 == extensions.Length)
          return string.Empty;

        return extensions [0].TrimStart (new char [] {'*'});
      }

      /// <summary>
      /// Appends the default extension only when the path has none, e.g. "plot" with "*.BMP"
      /// becomes "plot.BMP". A path that already has any extension, even one of another format,
      /// comes back unchanged, and null stays null.
      /// </summary>
      internal string SetExtension (string filePath)
      {
        if (null != filePath)
        {
          string extension = Path.GetExtension (filePath);
          if (null == extension || 0 == extension.Length)
          {
            string defaultExtension = GetDefaultExtension ();
            if (null != defaultExtension)
              filePath += defaultExtension;
          }
        }
        return filePath;
      }

      private Guid m_formatId;
      private string m_description;
      private string m_extension;
    } 

    /// <summary>
    /// Not instantiable; ShowDialog is the only entry point.
    /// </summary>
    private ExportPlotDialog ()
    { }

    /// <summary>
    /// The link demand requires the immediate caller to hold unmanaged-code permission, since the
    /// dialog is shown through a native call.
    /// </summary>
    [SecurityPermission (SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
    public static bool ShowDialog (PlotControl parent, IExportPlotParameters parameters)
    {
      // Build the dictionary of image formats keyed by FormatId.
      Dictionary <Guid, ImageFormatInfo> imgFormats = new Dictionary <Guid, ImageFormatInfo> ();
      // Its order fixes the filter order: filter index n maps to imgFormatList[n - 1], both when
      // building the filter and when reading the choice back.
      List <ImageFormatInfo> imgFormatList = new List <ImageFormatInfo> ();

      // Make sure we include the two most common formats, regardless of the GDI+ image encoding list.
      ImageFormatInfo format = new ImageFormatInfo (ImageFormat.Emf.Guid, R.Label_EnhancedMetafiles, "*.EMF");
      imgFormats[format.FormatId] = format;
      imgFormatList.Add (format);

      format = new ImageFormatInfo (ImageFormat.Bmp.Guid, R.Label_BitmapFiles, "*.BMP");
      imgFormats[format.FormatId] = format;
      imgFormatList.Add (format);

      foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders ())
      {
        format = new ImageFormatInfo (codec);
        // A duplicate GUID keeps its first position and label but takes the codec's pattern,
        // except for WMF, whose pattern stays as first stored.
        if (imgFormats.ContainsKey (format.FormatId))
        {
          ImageFormatInfo existingFormat = imgFormats[format.FormatId];

          // WMF doesn't allow for multiple extentions, and this code doesn't allow the extention to change.
          if (ImageFormat.Wmf.Guid != existingFormat.FormatId)
            existingFormat.Extension = codec.FilenameExtension;
        }
        else
        {
          imgFormats.Add (format.FormatId, format);
          imgFormatList.Add (format);

        }
      }

      // Filter indices are 1-based, so a match at list position i is stored as i + 1; 0 stays when
      // the current format is not in the list.
      int nSelIndex = 0;

      StringBuilder filterList = new StringBuilder ();
      for (int i = 0; i < imgFormatList.Count; i++)
      {
        ImageFormatInfo oImageFmt = imgFormatList [i];
        if (oImageFmt.FormatId == parameters.ImageFormat.Guid)
          nSelIndex = i + 1;
        // Each format adds a label/pattern pair, e.g. "<label> (*.BMP)|*.BMP|", building the
        // pipe-separated filter string the native dialog receives.
        filterList.AppendFormat (CultureInfo.CurrentUICulture, "{0} ({1})|{2}|",
                                  oImageFmt.Description, oImageFmt.Extension, oImageFmt.Extension);
      }

      // An unset or no longer existing folder falls back to an empty initial directory.
      string lastFolder = UIConfiguration.ExportGraphicsLastFolder;
      if (null == lastFolder || !Directory.Exists (lastFolder))
        lastFolder = string.Empty;

      EXPORTGRAPHICSFILEDIALOG structEFD = new EXPORTGRAPHICSFILEDIALOG();
      structEFD.lStructSize           = Marshal.SizeOf(typeof(EXPORTGRAPHICSFILEDIALOG));
      structEFD.hwndOwner             = parent.Handle;
      structEFD.lpstrTitle            = R.DlgTitle_ExportGraphics;
      structEFD.lpstrInitialDir       = lastFolder;
      structEFD.lpstrFilter           = filterList.ToString ();
      structEFD.nFilterIndex          = nSelIndex;
      // Zoom and page size go in as the dialog's starting values, and the user's edits come back
      // in these same fields.
      structEFD.scale                 = parameters.Zoom;
      structEFD.width                 = parameters.PageSize.Width;
      structEFD.height                = parameters.PageSize.Height;
      structEFD.lpstrHelpFile         = UIUtils.Utilities.HelpFilePath;
      structEFD.nHelpTopicId          = 5104;

      // Reads the plot control's horizontal and vertical DPI; the Graphics is disposed right
      // after.
      using (Graphics graphics = parent.CreateGraphics ())
      {
        structEFD.dpix = graphics.DpiX;
        structEFD.dpiy = graphics.DpiY;
      }

      // A 1x1 pane grid is flagged as a single-pane plot and never gets the pane bit. Otherwise
      // the FileExportAllPanes bit is set when AllPanes is false, and after the dialog AllPanes is
      // set true only when that bit is clear.
      if (1 == parent.Panes.RowCount && 1 == parent.Panes.ColumnCount)
        structEFD.Flags |= (int) NativeMethods.ExportGraphicsFormatFlags.FileExportSinglePanePlot;
      else if (!parameters.AllPanes)
        structEFD.Flags |= (int) NativeMethods.ExportGraphicsFormatFlags.FileExportAllPanes;

      // Only FitPlotToPage sets a bit; full size leaves Flags as they are.
      switch (parameters.FitType)
      {
        case PrintPlotFitType.FitPlotToPage:        structEFD.Flags |= (int) NativeMethods.ExportGraphicsFormatFlags.FitPlotToPage;       break;
        case PrintPlotFitType.PrintPlotFullSize:    break;
      }

      // Any stored value other than "inches" or "cm" sets no unit bit, and no unit bit is saved
      // back as "pixels".
      string units = UIConfiguration.ExportGraphicsSizeUnits;
      if ("inches" == units)
        structEFD.Flags |= (int) NativeMethods.ExportGraphicsFormatFlags.SizeInches;
      else if ("cm" == units)
        structEFD.Flags |= (int)NativeMethods.ExportGraphicsFormatFlags.SizeCm;

      ///
      /// Call the native method to display the Bitmap/EMF Plot Dialog.
      ///
      bool result = NativeMethods.ShowExportGraphicsFileDialog(ref structEFD);
      // When the call returns false, nothing in parameters or UIConfiguration changes.
      if (result)
      {
        parameters.FilePath   = structEFD.lpstrFile;
        parameters.AllPanes   = 0 == (((int) NativeMethods.ExportGraphicsFormatFlags.FileExportAllPanes) & structEFD.Flags);
        parameters.FitType    = (((int) NativeMethods.ExportGraphicsFormatFlags.FitPlotToPage) & structEFD.Flags) != 0 ? PrintPlotFitType.FitPlotToPage : PrintPlotFitType.PrintPlotFullSize;
        parameters.Zoom       = structEFD.scale;
        parameters.PageSize   = new SizeF (structEFD.width, structEFD.height);

        // Index 0 means no filter was chosen and falls back to EMF; index k picks imgFormatList[k
        // - 1].
        if (0 < structEFD.nFilterIndex)
          parameters.ImageFormat = new ImageFormat (imgFormatList [structEFD.nFilterIndex - 1].FormatId);
        else
          parameters.ImageFormat = ImageFormat.Emf;

        // The extension is added only after the format is known, so a bare file name gets the
        // pattern of the chosen filter.
        if (imgFormats.ContainsKey (parameters.ImageFormat.Guid))
          parameters.FilePath = imgFormats [parameters.ImageFormat.Guid].SetExtension (parameters.FilePath);

        // The folder comes from the path as the dialog returned it; adding an extension does not
        // change the directory.
        UIConfiguration.ExportGraphicsLastFolder = Path.GetDirectoryName (structEFD.lpstrFile);
        // If both unit bits come back set, inches wins over cm.
        UIConfiguration.ExportGraphicsSizeUnits = ((int) NativeMethods.ExportGraphicsFormatFlags.SizeInches & structEFD.Flags) != 0 ? "inches" :
                                                  ((int) NativeMethods.ExportGraphicsFormatFlags.SizeCm & structEFD.Flags) != 0     ? "cm" :
                                                                                                                                            "pixels";
      }

      return result;
    }
  }
}
