namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// IReportGraphicsProgress interface.
    /// </summary>
    public interface IReportGraphicsProgress
    {
        /// <summary>
        /// Method to set maximum steps.
        /// </summary>
        /// <param name="maximum">Maximum steps</param>
        void SetMaxSteps(int maximum);

        /// <summary>
        /// Method to take a step.
        /// </summary>
        void Step();

        /// <summary>
        /// Method to set message.
        /// </summary>
        /// <param name="message">Message string</param>
        void SetMessage(string message);
    }
}
