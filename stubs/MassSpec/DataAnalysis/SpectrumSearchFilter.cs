// Stand-in for the MS data core's library search filter.
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Which library spectra a search may match: scan mode and polarity, and for MS/MS the
    /// precursor m/z and collision energy ranges. A spectrum that lacks a value passes that test.
    /// RetentionTime is carried for retention-time scoring, which the stand-in search leaves out.
    /// </summary>
    public class SpectrumSearchFilter
    {
        public MSScanType ScanMode { get; set; }

        public IonPolarity Polarity { get; set; }

        public MinMaxRange SelectedMzRange { get; set; }

        public MinMaxRange CollisionEnergyRange { get; set; }

        public double? RetentionTime { get; set; }

        /// <summary>
        /// MSMS for the tandem scan types (product ion, precursor ion, neutral loss, multiple
        /// reaction); MS otherwise.
        /// </summary>
        public static MSLevel GetMSLevel(MSScanType scanType)
        {
            switch (scanType)
            {
                case MSScanType.ProductIon:
                case MSScanType.PrecursorIon:
                case MSScanType.NeutralLoss:
                case MSScanType.MultipleReaction:
                    return MSLevel.MSMS;
                default:
                    return MSLevel.MS;
            }
        }

        /// <summary>
        /// Whether the library spectrum passes the filter.
        /// </summary>
        public bool Matches(LibraryDataSet.SpectrumRow row)
        {
            MSScanType scanType;
            IonPolarity polarity;
            if (!row.IsScanTypeNull() && Enum.TryParse(row.ScanType, true, out scanType) && scanType != ScanMode)
            {
                return false;
            }
            if (!row.IsIonPolarityNull() && Enum.TryParse(row.IonPolarity, true, out polarity) && polarity != Polarity)
            {
                return false;
            }
            if (SelectedMzRange != null && !row.IsSelectedMZNull() && !SelectedMzRange.Contains(row.SelectedMZ))
            {
                return false;
            }
            return CollisionEnergyRange == null || row.IsCollisionEnergyNull() || CollisionEnergyRange.Contains(row.CollisionEnergy);
        }
    }
}
