/*
 * Lists four results a print-graphics dialog returns: error, print, cancel or apply.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
    public enum PrintGraphicsDialogResult { Error, Print, Cancel, Apply };
}
