namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIScriptIF
{
    /// <summary>
    /// The pane that lists the validation messages of the edited method.
    /// </summary>
    public interface IMethodErrorListPane
    {
        /// <summary>Whether the pane is shown.</summary>
        bool Visible { get; set; }

        /// <summary>Validates the edited method and lists its messages; with false, clears the list.</summary>
        void ValidateMethod(bool validate);
    }
}
