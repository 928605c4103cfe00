// Stand-in for the MS data core's acquisition enums (IonPolarity, IonizationMode, MSScanType,
// MSScanTypes, MSLevel, ChromatographyType).
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Polarity of the detected ions.
    /// </summary>
    public enum IonPolarity
    {
        Positive,
        Negative
    }

    /// <summary>
    /// How the ions were made.
    /// </summary>
    public enum IonizationMode
    {
        Unspecified,
        EI,
        CI,
        ESI,
        APCI
    }

    /// <summary>
    /// The scan type of one spectrum.
    /// </summary>
    public enum MSScanType
    {
        Unspecified,
        Scan,
        SelectedIon,
        HighResolutionScan,
        ProductIon,
        PrecursorIon,
        NeutralLoss,
        MultipleReaction
    }

    /// <summary>
    /// The scan types present in a data file.
    /// </summary>
    [Flags]
    public enum MSScanTypes
    {
        None = 0,
        MSScan = 1,
        SelectedIon = 2,
        HighResolutionScan = 4,
        ProductIon = 8,
        PrecursorIon = 16,
        NeutralLoss = 32,
        MultipleReaction = 64
    }

    /// <summary>
    /// Single-stage (MS) or tandem (MS/MS) acquisition.
    /// </summary>
    public enum MSLevel
    {
        MS,
        MSMS
    }

    /// <summary>
    /// The separation before the mass spectrometer.
    /// </summary>
    public enum ChromatographyType
    {
        Unspecified,
        GC,
        LC
    }
}
