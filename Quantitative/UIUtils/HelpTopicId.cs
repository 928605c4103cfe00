namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
    /// <summary>
    /// Help topic IDs of dialogs in the program's help file.
    /// </summary>
    public static class HelpTopicId
    {
        public const int CustomRowFilterDialogBox = 5160;
    }
}
