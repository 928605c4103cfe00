using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Grid
{
	/// <summary>
	/// The grid base's draw filter. It draws no element itself; derived grids' filters draw
	/// their color and check box columns.
	/// </summary>
	public class GridControlDrawFilterBase : IUIElementDrawFilter
	{
		/// <summary>
		/// Only group and band header elements are filtered, before their image background is
		/// drawn. All other elements draw normally.
		/// </summary>
		public virtual DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams)
		{
			if (drawParams.Element.GetContext(typeof(GroupHeader)) != null ||
				drawParams.Element.GetContext(typeof(BandHeader))  != null)
			{
				return DrawPhase.BeforeDrawImageBackground;
			}
			return DrawPhase.None;
		}

		/// <summary>
		/// Returns false, so each filtered element is drawn as usual.
		/// </summary>
		public virtual bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams)
		{
			return false;
		}
	}
}
