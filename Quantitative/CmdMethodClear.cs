namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Closes the edited method: its rows are cleared and it has no file any more; editing goes on
    /// with the empty method.
    /// </summary>
    public class CmdMethodClear : MethodCommandBase
    {
        public CmdMethodClear(AppCommandContext context) : base(context)
        {
        }

        public override object Execute()
        {
            GetMethod().Clear();
            Context.MethodFilePathName = null;
            return null;
        }
    }
}
