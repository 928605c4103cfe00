using System;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Progress of an analysis: the total number of steps at the start, the current step and its
    /// target while it runs; -1 where a value does not apply.
    /// </summary>
    public class AnalysisEventArgs : EventArgs
    {
        public AnalysisEventArgs(int totalSteps, int step) : this(totalSteps, step, null)
        {
        }

        public AnalysisEventArgs(int totalSteps, int step, string target)
        {
            TotalSteps = totalSteps;
            Step = step;
            Target = target;
        }

        public int TotalSteps { get; private set; }

        public int Step { get; private set; }

        public string Target { get; private set; }
    }
}
