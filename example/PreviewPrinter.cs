using System;
using System.Collections;
using System.Drawing.Printing;
using System.Reflection;

namespace QuantExample
{
    /// <summary>
    /// Mono knows printers only through a CUPS server, and without one every page setting throws
    /// InvalidPrinterException, so nothing can even be previewed. Where there is no printer this
    /// registers a default printer named "Preview" with Mono's printing services: print preview then
    /// works; printing to it fails.
    /// </summary>
    public static class PreviewPrinter
    {
        public const string Name = "Preview";

        public static void RegisterWhereNoPrinter()
        {
            Assembly drawing = typeof(PrinterSettings).Assembly;
            Type services = drawing.GetType("System.Drawing.Printing.PrintingServicesUnix");
            if (services == null || PrinterSettings.InstalledPrinters.Count > 0)
            {
                return;
            }
            BindingFlags internals = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
            object printer = Activator.CreateInstance(drawing.GetType("System.Drawing.Printing.SysPrn+Printer"), internals,
                null, new object[] { string.Empty, string.Empty, string.Empty, Name }, null);
            ((Hashtable)services.GetField("installed_printers", internals).GetValue(null))[Name] = printer;
            services.GetField("default_printer", internals).SetValue(null, Name);
        }
    }
}
