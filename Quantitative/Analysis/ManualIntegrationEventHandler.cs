/*
 * Declares the delegate type for the manual-integration changed and cleared events on a measured
 * ion.
 */
using System;
namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis
{
	public delegate void ManualIntegrationEventHandler(object sender, EventArgs e);
}
