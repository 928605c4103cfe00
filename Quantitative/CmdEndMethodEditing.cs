namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Ends the method editing: the context no longer holds an edited method.
    /// </summary>
    public class CmdEndMethodEditing : MethodCommandBase
    {
        public CmdEndMethodEditing(AppCommandContext context) : base(context)
        {
        }

        public override object Execute()
        {
            if (Context.MethodDataSet != null)
            {
                Context.MethodDataSet.Dispose();
                Context.MethodDataSet = null;
            }
            Context.MethodFilePathName = null;
            return null;
        }
    }
}
