/*
 * Writes the edited method data set as XML to the full path of the given file and makes that path
 * the context's method file. File-system errors become ApplicationCommandExceptions.
 */
using System;
using System.Data;
using System.IO;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Writes the edited method to a method file (.quantmethod.xml), which becomes the method's
    /// file; the method's changes are accepted.
    /// </summary>
    public class CmdSaveMethodAs : MethodCommandBase
    {
        private readonly string m_methodFilePath;

        public CmdSaveMethodAs(AppCommandContext context, string methodFilePath) : base(context)
        {
            m_methodFilePath = methodFilePath;
        }

        public override object Execute()
        {
            QuantitationDataSet method = GetMethod();
            string path = Path.GetFullPath(m_methodFilePath);
            try
            {
                // IgnoreSchema writes only the rows, with no inline schema.
                method.WriteXml(path, XmlWriteMode.IgnoreSchema);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                throw new ApplicationCommandException(Format("The method file '{0}' cannot be written: {1}", path, e.Message), e);
            }
            // Reached only after a successful write, so a failed save leaves the pending changes
            // and the previous MethodFilePathName untouched.
            method.AcceptChanges();
            Context.MethodFilePathName = path;
            return null;
        }
    }
}
