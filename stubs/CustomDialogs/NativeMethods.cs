// Managed stand-in for the native custom dialogs DLL: its four dialogs, shown as ordinary
// WinForms dialogs behind the same calls and structures.
using System;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.CustomDialogs
{
    /// <summary>
    /// The custom dialogs: batch open/new/save-as, export file, export graphics, print graphics.
    /// </summary>
    public static class NativeMethods
    {
        // OPENBATCHDIALOG.Flags.
        public const int OFNX_BROWSEFORFILE = 0x1;
        public const int OFNX_JANUS_MODE = 0x2;
        /// <summary>Open an existing batch: the file must exist.</summary>
        public const int OFNX_CREATE_EXISTING = 0x4;
        /// <summary>Offer the read-only check box.</summary>
        public const int OFNX_QUANT_VIEW = 0x8;
        /// <summary>In and out: open read-only.</summary>
        public const int OFNX_QUANT_READONLY = 0x10;
        public const int OFNX_SAVEAS_CREATE = 0x20;
        public const int OFNX_NEW_BATCH = 0x40;
        /// <summary>Offer the audit trail check box.</summary>
        public const int OFNX_AUDIT_TRAIL = 0x80;
        /// <summary>In and out: the batch has an audit trail.</summary>
        public const int OFNX_USE_AUDIT_TRAIL = 0x100;
        /// <summary>The audit trail check box cannot be changed.</summary>
        public const int OFNX_AUDIT_TRAIL_DISABLE = 0x200;

        /// <summary>
        /// EXPORTGRAPHICSFILEDIALOG.Flags. FileExportAllPanes set means the current pane only,
        /// as the caller reads it back.
        /// </summary>
        [Flags]
        public enum ExportGraphicsFormatFlags
        {
            FileExportSinglePanePlot = 0x1,
            FileExportAllPanes = 0x2,
            FitPlotToPage = 0x4,
            SizeInches = 0x8,
            SizeCm = 0x10,
        }

        /// <summary>
        /// Shows the batch dialog: a file box with a browse button, the details of the chosen
        /// batch from <c>lpfnGetBatchFileInfo</c>, and the read-only and audit trail check boxes
        /// the flags ask for. True when accepted, with the full path in lpstrFile.
        /// </summary>
        public static bool ShowOpenBatchDialog(ref OPENBATCHDIALOG obd)
        {
            OPENBATCHDIALOG d = obd;
            bool open = 0 != (d.Flags & OFNX_CREATE_EXISTING);
            // The program writes XML batches only: the save modes offer and add the last batch
            // file extension (the XML one) whatever the caller's filter names.
            string xml = (d.lpstrBatchFileExtensions ?? string.Empty).Split('|').Last();
            string filter = TrimFilter(open || xml.Length == 0 ? d.lpstrFilter : "Batch Files (*." + xml + ")|*." + xml);
            using (DialogForm form = new DialogForm(d.lpstrTitle))
            {
                TextBox file = new TextBox();
                Button browse = new Button();
                browse.Text = "Browse...";
                browse.Name = "Browse";
                form.AddRow("File:", file, browse);
                Label info = form.AddRow("Batch:", new Label());
                info.AutoSize = true;
                CheckBox readOnly = new CheckBox();
                if (0 != (d.Flags & OFNX_QUANT_VIEW))
                {
                    readOnly.Checked = 0 != (d.Flags & OFNX_QUANT_READONLY);
                    form.AddRow("Read only:", readOnly);
                }
                CheckBox auditTrail = new CheckBox();
                if (0 != (d.Flags & OFNX_AUDIT_TRAIL))
                {
                    auditTrail.Checked = 0 != (d.Flags & OFNX_USE_AUDIT_TRAIL);
                    auditTrail.Enabled = 0 == (d.Flags & OFNX_AUDIT_TRAIL_DISABLE);
                    form.AddRow("Audit trail:", auditTrail);
                }
                form.AddButton("Cancel", DialogResult.Cancel);
                form.AddButton("OK", DialogResult.OK);

                browse.Click += delegate
                {
                    using (FileDialog fd = open ? (FileDialog)new OpenFileDialog() : new SaveFileDialog { OverwritePrompt = false })
                    {
                        fd.Filter = filter;
                        fd.InitialDirectory = d.lpstrInitialDir;
                        if (DialogResult.OK == fd.ShowDialog(form))
                        {
                            file.Text = fd.FileName;
                        }
                    }
                };
                file.TextChanged += delegate
                {
                    string path = DialogForm.Resolve(file.Text, d.lpstrInitialDir);
                    BATCHFILEINFO bfi = new BATCHFILEINFO();
                    bfi.BatchFile = path;
                    if (!File.Exists(path))
                    {
                        info.Text = string.Empty;
                    }
                    else if (null != d.lpfnGetBatchFileInfo && d.lpfnGetBatchFileInfo(ref bfi))
                    {
                        info.Text = string.Format(CultureInfo.CurrentCulture,
                            "Analyst: {0}\nAnalyzed: {1}\nLast saved: {2}\nSize: {3} bytes\nData version: {4}\nAudit trail: {5}",
                            bfi.Analyst, FormatDate(bfi.DateAnalyzed), FormatDate(bfi.DateLastSaved),
                            bfi.Size, bfi.DataVersion, bfi.AuditTrail ? "yes" : "no");
                    }
                    else
                    {
                        info.Text = "Not a batch file.";
                    }
                };
                form.Accept = delegate
                {
                    if (string.IsNullOrWhiteSpace(file.Text))
                    {
                        return false;
                    }
                    string path = DialogForm.Resolve(file.Text, d.lpstrInitialDir);
                    if (open)
                    {
                        if (!File.Exists(path))
                        {
                            MessageBox.Show(form, path + "\nThe file does not exist.", form.Text);
                            return false;
                        }
                    }
                    else
                    {
                        path = AddExtension(path, d.lpstrBatchFileExtensions, filter);
                        if (File.Exists(path) && DialogResult.Yes != MessageBox.Show(form,
                            path + "\nThe file exists. Replace it?", form.Text, MessageBoxButtons.YesNo))
                        {
                            return false;
                        }
                    }
                    d.lpstrFile = path;
                    return true;
                };
                file.Text = d.lpstrFile;
                if (DialogResult.OK != form.ShowDialog(d.hwndOwner))
                {
                    return false;
                }
                d.Flags = SetFlag(d.Flags, OFNX_QUANT_READONLY, readOnly.Checked);
                d.Flags = SetFlag(d.Flags, OFNX_USE_AUDIT_TRAIL, auditTrail.Checked);
            }
            obd = d;
            return true;
        }

        /// <summary>
        /// Shows an open (fOpenFile) or save file dialog with the "|"-separated filter; writes
        /// back lpstrFile and nFilterIndex.
        /// </summary>
        public static bool ExportFileDialog(ref EXPORTFILEDIALOG efd)
        {
            using (FileDialog fd = efd.fOpenFile ? (FileDialog)new OpenFileDialog() : new SaveFileDialog())
            {
                fd.Title = efd.lpstrTitle;
                fd.InitialDirectory = efd.lpstrInitialDir;
                fd.Filter = TrimFilter(efd.lpstrFilter);
                fd.FilterIndex = Math.Max(1, efd.nFilterIndex);
                fd.FileName = efd.lpstrFile;
                Control owner = Control.FromHandle(efd.hwndOwner);
                if (DialogResult.OK != (null == owner ? fd.ShowDialog() : fd.ShowDialog(owner)))
                {
                    return false;
                }
                efd.lpstrFile = fd.FileName;
                efd.nFilterIndex = fd.FilterIndex;
            }
            return true;
        }

        /// <summary>
        /// Shows the export graphics dialog: file, format (the filter entries), size units,
        /// width, height, scale, all panes and fit to page.
        /// </summary>
        public static bool ShowExportGraphicsFileDialog(ref EXPORTGRAPHICSFILEDIALOG egd)
        {
            EXPORTGRAPHICSFILEDIALOG d = egd;
            string filter = TrimFilter(d.lpstrFilter);
            string[] parts = filter.Split('|');
            using (DialogForm form = new DialogForm(d.lpstrTitle))
            {
                TextBox file = new TextBox();
                file.Text = d.lpstrFile;
                Button browse = new Button();
                browse.Text = "Browse...";
                browse.Name = "Browse";
                form.AddRow("File:", file, browse);
                ComboBox format = form.AddRow("Format:", new ComboBox());
                format.DropDownStyle = ComboBoxStyle.DropDownList;
                for (int i = 0; i + 1 < parts.Length; i += 2)
                {
                    format.Items.Add(parts[i]);
                }
                format.SelectedIndex = Math.Min(Math.Max(d.nFilterIndex, 1), format.Items.Count) - 1;
                ComboBox units = form.AddRow("Units:", new ComboBox());
                units.DropDownStyle = ComboBoxStyle.DropDownList;
                units.Items.AddRange(new object[] { "pixels", "inches", "cm" });
                units.SelectedIndex = 0 != (d.Flags & (int)ExportGraphicsFormatFlags.SizeInches) ? 1
                    : 0 != (d.Flags & (int)ExportGraphicsFormatFlags.SizeCm) ? 2 : 0;
                NumericUpDown width = form.AddRow("Width:", NewNumber(d.width / UnitFactor(units.SelectedIndex, d.dpix)));
                NumericUpDown height = form.AddRow("Height:", NewNumber(d.height / UnitFactor(units.SelectedIndex, d.dpiy)));
                NumericUpDown scale = form.AddRow("Scale:", NewNumber(d.scale));
                CheckBox allPanes = form.AddRow("All panes:", new CheckBox());
                allPanes.Checked = 0 == (d.Flags & (int)ExportGraphicsFormatFlags.FileExportAllPanes);
                allPanes.Enabled = 0 == (d.Flags & (int)ExportGraphicsFormatFlags.FileExportSinglePanePlot);
                CheckBox fit = form.AddRow("Fit plot to page:", new CheckBox());
                fit.Checked = 0 != (d.Flags & (int)ExportGraphicsFormatFlags.FitPlotToPage);
                form.AddButton("Cancel", DialogResult.Cancel);
                form.AddButton("OK", DialogResult.OK);

                int shownUnits = units.SelectedIndex;
                units.SelectedIndexChanged += delegate
                {
                    width.Value = ToNumber((float)width.Value * UnitFactor(shownUnits, d.dpix) / UnitFactor(units.SelectedIndex, d.dpix));
                    height.Value = ToNumber((float)height.Value * UnitFactor(shownUnits, d.dpiy) / UnitFactor(units.SelectedIndex, d.dpiy));
                    shownUnits = units.SelectedIndex;
                };
                browse.Click += delegate
                {
                    using (SaveFileDialog fd = new SaveFileDialog())
                    {
                        fd.Filter = filter;
                        fd.FilterIndex = format.SelectedIndex + 1;
                        fd.InitialDirectory = d.lpstrInitialDir;
                        if (DialogResult.OK == fd.ShowDialog(form))
                        {
                            file.Text = fd.FileName;
                            format.SelectedIndex = fd.FilterIndex - 1;
                        }
                    }
                };
                form.Accept = delegate
                {
                    return !string.IsNullOrWhiteSpace(file.Text);
                };
                if (DialogResult.OK != form.ShowDialog(d.hwndOwner))
                {
                    return false;
                }
                d.lpstrFile = DialogForm.Resolve(file.Text, d.lpstrInitialDir);
                d.nFilterIndex = format.SelectedIndex + 1;
                d.width = (float)width.Value * UnitFactor(units.SelectedIndex, d.dpix);
                d.height = (float)height.Value * UnitFactor(units.SelectedIndex, d.dpiy);
                d.scale = (float)scale.Value;
                d.Flags = SetFlag(d.Flags, (int)ExportGraphicsFormatFlags.FileExportAllPanes, !allPanes.Checked);
                d.Flags = SetFlag(d.Flags, (int)ExportGraphicsFormatFlags.FitPlotToPage, fit.Checked);
                d.Flags = SetFlag(d.Flags, (int)ExportGraphicsFormatFlags.SizeInches, 1 == units.SelectedIndex);
                d.Flags = SetFlag(d.Flags, (int)ExportGraphicsFormatFlags.SizeCm, 2 == units.SelectedIndex);
            }
            egd = d;
            return true;
        }

        /// <summary>
        /// Shows the print graphics dialog: printer (a print dialog, where printer handles are
        /// given), copies, pages, collate, print to file, size mode, scale, width and height.
        /// Returns a <see cref="PrintGraphicsDialogResult"/> value: Print = IDOK, Apply = IDAPPLY,
        /// Cancel = IDCANCEL.
        /// </summary>
        public static int PrintGraphicsDialog(ref PRINTGRAPHICSDIALOG pgd)
        {
            PRINTGRAPHICSDIALOG d = pgd;
            PrinterSettings printer = null;
            if (IntPtr.Zero != d.hDevMode && IntPtr.Zero != d.hDevNames)
            {
                printer = new PrinterSettings();
                printer.SetHdevnames(d.hDevNames);
                printer.SetHdevmode(d.hDevMode);
            }
            string unit = 0 != (d.Flags & PrintGraphicsDialogFlags.PD_INCHES) ? "in" : "cm";
            DialogResult result;
            using (DialogForm form = new DialogForm("Print"))
            {
                Button printerButton = new Button();
                printerButton.Text = "Printer...";
                printerButton.Name = "Choose printer";
                printerButton.Enabled = null != printer;
                Label printerName = form.AddRow("Printer:", new Label(), printerButton);
                printerName.AutoSize = true;
                printerName.Text = null == printer ? string.Empty : printer.PrinterName;
                NumericUpDown copies = form.AddRow("Copies:", NewNumber(Math.Max(1, d.nCopies)));
                copies.DecimalPlaces = 0;
                copies.Minimum = 1;
                TextBox pageList = new TextBox();
                pageList.Name = "Page ranges";
                StringBuilder ranges = new StringBuilder();
                for (int i = 0; i < d.nPageRanges; i++)
                {
                    ranges.AppendFormat(CultureInfo.InvariantCulture, "{0}{1}-{2}",
                        0 == i ? string.Empty : ",", d.lpPageRanges[i].nPageFrom, d.lpPageRanges[i].nPageTo);
                }
                pageList.Text = ranges.ToString();
                ComboBox pages = form.AddRow("Pages:", new ComboBox(), pageList);
                pages.DropDownStyle = ComboBoxStyle.DropDownList;
                pages.Items.AddRange(new object[] { "All pages", "Current page", "Pages" });
                pages.SelectedIndex = 0 != (d.Flags & PrintGraphicsDialogFlags.PD_CURRENTPAGE) ? 1
                    : 0 != (d.Flags & PrintGraphicsDialogFlags.PD_PAGENUMS) ? 2 : 0;
                CheckBox collate = form.AddRow("Collate:", new CheckBox());
                collate.Checked = 0 != (d.Flags & PrintGraphicsDialogFlags.PD_COLLATE);
                CheckBox toFile = form.AddRow("Print to file:", new CheckBox());
                toFile.Checked = 0 != (d.Flags & PrintGraphicsDialogFlags.PD_PRINTTOFILE);
                ComboBox size = form.AddRow("Size:", new ComboBox());
                size.DropDownStyle = ComboBoxStyle.DropDownList;
                size.Items.AddRange(new object[] { "Adjust to scale", "Fit to width and height", "Fit to sheet", "Fit to sheet width" });
                PrintGraphicsDialogFlags[] sizeFlags = new PrintGraphicsDialogFlags[] {
                    PrintGraphicsDialogFlags.PD_ADJUSTTO, PrintGraphicsDialogFlags.PD_FITTO,
                    PrintGraphicsDialogFlags.PD_FITTOSHEET, PrintGraphicsDialogFlags.PD_FITTOSHEETWIDTH };
                size.SelectedIndex = Math.Max(0, Array.FindIndex(sizeFlags, f => 0 != (d.Flags & f)));
                NumericUpDown scale = form.AddRow("Scale:", NewNumber(d.scale));
                NumericUpDown width = form.AddRow("Width (" + unit + "):", NewNumber(d.width));
                NumericUpDown height = form.AddRow("Height (" + unit + "):", NewNumber(d.height));
                form.AddButton("Cancel", DialogResult.Cancel);
                form.AddButton("Apply", DialogResult.Yes);
                form.AddButton("Print", DialogResult.OK);

                printerButton.Click += delegate
                {
                    using (PrintDialog pd = new PrintDialog())
                    {
                        pd.PrinterSettings = printer;
                        pd.UseEXDialog = true;
                        if (DialogResult.OK == pd.ShowDialog(form))
                        {
                            printerName.Text = printer.PrinterName;
                            copies.Value = Math.Max(1, (int)printer.Copies);
                            collate.Checked = printer.Collate;
                        }
                    }
                };
                PRINTPAGERANGE[] parsed = null;
                form.Accept = delegate
                {
                    if (2 != pages.SelectedIndex)
                    {
                        return true;
                    }
                    parsed = ParsePageRanges(pageList.Text, d.nPages);
                    if (null == parsed)
                    {
                        MessageBox.Show(form, "Enter pages as 1-3,5 within 1 to " + d.nPages + ".", form.Text);
                    }
                    return null != parsed;
                };
                result = form.ShowDialog(d.hwndOwner);
                if (DialogResult.Cancel == result)
                {
                    return (int)PrintGraphicsDialogResult.IDCANCEL;
                }
                d.Flags &= PrintGraphicsDialogFlags.PD_INCHES;
                d.Flags |= sizeFlags[size.SelectedIndex];
                d.Flags |= new PrintGraphicsDialogFlags[] { PrintGraphicsDialogFlags.PD_ALLPAGES,
                    PrintGraphicsDialogFlags.PD_CURRENTPAGE, PrintGraphicsDialogFlags.PD_PAGENUMS }[pages.SelectedIndex];
                if (collate.Checked)
                {
                    d.Flags |= PrintGraphicsDialogFlags.PD_COLLATE;
                }
                if (toFile.Checked)
                {
                    d.Flags |= PrintGraphicsDialogFlags.PD_PRINTTOFILE;
                }
                if (null != parsed)
                {
                    d.nPageRanges = parsed.Length;
                    d.lpPageRanges = parsed;
                }
                d.nCopies = (int)copies.Value;
                d.scale = (float)scale.Value;
                d.width = (float)width.Value;
                d.height = (float)height.Value;
                if (null != printer)
                {
                    // Copies, collate and print to file travel back in the printer handles.
                    printer.Copies = (short)d.nCopies;
                    printer.Collate = collate.Checked;
                    printer.PrintToFile = toFile.Checked;
                    Marshal.FreeHGlobal(d.hDevMode);
                    Marshal.FreeHGlobal(d.hDevNames);
                    d.hDevMode = printer.GetHdevmode();
                    d.hDevNames = printer.GetHdevnames();
                }
            }
            pgd = d;
            return (int)(DialogResult.OK == result ? PrintGraphicsDialogResult.IDOK : PrintGraphicsDialogResult.IDAPPLY);
        }

        private static PRINTPAGERANGE[] ParsePageRanges(string text, int pageCount)
        {
            string[] items = text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (0 == items.Length)
            {
                return null;
            }
            PRINTPAGERANGE[] ranges = new PRINTPAGERANGE[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                string[] ends = items[i].Split('-');
                if (ends.Length > 2
                    || !int.TryParse(ends[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out ranges[i].nPageFrom)
                    || !int.TryParse(ends[ends.Length - 1], NumberStyles.Integer, CultureInfo.InvariantCulture, out ranges[i].nPageTo)
                    || ranges[i].nPageFrom < 1 || ranges[i].nPageTo < ranges[i].nPageFrom
                    || (pageCount > 0 && ranges[i].nPageTo > pageCount))
                {
                    return null;
                }
            }
            return ranges;
        }

        private static string TrimFilter(string filter)
        {
            return (filter ?? string.Empty).TrimEnd('|');
        }

        private static string AddExtension(string path, string extensions, string filter)
        {
            foreach (string extension in (extensions ?? string.Empty).Split(new string[] { FileDialogConstants.SingleFilter }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (path.EndsWith("." + extension, StringComparison.OrdinalIgnoreCase))
                {
                    return path;
                }
            }
            // Else the first pattern of the filter, "Description|*.ext;...", gives the extension.
            string[] parts = filter.Split('|');
            string pattern = parts.Length > 1 ? parts[1].Split(';')[0] : string.Empty;
            return pattern.StartsWith("*.") ? path + pattern.Substring(1) : path;
        }

        private static int SetFlag(int flags, int flag, bool on)
        {
            return on ? flags | flag : flags & ~flag;
        }

        private static string FormatDate(double oleDate)
        {
            return 0 == oleDate ? string.Empty : DateTime.FromOADate(oleDate).ToString(CultureInfo.CurrentCulture);
        }

        private static float UnitFactor(int units, float dpi)
        {
            return 1 == units ? dpi : 2 == units ? dpi / 2.54f : 1f;
        }

        private static NumericUpDown NewNumber(float value)
        {
            NumericUpDown number = new NumericUpDown();
            number.DecimalPlaces = 2;
            number.Maximum = 100000;
            number.Value = ToNumber(value);
            return number;
        }

        private static decimal ToNumber(float value)
        {
            return Math.Min(100000m, Math.Max(0m, (decimal)value));
        }
    }
}
