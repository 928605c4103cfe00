using System;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis 
{
	/// <summary>
	/// The delegate for the various event
	/// </summary>
	public delegate void ManualIntegrationEventHandler(object sender, EventArgs args);
}
