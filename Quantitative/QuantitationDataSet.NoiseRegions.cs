using System;
using System.Globalization;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public partial class QuantitationDataSet
    {
        public partial class TargetCompoundRow
        {
            /// <summary>
            /// The noise regions of the compound's signal-to-noise ratio, from its NoiseRegions
            /// column: retention time ranges in minutes written "start-end", separated by ';',
            /// for example "4.60-4.80;5.20-5.30". Empty when the column is empty.
            /// </summary>
            public DoubleRange[] ParseNoiseRegions()
            {
                if (IsNull("NoiseRegions"))
                {
                    return new DoubleRange[0];
                }
                string[] ranges = ((string)this["NoiseRegions"]).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                DoubleRange[] result = new DoubleRange[ranges.Length];
                for (int i = 0; i < ranges.Length; i++)
                {
                    string[] bounds = ranges[i].Split('-');
                    result[i] = new DoubleRange(double.Parse(bounds[0], CultureInfo.InvariantCulture),
                        double.Parse(bounds[1], CultureInfo.InvariantCulture));
                }
                return result;
            }
        }
    }
}
