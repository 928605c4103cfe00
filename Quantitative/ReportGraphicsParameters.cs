using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

using Agilent.MassSpectrometry.GUI.Plot;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
	/// <summary>
	/// Implementation of parameters for generating report graphics.
	/// </summary>
	public sealed class ReportGraphicsParameters : IReportGraphicsParameters, IDisposable
	{
		// Category name for this class in diagnostic trace.
		private const string CatBase = "ResultsParameters";
		private const string CatError = "[ERROR] ResultsParameters";
		private const string CatWarning = "[WARNING] ResultsParameters";
		private const string CatVerbose = "[VERBOSE] ResultsParameters";

		// Section names for the configuration settings.
		private const string GroupName = "ReportGraphics";
		private const string GeneralSectionName = "General";
		private const string GraphicsSizeSectionName = "GraphicsSize";
		private const string SkipGraphicsSectionName = "SkipGraphics";

		// Setting names for the configuration settings.
		private const string KeyAllowOverwrite = "AllowOverwrite";
		private const string KeyBackColor = "BackColor";
		private const string KeyBorderColor = "BorderColor";

		// Table name in DataSet.
		private const string TableName = "table";

		// Column names in DataSet.
		private const string ColPaperWidth = "Paper.Width";
		private const string ColPaperHeight = "Paper.Height";
		private const string ColWidth = "Width";
		private const string ColHeight = "Height";
		private const string ColNumTargetQualifiers = "NumTargetQualifiers";
		private const string ColNumTargetCompounds = "NumTargetCompounds";

		// Default value of paper size in inch.
		private const float DefaultPaperWidth = 7.5f;
		private const float DefaultPaperHeight = 10.0f;

		// Default value of chart size in inch.
		private const float DefaultGraphicsSize = 2.5f;

		/// <summary>
		/// The context object for this module.
		/// </summary>
		private AppCommandContext m_context;

		/// <summary>
		/// The dataset to refer to pagination and chart size.
		/// </summary>
		private DataSet m_dataset;

		/// <summary>
		/// The configuration settings object for this module.
		/// </summary>
		private System.Configuration.Configuration m_config;

		private bool m_allowOverwrite;
		private Color m_backColor = SystemColors.Window;
		private Color m_borderColor = SystemColors.WindowText;

		private string m_configExePath;
		private ReportFixedGraphicsDataSet m_fixedGraphicsDataSet;

		// Constructs the dataset.
		private ReportGraphicsParameters()
		{
			// Invariant locale so that comparisons inside the table do not depend on the machine
			// culture.
			m_dataset = new DataSet();
			m_dataset.Locale = CultureInfo.InvariantCulture;

			// The table holds exactly one row, so Rows[0] always exists. Size columns are named
			// "<type>.Width" and "<type>.Height", and LoadConfig and GetGraphicsSize build the
			// same names.
			DataTable table = m_dataset.Tables.Add(TableName);
			table.Columns.Add(ColPaperWidth, typeof(float));
			table.Columns.Add(ColPaperHeight, typeof(float));
			foreach (ResultGraphicsType graphicsType in
				Enum.GetValues(typeof(ResultGraphicsType)))
			{
				table.Columns.Add(
					graphicsType.ToString() + "." + ColWidth,
					typeof(float));
				table.Columns.Add(
					graphicsType.ToString() + "." + ColHeight,
					typeof(float));
			}
			// These counts can be referenced by size expressions from configuration.
			// GetGraphicsSize fills them before an expression column is read.
			table.Columns.Add(ColNumTargetCompounds, typeof(int));
			table.Columns.Add(ColNumTargetQualifiers, typeof(int));

			DataRow row = table.NewRow();
			table.Rows.Add(row);
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="configExePath">Path to executable file to
		/// use when referring to the <i>appSettings</i> configuration
		/// section.</param>
		/// <param name="reportFixedGraphicsFile">XML file containing
		/// information about fixed graphics.</param>
		public ReportGraphicsParameters(string configExePath, string reportFixedGraphicsFile)
			: this()
		{
			m_configExePath = configExePath;
			if (!String.IsNullOrEmpty(reportFixedGraphicsFile))
			{
				m_fixedGraphicsDataSet = new ReportFixedGraphicsDataSet();
				m_fixedGraphicsDataSet.ReadXml(reportFixedGraphicsFile);
			}
		}

		/// <summary>
		/// Destructor.
		/// </summary>
		~ReportGraphicsParameters()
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
				if (m_dataset != null)
				{
					m_dataset.Dispose();
					m_dataset = null;
				}
				m_context = null;
				m_config = null;
				m_configExePath = null;
			}
		}

		/// <summary>
		/// Gets whether to overwrite existing files or not.
		/// </summary>
		bool IReportGraphicsParameters.AllowOverwrite
		{
			get
			{
				EnsureLoadConfig();
				return m_allowOverwrite;
			}
		}

		/// <summary>
		/// Gets the <see cref="System.Drawing.Color"/> object that
		/// represents the background color of the graphics.
		/// </summary>
		Color IReportGraphicsParameters.BackColor
		{
			get
			{
				// This getter does not load configuration. It returns the SystemColors default
				// until AllowOverwrite, GetGraphicsSize or SkipGraphics has triggered loading. The
				// same applies to BorderColor.
				return m_backColor;
			}
		}

		/// <summary>
		/// Gets the <see cref="System.Drawing.Color"/> object that
		/// represents the border color of the graphics.
		/// </summary>
		Color IReportGraphicsParameters.BorderColor
		{
			get
			{
				return m_borderColor;
			}
		}

		/// <summary>
		/// Sets the <see cref="AppCommandContext"/> object.
		/// </summary>
		/// <param name="context">The <see cref="AppCommandContext"/>
		/// object.</param>
		void IReportGraphicsParameters.SetContext(AppCommandContext context)
		{
			m_context = context;
		}

		/// <summary>
		/// Gets the graphics size (paper size shifted by
		/// out-of-frame as needed).
		/// </summary>
		/// <param name="graphicsType">The type of graphics.</param>
		/// <param name="keys">Primary key for the graphics.</param>
		/// <returns>The <see cref="System.Drawing.SizeF"/> object that
		/// represents the graphics size.</returns>
		SizeF IReportGraphicsParameters.GetGraphicsSize(ResultGraphicsType graphicsType, object[] keys)
		{
			EnsureLoadConfig();
			DataTable table = m_dataset.Tables[TableName];
			DataRow row = table.Rows[0];
			string widthColumn = graphicsType.ToString() + "." + ColWidth;
			string heightColumn = graphicsType.ToString() + "." + ColHeight;
			// A column with an Expression is read-only, so this branch runs only for sizes
			// configured as expressions. The counts are refreshed first so the expression sees the
			// current compound and qualifier numbers; fixed lengths skip the lookups.
			if (table.Columns[widthColumn].ReadOnly ||
				table.Columns[heightColumn].ReadOnly)
			{
				int count = 0;
				// The keys must be boxed shorts in the order batch, sample, compound; a boxed int
				// fails the unboxing cast. With fewer than two keys, the count is set to 0.
				if (2 <= keys.Length)
				{
					// Calculate the number of target compound,
					// excluding ISTDs.
					count = 0;
					QuantitationDataSet.BatchRow batch =
						m_context.QuantitationDataSet.Batch.FindByBatchIDSampleID(
						(short) keys[0], (short) keys[1]);
					if (batch != null)
					{
						foreach (QuantitationDataSet.TargetCompoundRow comp
							in batch.GetTargetCompoundRows())
						{
							// Only compounds whose flag is present and false are counted. Example:
							// three compounds, one ISTD and one with a null flag, give a count of
							// 1.
							if (!comp.IsISTDFlagNull() && !comp.ISTDFlag)
							{
								count++;
							}
						}
					}
					row[ColNumTargetCompounds] = count;
				}
				else
				{
					row[ColNumTargetCompounds] = 0;
				}

				if (3 <= keys.Length)
				{
					// Calculate the number of target qualifiers
					count = 0;
					QuantitationDataSet.TargetCompoundRow comp =
						m_context.QuantitationDataSet.TargetCompound.
						FindByBatchIDSampleIDCompoundID(
						(short) keys[0], (short) keys[1], (short) keys[2]);
					if (comp != null)
					{
						count = comp.GetTargetQualifierRows().Length;
					}
					row[ColNumTargetQualifiers] = count;
				}
				else
				{
					row[ColNumTargetQualifiers] = 0;
				}
			}

			// Each size column is typed float, so both fixed and computed values unbox as float.
			return new SizeF(
				(float) row[widthColumn],
				(float) row[heightColumn]);
		}

		/// <summary>
		/// Gets whether to skip generating the graphics or not.
		/// </summary>
		/// <param name="graphicsType">The type of graphics.</param>
		/// <returns>True to skip generating the graphics, False
		/// to generate.</returns>
		bool IReportGraphicsParameters.SkipGraphics(ResultGraphicsType graphicsType)
		{
			EnsureLoadConfig();

			string value = GetConfigString(
				SkipGraphicsSectionName,
				graphicsType.ToString() + ".Skip");
			// Only the exact lowercase text "true" skips; "True" or a missing setting generates
			// the graphics.
			if (value != null && value == "true")
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Gets the range of volume (horizontal axis) for
		/// a specified sample.
		/// </summary>
		/// <param name="name">Sample name.</param>
		/// <returns>Range of volume for a specified sample.</returns>
		PlotRange? IReportGraphicsParameters.GetSampleRangeX(string name)
		{
			// A range is returned only when a fixed graphics file was given, the name is found,
			// and both bounds are present; otherwise the result is null.
			if (m_fixedGraphicsDataSet != null)
			{
				ReportFixedGraphicsDataSet.SampleRow row =
					m_fixedGraphicsDataSet.Sample.FindBySampleName(name);
				if ((row != null) &&
					(!row.IsMinXNull()) &&
					(!row.IsMaxXNull()))
				{
					return new PlotRange(row.MinX, row.MaxX);
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the range of intensity (vertical axis) for
		/// a specified sample.
		/// </summary>
		/// <param name="name">Sample name.</param>
		/// <returns>Range of intensity for a specified sample.</returns>
		PlotRange? IReportGraphicsParameters.GetSampleRangeY(string name)
		{
			if (m_fixedGraphicsDataSet != null)
			{
				ReportFixedGraphicsDataSet.SampleRow row =
					m_fixedGraphicsDataSet.Sample.FindBySampleName(name);
				if ((row != null) &&
					(!row.IsMinYNull()) &&
					(!row.IsMaxYNull()))
				{
					return new PlotRange(row.MinY, row.MaxY);
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the range of RT (horizontal axis) for
		/// a specified compound.
		/// </summary>
		/// <param name="name">Compound name.</param>
		/// <returns>Range of RT for a specified compound.</returns>
		PlotRange? IReportGraphicsParameters.GetCompoundRangeX(string name)
		{
			if (m_fixedGraphicsDataSet != null)
			{
				ReportFixedGraphicsDataSet.CompoundRow row =
					m_fixedGraphicsDataSet.Compound.FindByCompoundName(name);
				if ((row != null) &&
					(!row.IsMinXNull()) &&
					(!row.IsMaxXNull()))
				{
					return new PlotRange(row.MinX, row.MaxX);
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the range of intensity (vertical axis) for
		/// a specified compound.
		/// </summary>
		/// <param name="name">Compound name.</param>
		/// <returns>Range of intensity for a specified compound.</returns>
		PlotRange? IReportGraphicsParameters.GetCompoundRangeY(string name)
		{
			if (m_fixedGraphicsDataSet != null)
			{
				ReportFixedGraphicsDataSet.CompoundRow row =
					m_fixedGraphicsDataSet.Compound.FindByCompoundName(name);
				if ((row != null) &&
					(!row.IsMinYNull()) &&
					(!row.IsMaxYNull()))
				{
					return new PlotRange(row.MinY, row.MaxY);
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the range of m/z (horizontal axis) for
		/// a specified spectrum.
		/// </summary>
		/// <param name="name">Spectrum name.</param>
		/// <returns>Range of m/z for a specified spectrum.</returns>
		PlotRange? IReportGraphicsParameters.GetSpectrumRangeX(string name)
		{
			if (m_fixedGraphicsDataSet != null)
			{
				// Spectrum m/z ranges are looked up in the Compound table by name.
				ReportFixedGraphicsDataSet.CompoundRow row =
					m_fixedGraphicsDataSet.Compound.FindByCompoundName(name);
				if ((row != null) &&
					(!row.IsMinMzNull()) &&
					(!row.IsMaxMzNull()))
				{
					return new PlotRange(row.MinMz, row.MaxMz);
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the value of the specified setting from the configuration
		/// file of this assembly.
		/// </summary>
		/// <param name="sectionName">section name of the configration
		/// setting.</param>
		/// <param name="settingName">setting name in the specified section.</param>
		/// <returns>The configuration setting value, or null if the setting is
		/// not found in the configuration file.</returns>
		private string GetConfigString(
			string sectionName, string settingName)
		{
			return GetConfigString(m_config, sectionName, settingName);
		}

		/// <summary>
		/// Gets the value of the specified setting from the specified configuration
		/// file.
		/// </summary>
		/// <param name="config">Configuration file object.</param>
		/// <param name="sectionName">section name of the configration setting.</param>
		/// <param name="settingName">setting name in the specified section.</param>
		/// <returns>The configuration setting value, or null if the setting is
		/// not found in the configuration file.</returns>
		private static string GetConfigString(
			System.Configuration.Configuration config, string sectionName, string settingName)
		{
			return GetConfigString(config, GroupName, sectionName, settingName);
		}

		/// <summary>
		/// Gets the value of the specified setting from the specified configuration
		/// file.
		/// </summary>
		/// <param name="config">Configuration file object.</param>
		/// <param name="groupName">Group name in the specified configuration file.</param>
		/// <param name="sectionName">section name of the configration setting.</param>
		/// <param name="settingName">setting name in the specified section.</param>
		/// <returns>The configuration setting value, or null if the setting is
		/// not found in the configuration file.</returns>
		private static string GetConfigString(System.Configuration.Configuration config,
			string groupName, string sectionName, string settingName)
		{
			// Get configuration setting section group.
			ConfigurationSectionGroup group = config.GetSectionGroup(groupName);
			// A missing group, section or key gives null, and callers then fall back to their
			// defaults.
			if (group == null)
			{
				return null;
			}

			// Get configuration setting section.
			AppSettingsSection section = group.Sections.Get(sectionName) as AppSettingsSection;
			if (section == null)
			{
				return null;
			}

			// Get value of configuration setting.
			KeyValueConfigurationElement key = section.Settings[settingName];
			if (key == null)
			{
				return null;
			}
			return key.Value;
		}

		/// <summary>
		/// Ensures that the configuration file is loaded.
		/// </summary>
		private void EnsureLoadConfig()
		{
			// m_config is assigned before LoadConfig runs, so configuration is read once per
			// object and a failed load is not attempted again on later calls.
			if (m_config == null)
			{
				if (m_configExePath == null)
				{
					// With no path given, this assembly's location is used, and
					// OpenExeConfiguration reads the ".config" file beside it.
					m_configExePath = this.GetType().Assembly.Location;
				}
				m_config = ConfigurationManager.OpenExeConfiguration(m_configExePath);

				// Load configuration settings.
				try
				{
					LoadConfig(m_config);
				}
				catch (Exception ex)
				{
					Trace.WriteLineIf(QuantReportTrace.TraceError,
						"Failed to load configuration file: " + ex.Message +
						Environment.NewLine + ex,
						CatError);

					// If an exception is thrown, report it and pass it on.
					// Setting parameters is vital for this method.
					throw;
				}
			}
		}

		/// <summary>
		/// Loads the configuration settings from the specified configuration file.
		/// </summary>
		/// <param name="config">Configuration file object.</param>
		private void LoadConfig(System.Configuration.Configuration config)
		{
			Trace.WriteLineIf(QuantReportTrace.TraceVerbose,
				"Loading configuration file. config file: " + config.FilePath,
				CatVerbose);

			// Get a DataRow object for paper size and chart size.
			DataRow row = m_dataset.Tables[TableName].Rows[0];

			// Load AllowOverwrite.
			m_allowOverwrite = ("true" ==
				GetConfigString(config, GroupName, GeneralSectionName, KeyAllowOverwrite));

			// Load the colors.
			TypeConverter colorConverter = TypeDescriptor.GetConverter(typeof(Color));
			string value = GetConfigString(config, GroupName, GeneralSectionName, KeyBackColor);
			if (!String.IsNullOrEmpty(value))
			{
				try
				{
					// Only ArgumentException is swallowed, and the SystemColors default then stays
					// in place.
					m_backColor = (Color) colorConverter.ConvertFromString(
						null, CultureInfo.InvariantCulture, value);
				}
				catch (ArgumentException)
				{
					// Ignore and leave as default value.
				}
			}
			value = GetConfigString(config, GroupName, GeneralSectionName, KeyBorderColor);
			if (!String.IsNullOrEmpty(value))
			{
				try
				{
					m_borderColor = (Color) colorConverter.ConvertFromString(
						null, CultureInfo.InvariantCulture, value);
				}
				catch (ArgumentException)
				{
					// Ignore and leave as default value.
				}
			}

			// Load settings for paper size (width / height).
			LoadSizeSetting(
				config, ColPaperWidth,
				row, ColPaperWidth, DefaultPaperWidth);
			LoadSizeSetting(
				config, ColPaperHeight,
				row, ColPaperHeight, DefaultPaperHeight);

			// Load settings for chart size (width / height).
			// This is why we have to use the dataset: to add constraints to DataColumns.
			StringBuilder buf;
			foreach (ResultGraphicsType graphicsType in
				Enum.GetValues(typeof(ResultGraphicsType)))
			{
				// Chart width.
				buf = new StringBuilder();
				buf.AppendFormat("{0}.{1}", graphicsType.ToString(), ColWidth);
				LoadSizeSetting(
					config, buf.ToString(),
					row, buf.ToString(), DefaultGraphicsSize);

				// Chart height.
				buf = new StringBuilder();
				buf.AppendFormat("{0}.{1}", graphicsType.ToString(), ColHeight);
				LoadSizeSetting(
					config, buf.ToString(),
					row, buf.ToString(), DefaultGraphicsSize);
			}
		}

		/// <summary>
		/// Loads a length setting from the configuration file.
		/// </summary>
		/// <param name="config">Configuration file object.</param>
		/// <param name="settingName">Setting name to use for the configuration file.</param>
		/// <param name="row">DataRow to store the setting value.</param>
		/// <param name="columnName">Column name to store the setting value.</param>
		/// <param name="defaultValue">Default value in inch.</param>
		private static void LoadSizeSetting(System.Configuration.Configuration config,
			string settingName, DataRow row, string columnName, float defaultValue)
		{
			string value = GetConfigString(
				config, GraphicsSizeSectionName, settingName);
			// A missing setting stores the default in inches and logs a warning.
			if (value == null)
			{
				Trace.WriteLineIf(QuantReportTrace.TraceWarning,
					String.Format(CultureInfo.InvariantCulture,
					"{0} setting not found in configuration. " +
					"Using default value: {1}",
					settingName,
					defaultValue),
					CatWarning);
				row[columnName] = defaultValue;
			}
			else
			{
				Trace.WriteLineIf(QuantReportTrace.TraceVerbose,
					String.Format(CultureInfo.InvariantCulture,
					"Setting {0}: {1}",
					settingName, value),
					CatVerbose);

				// Try to interpret the value as a length in inch. The default stays where the
				// text looks like a length but cannot be parsed.
				row[columnName] = defaultValue;
				if (ParseLength(row, columnName, value))
				{
					// The setting is successfully interpreted.
					Trace.WriteLineIf(QuantReportTrace.TraceVerbose,
						String.Format(CultureInfo.InvariantCulture,
						"{0}: {1} inch",
						columnName, row[columnName]),
						CatVerbose);
				}
				else
				{
					// Not an explicit length, treating as a column expression
					// (i.e. length in a percentage).
					Trace.WriteLineIf(QuantReportTrace.TraceVerbose,
						String.Format(CultureInfo.InvariantCulture,
						"Expression: {0}", value),
						CatVerbose);
					// Setting an Expression makes the column read-only and computed, which
					// GetGraphicsSize checks. Dotted names need brackets, for example
					// "[Paper.Width] / 3". An invalid expression throws out of LoadConfig, and
					// EnsureLoadConfig traces and rethrows it.
					row.Table.Columns[columnName].Expression = value;
				}

			}
		}

		/// <summary>
		/// Interprets the text as a length to set to the value of a specified row.
		/// </summary>
		/// <param name="row">DataRow to store the setting value.</param>
		/// <param name="columnName">Column name to store the setting value.</param>
		/// <param name="value">Length text string.</param>
		/// <returns>True if the length text was successfully converted and set to the
		/// row.  False if it was not able to interpret the value as a length.</returns>
		private static bool ParseLength(DataRow row, string columnName, string value)
		{
			int length = value.Length;
			float factor = 1.0f;
			// The suffix must be the first occurrence of "mm" and must end the text, with at least
			// one character before it. Examples: "60mm" gives 60 / 25.4 ≈ 2.36 inch, "6.35cm"
			// gives 2.5, and a bare "2.5" is taken as inches.
			if ((2 < length) && length - 2 == value.IndexOf("mm"))
			{
				value = value.Substring(0, length - 2);
				factor = 1 / 25.4f;
			}
			else if ((2 < length) && length - 2 == value.IndexOf("cm"))
			{
				value = value.Substring(0, length - 2);
				factor = 1 / 2.54f;
			}
			else if ((4 < length) && length - 4 == value.IndexOf("inch"))
			{
				value = value.Substring(0, length - 4);
				factor = 1;
			}

			// The invariant decimal point is removed and every remaining character must be a
			// digit. So signs, exponents, spaces or other letters return false, and the caller
			// treats the text as an expression.
			string work = value.Replace(
				CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator, "");
			for (int i = 0; i < work.Length; ++i)
			{
				if (!Char.IsNumber(work[i]))
				{
					// Not a valid length.  The text might be specifying
					// an expression.
					return false;
				}
			}

			try
			{
				row[columnName] = float.Parse(value, CultureInfo.InvariantCulture) * factor;
			}
			catch (FormatException ex)
			{
				Trace.WriteLineIf(QuantReportTrace.TraceError, ex, CatError);
			}
			// Text that passes the digit check but not float.Parse, such as "1.2.3" or an empty
			// text, is traced and still reported as a length. No expression is set, and the column
			// keeps its previous value (the default that LoadSizeSetting stored).
			return true;  // The text is considered to be explicitly specifying a length.
		}
	}
}
