using System;
using System.IO;
using System.Xml;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Compliance
{
    /// <summary>
    /// Compliance helpers that need no compliance service.
    /// </summary>
    public static class ComplianceUtils
    {
        /// <summary>
        /// Gets whether a batch file has an audit trail: the <c>AuditTrail</c> attribute of the
        /// XML batch file's <c>QuantitationDataSet</c> root. A missing file, a file that is not an
        /// XML batch, or a missing attribute gives false.
        /// </summary>
        public static bool IsBatchAuditTrail(string batchFolder, string batchFile)
        {
            string path = Path.Combine(batchFolder, batchFile);
            if (!File.Exists(path))
            {
                return false;
            }
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            try
            {
                using (XmlReader reader = XmlReader.Create(path, settings))
                {
                    if (XmlNodeType.Element != reader.MoveToContent()
                        || "QuantitationDataSet" != reader.LocalName)
                    {
                        return false;
                    }
                    string value = reader.GetAttribute("AuditTrail");
                    return !string.IsNullOrEmpty(value) && XmlConvert.ToBoolean(value);
                }
            }
            catch (XmlException)
            {
                return false;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
