using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing.Printing;
using System.Reflection;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;

namespace QuantExample
{
    /// <summary>
    /// Mono knows printers only through a CUPS server, and without one every page setting throws
    /// InvalidPrinterException, so nothing can even be previewed. Where there is no printer this
    /// registers a default printer named "Preview" with Mono's printing services, with the settings
    /// Mono reads of a printer (Letter and A4 paper, one tray, 300 dpi): print previews work, and
    /// prints go to a PostScript file (Mono's "Print to file"); CUPS, which Mono hands other prints
    /// to, does not know the printer.
    /// </summary>
    public static class PreviewPrinter
    {
        public const string Name = "Preview";

        private const BindingFlags Internals = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

        public static void RegisterWhereNoPrinter()
        {
            Assembly drawing = typeof(PrinterSettings).Assembly;
            Type services = drawing.GetType("System.Drawing.Printing.PrintingServicesUnix");
            if (services == null || PrinterSettings.InstalledPrinters.Count > 0)
            {
                return;
            }
            // Made while no printer is known, so nothing is asked of CUPS.
            PrinterSettings settings = new PrinterSettings();
            Set(settings, "paper_sizes", new PrinterSettings.PaperSizeCollection(new PaperSize[] {
                new PaperSize("Letter", 850, 1100), new PaperSize("A4", 827, 1169) }));
            Set(settings, "paper_sources", new PrinterSettings.PaperSourceCollection(new PaperSource[] {
                new PaperSource { SourceName = "Automatic", RawKind = (int)PaperSourceKind.AutomaticFeed } }));
            Set(settings, "printer_resolutions", new PrinterSettings.PrinterResolutionCollection(new PrinterResolution[] {
                new PrinterResolution { Kind = PrinterResolutionKind.Custom, X = 300, Y = 300 } }));
            Set(settings, "printer_capabilities", new NameValueCollection());
            Set(settings, "maximum_copies", 99);
            Set(settings, "landscape_angle", 90);
            Set(settings, "supports_color", true);
            object printer = Activator.CreateInstance(drawing.GetType("System.Drawing.Printing.SysPrn+Printer"), Internals,
                null, new object[] { string.Empty, string.Empty, string.Empty, Name }, null);
            printer.GetType().GetField("Settings").SetValue(printer, settings);
            services.GetField("installed_printers", Internals).SetValue(null, new Printers(printer));
            services.GetField("default_printer", Internals).SetValue(null, Name);
            // The shared settings may have been made before, with no printer.
            PrintUtils.PrinterSettings.PrinterName = Name;
        }

        private static void Set(PrinterSettings settings, string field, object value)
        {
            typeof(PrinterSettings).GetField(field, Internals).SetValue(settings, value);
        }

        /// <summary>
        /// Mono's table of printers, which it clears and fills from CUPS whenever the printers are
        /// listed: the stand-in printer stays in it.
        /// </summary>
        private sealed class Printers : Hashtable
        {
            private readonly object m_printer;

            public Printers(object printer)
            {
                m_printer = printer;
                Clear();
            }

            public override void Clear()
            {
                base.Clear();
                this[Name] = m_printer;
            }
        }
    }
}
