namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIScriptIF
{
    /// <summary>
    /// The state of the method being edited.
    /// </summary>
    public interface IEditMethodState
    {
        /// <summary>Whether the edited method has changes not saved or applied.</summary>
        bool IsDirty { get; }

        /// <summary>The file the method was loaded from or last saved to; null or empty if none.</summary>
        string MethodFilePathName { get; }

        /// <summary>Validates the edited method; returns its errors and warnings.</summary>
        IMethodValidationMessage[] ValidateMethod();
    }
}
