using System;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis 
{
	/// <summary>
	/// The delegate for the DeletedSample event
	/// </summary>
	public delegate void SampleDeletedEventHandler(object sender, EventArgs args);
}
