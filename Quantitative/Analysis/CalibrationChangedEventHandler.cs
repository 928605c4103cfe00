using System;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis 
{
	/// <summary>A delegate for <see cref="Batch"/><c>.CalibrationChanged</c> events.</summary>
	public delegate void CalibrationChangedEventHandler(object sender, EventArgs args);
}
