// Stand-in for the outside utilities library's in-memory trace log: keeps the last trace lines
// and writes them to a gzip file on request.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Agilent.MassSpectrometry.Utilities
{
    /// <summary>
    /// A trace listener keeping the last lines traced in memory. Add one to
    /// <see cref="Trace.Listeners"/> (in code or the config file) to make it active.
    /// </summary>
    public class MemoryTraceListener : TraceListener
    {
        private static readonly object s_sync = new object();
        private static MemoryTraceListener s_active;
        private static string s_lastFile;

        private readonly Queue<string> m_lines = new Queue<string>();
        private readonly StringBuilder m_partial = new StringBuilder();
        private readonly int m_capacity;

        public MemoryTraceListener()
            : this(1000)
        {
        }

        public MemoryTraceListener(int capacity)
        {
            m_capacity = capacity;
            lock (s_sync)
            {
                s_active = this;
            }
        }

        /// <summary>
        /// Gets the gzip file last written by <see cref="DumpCompressedLog"/>, or null.
        /// </summary>
        public static string LastWrittenCompressedLogFile
        {
            get { return s_lastFile; }
        }

        /// <summary>
        /// Gets whether a memory trace listener is active.
        /// </summary>
        public static bool IsActive()
        {
            return null != s_active;
        }

        /// <summary>
        /// Writes the kept lines to <c>&lt;process&gt;_&lt;time&gt;.log.gz</c> in the temporary
        /// folder and remembers its path.
        /// </summary>
        public static void DumpCompressedLog()
        {
            lock (s_sync)
            {
                if (null == s_active)
                {
                    return;
                }
                string path = Path.Combine(Path.GetTempPath(), string.Format(CultureInfo.InvariantCulture,
                    "{0}_{1:yyyyMMdd_HHmmss_fff}.log.gz", Process.GetCurrentProcess().ProcessName, DateTime.Now));
                using (FileStream file = File.Create(path))
                using (GZipStream zip = new GZipStream(file, CompressionMode.Compress))
                using (StreamWriter writer = new StreamWriter(zip, Encoding.UTF8))
                {
                    foreach (string line in s_active.m_lines)
                    {
                        writer.WriteLine(line);
                    }
                    writer.Write(s_active.m_partial.ToString());
                }
                s_lastFile = path;
            }
        }

        public override void Write(string message)
        {
            lock (s_sync)
            {
                m_partial.Append(message);
            }
        }

        public override void WriteLine(string message)
        {
            lock (s_sync)
            {
                m_partial.Append(message);
                m_lines.Enqueue(m_partial.ToString());
                m_partial.Length = 0;
                while (m_lines.Count > m_capacity)
                {
                    m_lines.Dequeue();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            lock (s_sync)
            {
                if (this == s_active)
                {
                    s_active = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
