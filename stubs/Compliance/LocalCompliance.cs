// Stand-in for the outside compliance service behind ICompliance and IComplianceLogon. It is no
// sign-in server: users come from a local list file and the audit trail is a local XML file
// beside the open batch. Name it in the exe's config to install it:
//   <add key="ComplianceType" value="Agilent.MassSpectrometry.Compliance.LocalCompliance, Compliance.Stubs" />
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Compliance;

namespace Agilent.MassSpectrometry.Compliance
{
    /// <summary>
    /// A local compliance service. Users are listed in an XML file (appSettings key
    /// <c>ComplianceUsersFile</c>, else <c>users.xml</c> beside the exe):
    /// <c>&lt;Users&gt;&lt;User Name="..." PasswordSha256="lower-case hex SHA-256 of the UTF-8 password"/&gt;&lt;/Users&gt;</c>.
    /// The audit trail of the batch <c>x.batch.xml</c> is <c>x.audit.xml</c> beside it, root
    /// <c>QuantAuditTrail</c> with the batch file's <c>HashCode</c> as <c>batchHashCode</c>, one
    /// <c>Entry</c> element per entry. The host calls <see cref="SetBatch"/> and <see cref="AddEntry"/>.
    /// </summary>
    public class LocalCompliance : ICompliance, IComplianceLogon
    {
        private const int ErrorLogonFailure = 1326;
        private readonly object m_sync = new object();
        private AuditTrailDataSet m_dataset = new AuditTrailDataSet();
        private string m_batchPath;
        private string m_reason;

        public LocalCompliance()
        {
            UsersFile = ConfigurationManager.AppSettings["ComplianceUsersFile"];
            if (string.IsNullOrEmpty(UsersFile))
            {
                UsersFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users.xml");
            }
            string always = ConfigurationManager.AppSettings["ComplianceAlwaysAuditTrail"];
            AlwaysAuditTrail = !string.IsNullOrEmpty(always) && XmlConvert.ToBoolean(always);
        }

        /// <summary>Path of the user list file.</summary>
        public string UsersFile { get; set; }

        /// <summary>Whether new batches must have an audit trail (appSettings key <c>ComplianceAlwaysAuditTrail</c>).</summary>
        public bool AlwaysAuditTrail { get; set; }

        /// <summary>Set by the validation dialog when it gave up; cleared by a successful <see cref="Validate"/>.</summary>
        public bool UserValidationExecuted { get; set; }

        /// <summary>The user accepted by the last <see cref="Validate"/>, or null when it failed.</summary>
        public string User { get; private set; }

        public string CommandReason
        {
            set { m_reason = value; }
        }

        /// <summary>
        /// Sets the open batch and loads its audit trail file, if any; a null folder means no
        /// batch is open. Entries read from the file are not in session.
        /// </summary>
        public void SetBatch(string batchFolder, string batchFile)
        {
            lock (m_sync)
            {
                m_batchPath = null == batchFolder ? null : Path.Combine(batchFolder, batchFile);
                m_dataset = new AuditTrailDataSet();
                if (null != m_batchPath && File.Exists(GetAuditTrailFile(m_batchPath)))
                {
                    m_dataset.ReadXml(GetAuditTrailFile(m_batchPath), XmlReadMode.IgnoreSchema);
                    foreach (AuditTrailDataSet.EntryRow row in m_dataset.Entry.Rows)
                    {
                        row.InSession = false;
                    }
                    m_dataset.AcceptChanges();
                }
            }
        }

        /// <summary>
        /// Appends an entry in session, with the validated user (else the account name), the
        /// current time and the pending reason, which it consumes, and saves the audit trail file
        /// when a batch is open.
        /// </summary>
        public void AddEntry(string name, string action, bool succeeded, string message, Exception exception)
        {
            lock (m_sync)
            {
                AuditTrailDataSet.EntryDataTable table = m_dataset.Entry;
                int id = 0;
                foreach (AuditTrailDataSet.EntryRow r in table.Rows)
                {
                    id = Math.Max(id, r.ID);
                }
                AuditTrailDataSet.EntryRow row = table.NewEntryRow();
                row.ID = id + 1;
                row.Name = name;
                row.User = User ?? Environment.UserName;
                row.Time = DateTime.Now;
                row.Action = action;
                row.Reason = m_reason;
                row.Succeeded = succeeded;
                row.Message = message;
                row.Exception = null == exception ? null : exception.ToString();
                row.InSession = true;
                table.AddEntryRow(row);
                m_reason = null;
                Save();
            }
        }

        public AuditTrailDataSet LockAuditTrail()
        {
            lock (m_sync)
            {
                return m_dataset;
            }
        }

        public void UnlockAuditTrail()
        {
            lock (m_sync)
            {
                Save();
            }
        }

        public void Validate(string user, string password)
        {
            User = null;
            if (!File.Exists(UsersFile))
            {
                throw new AuditTrailException("The user list " + UsersFile + " does not exist.");
            }
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(UsersFile);
            }
            catch (XmlException ex)
            {
                throw new AuditTrailException("The user list " + UsersFile + " cannot be read.", ex);
            }
            string hash;
            using (SHA256 sha = SHA256.Create())
            {
                hash = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty)))
                    .Replace("-", string.Empty);
            }
            foreach (XmlElement element in doc.SelectNodes("/Users/User"))
            {
                if (string.Equals(element.GetAttribute("Name"), user, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(element.GetAttribute("PasswordSha256"), hash, StringComparison.OrdinalIgnoreCase))
                {
                    User = element.GetAttribute("Name");
                    UserValidationExecuted = false;
                    return;
                }
            }
            throw new Win32Exception(ErrorLogonFailure, "Unknown user name or bad password.");
        }

        /// <summary>
        /// Gets the audit trail file of a batch file: the name less its batch extension, plus
        /// <c>.audit.xml</c>, beside it.
        /// </summary>
        public static string GetAuditTrailFile(string batchPath)
        {
            string name = Path.GetFileName(batchPath);
            foreach (string extension in new string[] { ".batch.xml", ".batch.bin" })
            {
                if (name.EndsWith(extension, StringComparison.InvariantCultureIgnoreCase))
                {
                    name = name.Substring(0, name.Length - extension.Length);
                }
            }
            return Path.Combine(Path.GetDirectoryName(batchPath), name + ".audit.xml");
        }

        private void Save()
        {
            if (null == m_batchPath)
            {
                return;
            }
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(m_dataset.GetXml());
                doc.InsertBefore(doc.CreateXmlDeclaration("1.0", "utf-8", null), doc.DocumentElement);
                string batchHashCode = File.Exists(m_batchPath) ? ReadBatchHashCode(m_batchPath) : null;
                if (null != batchHashCode)
                {
                    doc.DocumentElement.SetAttribute("batchHashCode", batchHashCode);
                }
                doc.Save(GetAuditTrailFile(m_batchPath));
                m_dataset.AcceptChanges();
            }
            catch (IOException ex)
            {
                throw new AuditTrailException(ex.Message, ex);
            }
        }

        private static string ReadBatchHashCode(string batchPath)
        {
            try
            {
                using (Stream stream = new FileStream(batchPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (XmlReader reader = XmlReader.Create(stream))
                {
                    reader.MoveToContent();
                    return reader.GetAttribute("HashCode");
                }
            }
            catch (XmlException)
            {
                return null;
            }
        }
    }
}
