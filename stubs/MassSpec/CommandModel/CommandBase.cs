// Stand-in for the command base of the outside Agilent.MassSpectrometry.CommandModel library:
// a command is created with its arguments and run by Execute, which returns its result.
namespace Agilent.MassSpectrometry.CommandModel
{
    /// <summary>
    /// A command: created with its arguments, run by <see cref="Execute"/>.
    /// </summary>
    public abstract class CommandBase
    {
        /// <summary>Runs the command and returns its result (null when it has none).</summary>
        public abstract object Execute();
    }
}
