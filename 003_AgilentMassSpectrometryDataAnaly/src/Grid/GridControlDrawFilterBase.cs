using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Grid
{
	public partial class GridControlDrawFilterBase : IUIElementDrawFilter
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
	}
}
