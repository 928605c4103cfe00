using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;

using Agilent.MassSpectrometry.CommandModel;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
	/// <summary>
	/// A Proxy object for <see cref="ReportGraphicsGenerator"/>.
	/// </summary>
	/// <remarks>
	/// <para><b>Usage</b></para>
	/// <list type="number">
	/// <item><description>Creates an object using the constructors.</description></item>
	/// <item><description>Sets a necessary property (
	/// <see cref="InstrumentType"/>).</description></item>
	/// <item><description>Calls <see cref="Generate"/> method
	/// to start generation of graphics.
	/// This method is performed inside the XDR domain.
	/// To communicate with the objects in the application
	/// view domain, set appropriate properties ahead of time.</description></item>
	/// </list>
	/// </remarks>
	public sealed class ReportGraphicsGeneratorProxy : MarshalByRefObject, IDisposable
	{
		// Category name for this class in diagnostic trace.
		private const string CatBase = "ResultsGeneratorProxy";
		private const string CatError = "[ERROR] ResultsGeneratorProxy";
		private const string CatWarning = "[WARNING] ResultsGeneratorProxy";
		private const string CatInfo = "[INFO] ResultsGeneratorProxy";
		private const string CatVerbose = "[VERBOSE] ResultsGeneratorProxy";
		private const string CatEnter = "[ENTER] ResultsGeneratorProxy";
		private const string CatFinish = "[FINISH] ResultsGeneratorProxy";

		/// <summary>
		/// Application context object.
		/// </summary>
		private AppCommandContext m_context;

		/// <summary>
		/// Generator object.
		/// </summary>
		private IReportGraphicsGenerator m_generator;

		private string m_cancelEventName;

		/// <summary>
		/// Graphics object.
		/// </summary>
		private IReportGraphics m_graphics;

		/// <summary>
		/// Log object.
		/// </summary>
		private IReportGraphicsLog m_log;

		/// <summary>
		/// Parameters object.
		/// </summary>
		private IReportGraphicsParameters m_parameters;

		/// <summary>
		/// Progress object.
		/// </summary>
		private IReportGraphicsProgress m_progress;

		private string m_settingsFile;
		private string m_fixedGraphicsFile;
		private string m_reporterName;
		private InstrumentType m_instrumentType;
		private bool m_noGraphics;
		private bool m_ionTraceFiles;

		/// <summary>
		/// Constructor.
		/// </summary>
		public ReportGraphicsGeneratorProxy()
		{
			// Each proxy owns one context, and the generator is bound to it for the proxy's
			// lifetime.
			m_context = new AppCommandContext();
			m_generator = new ReportGraphicsGenerator();
			m_generator.SetContext(m_context);
		}

		/// <summary>
		/// Destructor.
		/// </summary>
		~ReportGraphicsGeneratorProxy()
		{
		}

		/// <summary>
		/// Releases resources used by this object.
		/// </summary>
		public void Dispose()
		{
			// The generator is disposed before the context it was given. Log is disposed here too,
			// so the proxy takes ownership of any log assigned to it.
			if (m_generator != null)
			{
				m_generator.Dispose();
				m_generator = null;
			}
			if (m_context != null)
			{
				m_context.Dispose();
				m_context = null;
			}
			if (m_log != null)
			{
				m_log.Dispose();
				m_log = null;
			}
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Gets or sets the graphics object that implements
		/// <see cref="IReportGraphics"/> interface.
		/// </summary>
		public IReportGraphics Graphics
		{
			get
			{
				return m_graphics;
			}
			set
			{
				m_graphics = value;
			}
		}

		/// <summary>
		/// Gets or sets the parameters object that implements
		/// <see cref="IReportGraphicsParameters"/> interface.
		/// </summary>
		public IReportGraphicsParameters Parameters
		{
			get
			{
				return m_parameters;
			}
			set
			{
				m_parameters = value;
			}
		}

		/// <summary>
		/// Gets or sets the hook object that implements
		/// <see cref="IReportGraphicsProgress"/> interface.
		/// </summary>
		public IReportGraphicsProgress Progress
		{
			get
			{
				return m_progress;
			}
			set
			{
				m_progress = value;
			}
		}

		/// <summary>
		/// Gets or sets the log object that implements
		/// <see cref="IReportGraphicsLog"/> interface.
		/// </summary>
		public IReportGraphicsLog Log
		{
			get
			{
				return m_log;
			}
			set
			{
				m_log = value;
			}
		}

		/// <summary>
		/// Gets or sets the type of instrument used to gather data.
		/// </summary>
		public InstrumentType InstrumentType
		{
			get
			{
				return m_instrumentType;
			}
			set
			{
				m_instrumentType = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the event used for signalling cancel to
		/// the application.
		/// </summary>
		public string CancelEventName
		{
			get
			{
				return m_cancelEventName;
			}
			set
			{
				m_cancelEventName = value;
			}
		}

		/// <summary>
		/// Gets or sets the config file used for UI settings.
		/// </summary>
		public string SettingsFile
		{
			get
			{
				return m_settingsFile;
			}
			set
			{
				m_settingsFile = value;
			}
		}

		/// <summary>
		/// Gets or sets the XML file that contains information about fixed graphics.
		/// </summary>
		public string FixedGraphicsFile
		{
			get
			{
				return m_fixedGraphicsFile;
			}
			set
			{
				m_fixedGraphicsFile = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the reporter.
		/// </summary>
		public string ReporterName
		{
			get
			{
				return m_reporterName;
			}
			set
			{
				m_reporterName = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to skip generating graphics.
		/// </summary>
		public bool NoGraphics
		{
			get
			{
				return m_noGraphics;
			}
			set
			{
				m_noGraphics = value;
			}
		}

		/// <summary>
		/// Gets or sets whether quantitation result ion trace file is
		/// specified to open or not.
		/// </summary>
		public bool IonTraceFiles
		{
			get
			{
				return m_ionTraceFiles;
			}
			set
			{
				m_ionTraceFiles = value;
			}
		}

		/// <summary>
		/// Generates files by using the properties.
		/// </summary>
		/// <remarks>
		/// This method is executed inside the XDR domain.
		/// To communicate with objects in the application view domain,
		/// set appropriate properties ahead of time.
		/// </remarks>
		public void Generate(string batchFolder, string batchFile,
			string outputFolder, string outputFile)
		{
			Trace.WriteLineIf(QuantReportTrace.TraceInfo, "Enter - Generate", CatEnter);

			// Set the configuration location to the directory of the GUI executable.
			string configLocation = this.GetType().Assembly.Location;
			configLocation = Path.GetDirectoryName(configLocation);
			configLocation = Path.Combine(configLocation, "QuantAnalysis.exe");
			// When QuantAnalysis.exe sits beside this assembly, its configuration is used;
			// otherwise this assembly's configuration is used.
			if (File.Exists(configLocation))
			{
				// The QuantAnalysis.exe is present in the same directory as this
				// assembly, so this is probably the GUI module calling.
				// Let's use the QuantAnalysis.exe.config.
				AppConfiguration.Initialize(configLocation);
			}
			else
			{
				// The QuantAnalysis.exe is not present in the same directory as this
				// assembly, so this is probably the CLI module calling.
				// Let's use the configuration of this assembly.
				AppConfiguration.Initialize(this.GetType().Assembly.Location);
			}

			// Chart and calibration curve settings from the given file replace those in the
			// configuration loaded above.
			if (!String.IsNullOrEmpty(m_settingsFile))
			{
				ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
				fileMap.ExeConfigFilename = m_settingsFile;
				System.Configuration.Configuration settingsConfig =
					ConfigurationManager.OpenMappedExeConfiguration(
					fileMap, ConfigurationUserLevel.None);
				ChromSpecConfiguration.CopyFrom(settingsConfig);
				CalCurveConfiguration.CopyFrom(settingsConfig);
			}

			// -1 marks "not opened", so the finally block closes the batch only after OpenBatch
			// returned a non-negative ID.
			short batchId = -1;
			IReportGraphics graphics = null;
			IReportGraphicsParameters parameters = null;
			try
			{
				// Set the number formats.
				// Because this method is executed inside the XDR domain,
				// have to instantiate it by the NumericFormat class
				// defined in this module.
				m_context.NumberFormat = new NumericFormat(
					m_instrumentType);
				NumberFormats.InitCoreLibrary(m_instrumentType);

				// Get the graphics implementation.
				IReportGraphics implGraphics = m_graphics;
				if (implGraphics == null)
				{
					graphics = new ReportGraphics();
					implGraphics = graphics;
				}
				implGraphics.SetContext(m_context, m_instrumentType);

				// Get the parameters implementation.
				IReportGraphicsParameters implParameters = m_parameters;
				if (implParameters == null)
				{
					// Size, color and skip settings are read from this assembly's own
					// configuration file, not from the file chosen for AppConfiguration above.
					parameters = new ReportGraphicsParameters(
						typeof(ReportGraphicsParameters).Assembly.Location,
						m_fixedGraphicsFile);
					implParameters = parameters;
				}
				implParameters.SetContext(m_context);

				// Open the Batch file.
				batchId = OpenBatch(batchFolder, batchFile);

				// Set the properties.
				m_generator.Graphics = implGraphics;
				m_generator.Parameters = implParameters;
				m_generator.Log = m_log;
				m_generator.Progress = m_progress;
				m_generator.CancelEventName = m_cancelEventName;
				m_generator.ReporterName = m_reporterName;
				m_generator.NoGraphics = m_noGraphics;
				m_generator.IonTraceFiles = m_ionTraceFiles;

				// Calls the internal Generate() method.
				m_generator.Generate(batchId, outputFolder, outputFile);
				// Runs only when generation returns normally; the finally block does not repeat
				// it.
				AppConfiguration.Cleanup(false);
			}
			finally
			{
				// Locally created objects are disposed before the batch is closed.
				if (graphics != null)
				{
					graphics.Dispose();
				}
				if (parameters != null)
				{
					parameters.Dispose();
				}
				if (0 <= batchId)
				{
					CloseBatch(batchId);
				}
				Trace.WriteLineIf(QuantReportTrace.TraceInfo, "Finish - Generate", CatFinish);
			}
		}

		/// <summary>
		/// Opens the specified batch table.
		/// </summary>
		/// <param name="batchFolder">Specifies the path of a directory
		/// containing a Batch file.</param>
		/// <param name="batchFile">Specifies the name of a Batch file.</param>
		/// <returns>The batch ID number of the opened table.</returns>
		private short OpenBatch(string batchFolder, string batchFile)
		{
			Trace.WriteLineIf(QuantReportTrace.TraceInfo, "Enter - OpenBatch", CatEnter);
			try
			{
				// Opens the batch table.
				// Suppresses the message.
				CmdOpenBatchTable cmdOpen = new CmdOpenBatchTable(
					m_context, batchFolder, batchFile, true /* suppressMessage */);
				return (short) cmdOpen.Execute();
			}
			finally
			{
				Trace.WriteLineIf(QuantReportTrace.TraceInfo, "Finish - OpenBatch", CatFinish);
			}
		}

		/// <summary>
		/// Closes the specified batch table.
		/// </summary>
		/// <param name="batchId">Batch ID number of the batch table to close.</param>
		private void CloseBatch(short batchId)
		{
			Trace.WriteLineIf(QuantReportTrace.TraceInfo, "Enter - CloseBatch", CatEnter);
			try
			{
				CmdCloseBatchTable cmdClose = new CmdCloseBatchTable(
					m_context, batchId);
				cmdClose.Execute();
			}
			finally
			{
				Trace.WriteLineIf(QuantReportTrace.TraceInfo, "Finish - CloseBatch", CatFinish);
			}
		}
	}
}
