// Stand-in for the MS data core's compound identification parameters.
namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Rules that turn library hits of components into identified compounds. Scores are in
    /// percent, the retention time tolerance in minutes.
    /// </summary>
    public class CompoundIdentificationParams
    {
        public CompoundIdentificationParams()
        {
            MaxCompoundsPerComponent = 1;
            MinIonsRequiredForSearch = 3;
            MaxHitGroupLength = 5;
            MinMatchScore = 70;
            MaxRelativeScoreDrop = 10;
            RTMatchTolerance = 0.1;
        }

        public int MaxCompoundsPerComponent { get; set; }

        public int MinIonsRequiredForSearch { get; set; }

        public int MaxHitGroupLength { get; set; }

        public double MinMatchScore { get; set; }

        public double MaxRelativeScoreDrop { get; set; }

        public double RTMatchTolerance { get; set; }
    }
}
