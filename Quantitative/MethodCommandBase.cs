namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Base of the commands on the method being edited (<see cref="AppCommandContext.MethodDataSet"/>).
    /// </summary>
    public abstract class MethodCommandBase : BatchCommandBase
    {
        protected MethodCommandBase(AppCommandContext context) : base(context)
        {
        }

        /// <summary>The edited method; an ApplicationCommandException when no method is edited.</summary>
        protected QuantitationDataSet GetMethod()
        {
            if (Context.MethodDataSet == null)
            {
                throw new ApplicationCommandException("No method is being edited.");
            }
            return Context.MethodDataSet;
        }
    }
}
