using System;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis 
{
	/// <summary>
	/// The delegate for compound quantitation events
	/// </summary>
	public delegate void CompoundQuantitationEventHandler(object sender, EventArgs args);
}
