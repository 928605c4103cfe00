namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.CoreDataTypes
{
    /// <summary>
    /// A compound's spectrum as the data access returns it, handing out its arrays directly.
    /// </summary>
    public class QuantXYData : QuantMassSpectrum
    {
        public QuantXYData(double[] mz, double[] abundances, string title, ISpecDescription description)
            : base(mz, abundances, title, description)
        {
        }

        /// <summary>The m/z values: the array itself, or a copy.</summary>
        public double[] GetXArray(bool copy)
        {
            return copy ? (double[])XValues.Clone() : XValues;
        }

        /// <summary>The abundances as floats (always a new array).</summary>
        public float[] GetYArray(bool copy)
        {
            return ((IFXArrayStore)XYStore).GetYArray();
        }
    }
}
