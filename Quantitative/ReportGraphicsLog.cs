using System;
using System.IO;
using System.Text;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
	/// <summary>
	/// Implementation of log object.
	/// </summary>
	public sealed class ReportGraphicsLog : MarshalByRefObject, IReportGraphicsLog, IDisposable
	{
		private StreamWriter m_writer;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="outputPath">The folder where to write the log file for graphics.</param>
		public ReportGraphicsLog(string outputPath)
		{
			// Appends to graphics.log in the given folder and creates the file when absent, so
			// entries from earlier runs are kept.
			m_writer = new StreamWriter(outputPath + "/" + "graphics.log", append: true);
		}

		/// <summary>
		/// Destructor.
		/// </summary>
		~ReportGraphicsLog()
		{
			Dispose(false);
		}

		/// <summary>
		/// Releases resources used by this object.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases resources used by this object.
		/// </summary>
		/// <param name="disposing">true to release both managed and
		/// unmanaged resources; or false to release only unmanaged
		/// resources.</param>
		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_writer != null)
				{
					m_writer.Flush();
					m_writer.Close();
					m_writer = null;
				}
			}
		}

		/// <summary>
		/// Outputs a log message if the specified log level is enabled.
		/// </summary>
		/// <param name="level">Log level.</param>
		/// <param name="format">Format of the message.</param>
		/// <param name="args">Arguments to the format.</param>
		void IReportGraphicsLog.WriteLog(ResultsLogLevel level, string format, params object[] args)
		{
			StringBuilder buf = new StringBuilder();
			buf.AppendFormat("{0} [{1}]: ", DateTime.Now, level);
			// The message is treated as a format only when arguments are given, so braces in a
			// plain message are written literally.
			if ((args != null) && (0 < args.Length))
			{
				buf.AppendFormat(format, args);
			}
			else
			{
				buf.Append(format);
			}
			m_writer.WriteLine(buf.ToString());
			// Each line is flushed so it is on disk even if Dispose is never called; the finalizer
			// does not flush.
			m_writer.Flush();
		}
	}
}
