using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration
{
    /// <summary>
    /// The user's last choices in the dialogs, kept between runs in
    /// <c>Quantitative/UIConfiguration.xml</c> under the user's application data folder: read once,
    /// written on each change. An unset value is null.
    /// </summary>
    public static class UIConfiguration
    {
        private static readonly object s_sync = new object();
        private static Dictionary<string, string> s_values;

        /// <summary>Folder of the last exported or saved file.</summary>
        public static string LastFileFolder
        {
            get { return GetValue("LastFileFolder"); }
            set { SetValue("LastFileFolder", value); }
        }

        /// <summary>Folder of the last exported graphics file.</summary>
        public static string ExportGraphicsLastFolder
        {
            get { return GetValue("ExportGraphicsLastFolder"); }
            set { SetValue("ExportGraphicsLastFolder", value); }
        }

        /// <summary>Size units of the graphics export: "inches", "cm" or "pixels".</summary>
        public static string ExportGraphicsSizeUnits
        {
            get { return GetValue("ExportGraphicsSizeUnits"); }
            set { SetValue("ExportGraphicsSizeUnits", value); }
        }

        /// <summary>Last library path(s) picked.</summary>
        public static string LastLibraryPath
        {
            get { return GetValue("LastLibraryPath"); }
            set { SetValue("LastLibraryPath", value); }
        }

        /// <summary>Folder of the last opened or created batch.</summary>
        public static string LastBatchFolder
        {
            get { return GetValue("LastBatchFolder"); }
            set { SetValue("LastBatchFolder", value); }
        }

        /// <summary>Folder of the last saved method.</summary>
        public static string LastMethodFolder
        {
            get { return GetValue("LastMethodFolder"); }
            set { SetValue("LastMethodFolder", value); }
        }

        private static string FilePath
        {
            get
            {
                return Path.Combine(Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Quantitative"),
                    "UIConfiguration.xml");
            }
        }

        private static string GetValue(string name)
        {
            lock (s_sync)
            {
                string value;
                return Values.TryGetValue(name, out value) ? value : null;
            }
        }

        private static void SetValue(string name, string value)
        {
            lock (s_sync)
            {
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
                    Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Indent = true;
                    using (XmlWriter writer = XmlWriter.Create(FilePath, settings))
                    {
                        writer.WriteStartElement("UIConfiguration");
                        foreach (KeyValuePair<string, string> pair in s_values)
                        {
                            writer.WriteElementString(pair.Key, pair.Value);
                        }
                        writer.WriteEndElement();
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is XmlException)
                {
                    // The choice still holds for this run.
                    Trace.WriteLine(ex.Message, "[ERROR] UIConfiguration");
                }
            }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (null == s_values)
                {
                    s_values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        try
                        {
                            XmlDocument doc = new XmlDocument();
                            doc.Load(FilePath);
                            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                            {
                                if (XmlNodeType.Element == node.NodeType)
                                {
                                    s_values[node.Name] = node.InnerText;
                                }
                            }
                        }
                        catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is XmlException)
                        {
                            // An unreadable file starts the user over with no saved choices.
                            Trace.WriteLine(ex.Message, "[ERROR] UIConfiguration");
                        }
                    }
                }
                return s_values;
            }
        }
    }
}
