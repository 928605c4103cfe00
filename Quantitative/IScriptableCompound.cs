using System;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Script hooks of a compound, called at each processing step, and the rules deciding which
    /// errors are ignored. An implementation named in the settings (see ComponentManager)
    /// replaces the compound's own hooks and rules.
    /// </summary>
    public interface IScriptableCompound
    {
        void _OnCompoundIntegrationStarting(QuantitationDataSet.TargetCompoundRow compoundRow);

        void _OnCompoundIntegrated(QuantitationDataSet.TargetCompoundRow compoundRow);

        void _OnCompoundCalibrationStarting(QuantitationDataSet.TargetCompoundRow compoundRow, bool average);

        void _OnCompoundCalibrated(QuantitationDataSet.TargetCompoundRow compoundRow, bool average);

        void _OnCompoundQuantitationStarting(QuantitationDataSet.TargetCompoundRow compoundRow);

        void _OnCompoundQuantitated(QuantitationDataSet.TargetCompoundRow compoundRow);

        void _OnCompoundQuantitationFailed(QuantitationDataSet.TargetCompoundRow compoundRow);

        /// <summary>True to keep the compound's quantitation error out of its message.</summary>
        bool _IgnoreQuantitationErrors(QuantitationDataSet.TargetCompoundRow compoundRow, bool manuallyIntegrated);

        /// <summary>True to treat a missing peak as a successful quantitation.</summary>
        bool _IgnorePeakNotFoundException(QuantitationDataSet.TargetCompoundRow compoundRow, ApplicationException e, bool manuallyIntegrated);
    }
}
