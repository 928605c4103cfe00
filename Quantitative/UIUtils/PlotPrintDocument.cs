/*
 * Prints a single plot control through a native print-graphics dialog and the standard
 * PrintDocument pipeline. The constructor turns the page settings' margins into default page
 * margins. ShowPrintDialog copies printer settings, zoom mode, scale, size and page ranges into a
 * native dialog structure and shows it. On Print or Apply it writes the user's choices back into
 * this document's PrinterSettings and into the PlotPageSettings given to the constructor. When
 * printing runs, OnPrintPage calls DrawPage, which reads zoom, scale and size from those shared
 * page settings to pick the plot rectangle, clip and transform before the plot draws itself.
 * Choices made in ShowPrintDialog reach the printed page only if it is called before Print.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Agilent.MassSpectrometry.DataAnalysis.Quantitative.CustomDialogs;
using Agilent.MassSpectrometry.GUI.Plot;
 
namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
    /// <summary>
    /// Used for printing a PlotControl using "Classic" Windows 2000 / Windows XP  print dialogs and printing codebase
    /// </summary>
    public class PlotPrintDocument : PrintDocument
    {
        /// <summary>
        /// The plot to print. Its window owns the dialog, its DrawingRectangle gives the on-screen
        /// size used by AdjustTo and FitToSheetWidth, and it draws itself in DrawPage.
        /// </summary>
        private PlotControl m_plot;
        /// <summary>
        /// Page settings held by reference. They are read for margins, zoom, scale and size, and
        /// overwritten when the dialog closes with Print or Apply, so the caller's object changes
        /// too.
        /// </summary>
        private PlotPageSettings m_pageSettings;
        /// <summary>
        /// Page ranges handed to the native dialog, 16 entries to start. After a page-number choice
        /// it is replaced by the array the dialog returns.
        /// </summary>
        private PRINTPAGERANGE[] m_pageRanges;
        /// <summary>
        /// Number of valid entries in m_pageRanges. It stays 0 until the dialog is accepted with
        /// page numbers selected.
        /// </summary>
        private int m_nPageRanges;

        public PlotPrintDocument(PlotControl plot,
                                 PrinterSettings printerSettings,
                                 PlotPageSettings pageSettings)
        {
            this.m_plot = plot;
            this.m_pageSettings = pageSettings;
            this.m_pageRanges = new PRINTPAGERANGE[16];
            this.PrinterSettings = printerSettings;

            // set the initial margin values for the printing
            this.DefaultPageSettings.Margins.Top = (int)Math.Round(this.m_pageSettings.MarginTop * 100f, MidpointRounding.AwayFromZero);
            // Like Top above, each margin is a page-setting value times 100, giving hundredths of
            // an inch, rounded half away from zero: 1.125 gives 112.5, which becomes 113.
            this.DefaultPageSettings.Margins.Left = (int)Math.Round(this.m_pageSettings.MarginLeft * 100f, MidpointRounding.AwayFromZero);
            this.DefaultPageSettings.Margins.Right = (int)Math.Round(this.m_pageSettings.MarginRight *100f, MidpointRounding.AwayFromZero);
            this.DefaultPageSettings.Margins.Bottom = (int)Math.Round(this.m_pageSettings.MarginBottom * 100f, MidpointRounding.AwayFromZero);
        }

        #region Public Properties
        public PlotControl PlotControl
        {
            get
            {
                return this.m_plot;
            }
        }
        public PlotPageSettings PageSettings
        {
            get
            {
                return this.m_pageSettings;
            }
        }
        /// <summary>
        /// Count of ranges from the last dialog accepted with page numbers chosen. PageFrom and
        /// PageTo are meant to be called with an index below it.
        /// </summary>
        public int PageRangeCount
        {
            get
            {
                return this.m_nPageRanges;
            }
        }
        /// <summary>
        /// Reads the first page of range i exactly as the native dialog filled it in.
        /// </summary>
        public int PageFrom(int i)
        {
            return (int)this.m_pageRanges[i].nPageFrom;
        }
        public int PageTo(int i)
        {
            return (int)this.m_pageRanges[i].nPageTo;
        }
        /// <summary>
        /// Page count passed to the dialog as nPages. A single plot reports one, and overrides can
        /// report more.
        /// </summary>
        public virtual int GetNumPages()
        {
            return 1;
        }
        #endregion

        /// <summary>
        /// Display a Classic print dialog to the user to set up printing attributes into the printer settings.
        /// </summary>
        /// <param name="isMetric">true to show dimensions in metric units, false for inches</param>
        /// <returns>The button the user closed the dialog with</returns>
        public PrintGraphicsDialogResult ShowPrintDialog(bool isMetric)
        {
            // Works on this document's own PrinterSettings, so the choices written back below also
            // govern later calls to Print.
            PrinterSettings printerSettings = this.PrinterSettings;  
            PRINTGRAPHICSDIALOG dlg = new PRINTGRAPHICSDIALOG();
            // Marshal.SizeOf gives the unmanaged size of the structure, which Win32 dialog
            // structures expect in lStructSize.
            dlg.lStructSize = Marshal.SizeOf(typeof(PRINTGRAPHICSDIALOG));
            try
            {
                dlg.hwndOwner = this.m_plot.Handle;

                // use metric or standard system for the print dialog
                if (!isMetric)
                {
                    dlg.Flags |= PrintGraphicsDialogFlags.PD_INCHES;
                }

                // set the scaling flags
                switch (this.m_pageSettings.Zoom)
                {
                    case PrintPlotZoomType.AdjustTo:
                        dlg.Flags |= PrintGraphicsDialogFlags.PD_ADJUSTTO;
                        break;
                    case PrintPlotZoomType.FitTo:
                        dlg.Flags |= PrintGraphicsDialogFlags.PD_FITTO;
                        break;
                    case PrintPlotZoomType.FitToSheet:
                        dlg.Flags |= PrintGraphicsDialogFlags.PD_FITTOSHEET;
                        break;
                    case PrintPlotZoomType.FitToSheetWidth:
                        dlg.Flags |= PrintGraphicsDialogFlags.PD_FITTOSHEETWIDTH;
                        break;
                    default: // do nothing
                        break;
                }

                // set the collate and print to file flags in the dialog structure
                if (printerSettings.Collate)
                {
                    dlg.Flags |= PrintGraphicsDialogFlags.PD_COLLATE;
                }
                if (printerSettings.PrintToFile)
                {
                    dlg.Flags |= PrintGraphicsDialogFlags.PD_PRINTTOFILE;
                }

                // The current print range becomes one dialog flag. Selection has no matching flag,
                // so no range flag is set for it.
                switch (printerSettings.PrintRange)
                {
                    case PrintRange.AllPages:
                        dlg.Flags |= PrintGraphicsDialogFlags.PD_ALLPAGES;
                        break;
                    case PrintRange.CurrentPage:
                        dlg.Flags |= PrintGraphicsDialogFlags.PD_CURRENTPAGE;
                        break;
                    case PrintRange.SomePages:
                        dlg.Flags |= PrintGraphicsDialogFlags.PD_PAGENUMS;
                        break;
                    case PrintRange.Selection:
                        break;
                }

                // set the flags based on the current document settings
                switch (m_pageSettings.Zoom)
                {
                    case PrintPlotZoomType.AdjustTo:
                        dlg.Flags |= PrintGraphicsDialogFlags.PD_ADJUSTTO;
                        break;
                    case PrintPlotZoomType.FitTo:
                        dlg.Flags |= PrintGraphicsDialogFlags.PD_FITTO;
                        break;
                    case PrintPlotZoomType.FitToSheet:
                        dlg.Flags |= PrintGraphicsDialogFlags.PD_FITTOSHEET;
                        break;
                    case PrintPlotZoomType.FitToSheetWidth:
                        dlg.Flags |= PrintGraphicsDialogFlags.PD_FITTOSHEETWIDTH;
                        break;
                    default:
                        break;
                }

                // copy other printing settings
                dlg.nCopies = printerSettings.Copies;
                // Copies, page count, scale and plot size go in. Width and height are converted by
                // ToDialogUnit for the unit that isMetric selects.
                dlg.nPages = GetNumPages();
                dlg.scale = m_pageSettings.Scale;
                dlg.width = PlotPageSettings.ToDialogUnit(m_pageSettings.Width, isMetric);
                dlg.height = PlotPageSettings.ToDialogUnit(m_pageSettings.Height, isMetric);
                // GetHdevmode and GetHdevnames return newly allocated global memory; the finally
                // block frees whatever handles the structure holds when the dialog returns.
                // Mono has no printer handles (NotImplementedException): the dialog goes without.
                try
                {
                    dlg.hDevMode = printerSettings.GetHdevmode();
                    dlg.hDevNames = printerSettings.GetHdevnames();
                }
                catch (NotImplementedException)
                {
                }
                // The dialog receives the ranges kept from the last accepted page-number choice,
                // or a count of 0 on first use.
                dlg.nPageRanges = m_nPageRanges;
                dlg.lpPageRanges = m_pageRanges;

                // dlg is passed by ref, so the flags, handles, scale, size and ranges the dialog
                // writes come back in the same structure and are read below.
                CustomDialogs.PrintGraphicsDialogResult ret = (CustomDialogs.PrintGraphicsDialogResult)NativeMethods.PrintGraphicsDialog(ref dlg);

                // Both Print and Apply commit the choices. Cancel or any other result leaves all
                // settings unchanged.
                if (CustomDialogs.PrintGraphicsDialogResult.IDOK == ret || CustomDialogs.PrintGraphicsDialogResult.IDAPPLY == ret)
                {
                    // A zero device-mode handle means no printer handles came back, so the printer
                    // selection is left as it was.
                    if (dlg.hDevMode != IntPtr.Zero)
                    {
                        printerSettings.SetHdevmode(dlg.hDevMode);
                        printerSettings.SetHdevnames(dlg.hDevNames);
                    }

                    // If several zoom bits are set, the first in this order wins: AdjustTo, FitTo,
                    // FitToSheet, FitToSheetWidth. If none is set, the zoom stays unchanged.
                    if ((dlg.Flags & PrintGraphicsDialogFlags.PD_ADJUSTTO) > 0)
                    {
                        m_pageSettings.Zoom = PrintPlotZoomType.AdjustTo;
                    }
                    else if ((dlg.Flags & PrintGraphicsDialogFlags.PD_FITTO) > 0)
                    {
                        m_pageSettings.Zoom = PrintPlotZoomType.FitTo;
                    }
                    else if ((dlg.Flags & PrintGraphicsDialogFlags.PD_FITTOSHEET) > 0)
                    {
                        m_pageSettings.Zoom = PrintPlotZoomType.FitToSheet;
                    }
                    else if ((dlg.Flags & PrintGraphicsDialogFlags.PD_FITTOSHEETWIDTH) > 0)
                    {
                        m_pageSettings.Zoom = PrintPlotZoomType.FitToSheetWidth;
                    }

                    // The print range follows the same first-match order. Ranges and their count
                    // are adopted only when page numbers were chosen, so other choices keep the
                    // previous ranges.
                    if ((dlg.Flags & PrintGraphicsDialogFlags.PD_ALLPAGES) > 0)
                    {
                        printerSettings.PrintRange = System.Drawing.Printing.PrintRange.AllPages;
                    }
                    else if ((dlg.Flags & PrintGraphicsDialogFlags.PD_CURRENTPAGE) > 0)
                    {
                        printerSettings.PrintRange = System.Drawing.Printing.PrintRange.CurrentPage;
                    }
                    else if ((dlg.Flags & PrintGraphicsDialogFlags.PD_PAGENUMS) > 0)
                    {
                        printerSettings.PrintRange = System.Drawing.Printing.PrintRange.SomePages;
                        m_nPageRanges = dlg.nPageRanges;
                        m_pageRanges = dlg.lpPageRanges;
                    }

                    // Scale and size are copied back on every commit. Size is converted from
                    // dialog units with the same isMetric flag used when sending it.
                    m_pageSettings.Scale = dlg.scale;
                    m_pageSettings.Width = PlotPageSettings.FromDialogUnit(dlg.width, isMetric);
                    m_pageSettings.Height = PlotPageSettings.FromDialogUnit(dlg.height, isMetric);
                }
                // Maps the CustomDialogs result, whose member names differ, to the return type.
                return CustomDialogs.PrintGraphicsDialogResult.IDOK == ret ? PrintGraphicsDialogResult.Print
                    : CustomDialogs.PrintGraphicsDialogResult.IDAPPLY == ret ? PrintGraphicsDialogResult.Apply
                    : CustomDialogs.PrintGraphicsDialogResult.IDCANCEL == ret ? PrintGraphicsDialogResult.Cancel : PrintGraphicsDialogResult.Error;
            }
            finally
            {
                // Runs on every exit, exceptions included. It frees the handles the structure
                // holds at the end, after any SetHdevmode and SetHdevnames calls above have read
                // them.
                if (dlg.hDevMode != IntPtr.Zero)
                    Marshal.FreeHGlobal(dlg.hDevMode);
                if (dlg.hDevNames != IntPtr.Zero)
                    Marshal.FreeHGlobal(dlg.hDevNames);
            }

        }

        /// <summary>
        /// Draws the plot once into the margin rectangle as cell (0, 0) and ends the job after that
        /// page, whatever print range was chosen.
        /// </summary>
        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            DrawPage(e.Graphics, e.MarginBounds, 0, 0);
            e.HasMorePages = false;
        }

        //
        // common method of drawing one plot "cell" of a multi-plot page
        protected void DrawPage(Graphics g, Rectangle pageRect, int row, int col)
        {
            // Picks the target rectangle and clip from the zoom mode in the shared page settings,
            // then lets the plot draw cell (row, col) into that rectangle. Afterwards it puts back
            // the caller's clip.
            Rectangle plotRect = Rectangle.Empty; // plot drawable area
            
            // set plot clipping
            Region originalClipRegion = g.Clip;
            // Only the region made here is disposed at the end. The original clip region is
            // restored but not disposed.
            Region plotDrawRegion = null;

            // adjust scaling to match the mode we're in
            switch (this.m_pageSettings.Zoom)
            {
                // Clips to the page in current coordinates, then builds a matrix that scales by
                // Scale, moves to the page corner and applies the existing transform last. With
                // Scale 0.5 and the page at (100, 100), plot point (200, 300) becomes (100, 150)
                // and then (200, 250).
                case PrintPlotZoomType.AdjustTo :
                    // just take the current drawing rectangle and apply a scale factor
                    plotDrawRegion = new Region(pageRect);
                    // Intersecting keeps drawing inside any clip the caller had already set on the
                    // Graphics.
                    plotDrawRegion.Intersect(originalClipRegion);
                    g.Clip = plotDrawRegion;

                    Matrix transScale = new Matrix();

                    transScale.Scale(this.m_pageSettings.Scale, this.m_pageSettings.Scale);
                    transScale.Translate(pageRect.Left, pageRect.Top, MatrixOrder.Append);
                    transScale.Multiply(g.Transform, MatrixOrder.Append);
                    g.Transform = transScale;

                    // The plot draws at its on-screen size; the matrix, not the rectangle, does
                    // the scaling.
                    plotRect = this.m_plot.DrawingRectangle; // fixed drawable size

                    break;

                // Places a rectangle of the set size at the margin corner. Width and Height times
                // 100 use the same units as the margins, so a Width of 2.5 gives 250, and anything
                // past the clip is cut off.
                case PrintPlotZoomType.FitTo :
                    plotRect.X = pageRect.Left; // just flush to the margin
                    plotRect.Y = pageRect.Top;
                    float fWidth = this.m_pageSettings.Width * 100f;
                    float fHeight = this.m_pageSettings.Height * 100f;
                    plotRect.Width = (int)Math.Round(fWidth);
                    plotRect.Height = (int)Math.Round(fHeight);
                    plotDrawRegion = new Region(plotRect);
                    plotDrawRegion.Intersect(originalClipRegion);
                    g.Clip = plotDrawRegion;
                    break;

                case PrintPlotZoomType.FitToSheet :
                    // The plot stretches to fill the whole margin rectangle.
                    plotRect = pageRect; // plot rectangle is entire page
                    plotDrawRegion = new Region(pageRect);
                    plotDrawRegion.Intersect(originalClipRegion);
                    g.Clip = plotDrawRegion;
                    break;

                // Width matches the margin rectangle and height keeps the on-screen aspect ratio:
                // a 400 by 300 plot on an 800-wide page gets 300 * 800 / 400 = 600.
                case PrintPlotZoomType.FitToSheetWidth :
                    // adjust the height to keep it the same as it was on the screen
                    Rectangle orig = this.m_plot.DrawingRectangle;
                    int wide = orig.Width;
                    plotRect = pageRect; 
                    // A zero-width plot would divide by zero, so its height is set to 0 instead.
                    if (wide == 0)
                    {
                        plotRect.Height = 0;
                    }
                    else
                    {
                        double newHeight = orig.Height * plotRect.Width / wide;
                        plotRect.Height = (int)Math.Round(newHeight);
                    }
                    // The clip is the whole page, so a scaled height taller than the page is cut
                    // off at the bottom margin.
                    plotDrawRegion = new Region(pageRect);
                    plotDrawRegion.Intersect(originalClipRegion);
                    g.Clip = plotDrawRegion;
                    break;

                // Any other zoom value leaves plotRect empty, the clip unchanged and
                // plotDrawRegion null.
                default : 
                break;
            }

            // Drawing happens under the clip and, for AdjustTo, the transform set above.
            this.m_plot.DrawPageTo(g, plotRect, row, col, false);

            // restore for next time
            g.Clip = originalClipRegion;
            if (plotDrawRegion != null)
            {
                plotDrawRegion.Dispose();
            }
        }
    }
}
