using System;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis 
{
	/// <summary>
	/// The delegate for the SampleRowSkippedEvent
	/// </summary>
	public delegate void SampleRowSkippedEventHandler(object sender, EventArgs args);
}
