/*
 * Holds the values in a dictionary that the Values property fills from the XML file the first time
 * GetValue or SetValue needs it. Both methods take the same lock, so loading, reading, changing
 * and writing never overlap between threads. SetValue changes the dictionary first and then
 * rewrites the whole file from it. A failed read or write is traced, and the values in memory stay
 * in use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration
{
    /// <summary>
    /// A file of named strings kept between runs in <c>Quantitative/&lt;name&gt;.xml</c> under the
    /// user's application data folder, one element per value: read once, written on each change.
    /// Names must be valid XML names. An unset value is null.
    /// </summary>
    internal sealed class SettingsFile
    {
        /// <summary>
        /// Guards both m_values and the file, including the first load done inside Values.
        /// </summary>
        private readonly object m_sync = new object();
        private readonly string m_name;
        /// <summary>
        /// Null until the first access through Values, and never null after that.
        /// </summary>
        private Dictionary<string, string> m_values;

        internal SettingsFile(string name)
        {
            m_name = name;
        }

        private string FilePath
        {
            get
            {
                return Path.Combine(Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Quantitative"),
                    m_name + ".xml");
            }
        }

        internal string GetValue(string name)
        {
            lock (m_sync)
            {
                string value;
                return Values.TryGetValue(name, out value) ? value : null;
            }
        }

        internal void SetValue(string name, string value)
        {
            lock (m_sync)
            {
                // Removing the entry means it is left out of the file and reads back as null.
                if (null == value)
                {
                    Values.Remove(name);
                }
                else
                {
                    Values[name] = value;
                }
                try
                {
                    // Needed for the first write, when the Quantitative folder may not exist yet.
                    Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Indent = true;
                    // Every stored value is written each time, not only the one that changed.
                    using (XmlWriter writer = XmlWriter.Create(FilePath, settings))
                    {
                        writer.WriteStartElement(m_name);
                        // Safe to read the field directly here, because the Values call above has
                        // already filled it.
                        foreach (KeyValuePair<string, string> pair in m_values)
                        {
                            writer.WriteElementString(pair.Key, pair.Value);
                        }
                        writer.WriteEndElement();
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is XmlException)
                {
                    // The choice still holds for this run.
                    Trace.WriteLine(ex.Message, "[ERROR] " + m_name);
                }
            }
        }

        private Dictionary<string, string> Values
        {
            get
            {
                // The load runs only once. If it fails, the dictionary stays empty, and the next
                // SetValue writes a file holding only this run's values.
                if (null == m_values)
                {
                    m_values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        try
                        {
                            XmlDocument doc = new XmlDocument();
                            doc.Load(FilePath);
                            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                            {
                                // Text and comment nodes are skipped; if an element name repeats,
                                // the last one wins.
                                if (XmlNodeType.Element == node.NodeType)
                                {
                                    m_values[node.Name] = node.InnerText;
                                }
                            }
                        }
                        catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is XmlException)
                        {
                            // An unreadable file starts the user over with no saved choices.
                            Trace.WriteLine(ex.Message, "[ERROR] " + m_name);
                        }
                    }
                }
                return m_values;
            }
        }
    }
}
