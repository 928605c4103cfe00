using Infragistics.Win;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Grid
{
    /// <summary>
    /// The grid base's draw filter. It draws no element itself; derived grids' filters draw
    /// their color and check box columns.
    /// </summary>
    public partial class GridControlDrawFilterBase
    {
        /// <summary>
        /// Returns false, so each filtered element is drawn as usual.
        /// </summary>
        public virtual bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams)
        {
            return false;
        }
    }
}
