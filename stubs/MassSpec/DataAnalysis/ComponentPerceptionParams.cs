// Stand-in for the MS data core's deconvolution (component perception) parameters.
namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// The chromatographic separation of the data, which sets the deconvolution defaults.
    /// </summary>
    public enum SeparationTechnique
    {
        GasLiquid,
        Liquid
    }

    /// <summary>
    /// Parameters of the deconvolution of chromatographic peaks into components.
    /// </summary>
    public class ComponentPerceptionParams
    {
        /// <summary>
        /// The defaults for gas chromatography.
        /// </summary>
        public ComponentPerceptionParams()
            : this(SeparationTechnique.GasLiquid)
        {
        }

        /// <summary>
        /// The defaults for the separation: unit mass windows for gas chromatography, 20 ppm and a
        /// wider peak window for liquid chromatography.
        /// </summary>
        public ComponentPerceptionParams(SeparationTechnique technique)
        {
            bool gc = technique == SeparationTechnique.GasLiquid;
            WindowSizeFactor = gc ? 1.0 : 2.0;
            MzDeltaUnits = gc ? MzDeltaUnits.AMU : MzDeltaUnits.Ppm;
            LeftMZDelta = gc ? 0.3 : 20;
            RightMZDelta = gc ? 0.7 : 20;
            SpectrumPeakThreshold = 5;
            EICSNRThreshold = 2;
            ModelShapePercentile = 50;
        }

        /// <summary>Width of the window around a peak, as a multiple of the peak width.</summary>
        public double WindowSizeFactor { get; set; }

        public double LeftMZDelta { get; set; }

        public double RightMZDelta { get; set; }

        public MzDeltaUnits MzDeltaUnits { get; set; }

        /// <summary>m/z values left out of the components; null for none.</summary>
        public double[] ExcludedMZs { get; set; }

        /// <summary>Smallest ion kept in a component spectrum, in percent of its base peak.</summary>
        public double SpectrumPeakThreshold { get; set; }

        public double EICSNRThreshold { get; set; }

        public bool UseLargestPeakShape { get; set; }

        /// <summary>Percentile of the ion peak shapes taken as the model shape.</summary>
        public double ModelShapePercentile { get; set; }
    }
}
