/*
 * Names the three modes a batch file dialog runs in: open, save-as or new.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs
{
    public enum BatchFileDialogMode
    {
        Open,
        SaveAs,
        New
    }
}
