/*
 * Handler signature taking a sender and plain EventArgs without extra data.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis
{
    public delegate void CompoundListChangedEventHandler(object sender, EventArgs args);
}
