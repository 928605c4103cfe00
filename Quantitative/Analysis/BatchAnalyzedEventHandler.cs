using System;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis 
{
	/// <summary>
	/// The delegate for the AfterBatchAnalyzed event
	/// </summary>
	public delegate void BatchAnalyzedEventHandler(object sender, EventArgs args);
}
