using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data;
using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.CoreDataTypes;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils.Properties;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
	/// <summary>
	/// Utilities contains several helper utilities for the UI.
	/// </summary>
	public class Utilities
	{
		/// <summary>
		/// Private constructor: the class holds only static members and is never instantiated.
		/// </summary>
		private Utilities()
		{
		}

		#region Help

		/// <summary>
		/// Category strings passed to Trace.WriteLine so log lines can be filtered by severity.
		/// </summary>
		private const string CatError = "[ERROR] Utilities";
		private const string CatWarning = "[WARNING] Utilities";
		private const string CatVerbose = "[VERBOSE] Utilities";
		private const string CatEnter = "[ENTER] Utilities";
		private const string CatFinish = "[FINISH] Utilities";

		/// <summary>
		/// Both help file names are resolved through GetHelpFilePath, so a localized copy is picked
		/// up before the default one.
		/// </summary>
		private const string HelpFileName = "QuantDA.chm";
		private const string HelpDataSetFileName = "QuantitationDataSet.chm";

		/// <summary>
		/// Gets the full path of the help file.
		/// </summary>
		public static string HelpFilePath
		{
			get { return GetHelpFilePath(HelpFileName); }
		}


		/// <summary>
		/// Gets the full path of the help file for the Quantitation Dataset.
		/// </summary>
		public static string HelpDataSetFilePath
		{
			get { return GetHelpFilePath(HelpDataSetFileName); }
		}


		/// <summary>
		/// Gets the full path of the specified help file by taking in account the current thread culture culture
		/// </summary>
		/// <param name="filename">The name of the help file</param>
		/// <returns>The full path of the specified help file.</returns>
		public static string GetHelpFilePath(string filename)
		{
			// Lookup order goes from most to least specific, for example "de-DE", then "de", then
			// "deu", then "DEU", then "en-us". The first folder that holds the file wins.
			CultureInfo culture = CultureInfo.CurrentUICulture;
			string path = GetHelpFilePath(culture.Name, filename, true);
			if (path == null)
				path = GetHelpFilePath(culture.TwoLetterISOLanguageName, filename, true);
			if (path == null)
				path = GetHelpFilePath(culture.ThreeLetterISOLanguageName, filename, true);
			if (path == null)
				path = GetHelpFilePath(culture.ThreeLetterWindowsLanguageName, filename, true);
			if (path == null)
				path = GetHelpFilePath("en-us", filename, true);
			if (path == null)
			{
				Trace.WriteLineIf(ts.TraceVerbose, "Cannot find help file that matches the culture... using default help file path", CatWarning);
				// The last fallback skips the existence check, so this method never returns null
				// even when no help file exists anywhere.
				path = GetHelpFilePath("", filename, false); // Default help folder
			}
			return path;
		}

		#endregion Help

		#region Exceptions

		/// <summary>
		/// Gets a value indicating whether any of the exceptions in the specified exception tree is an exception
		/// of one of the types listed.
		/// </summary>
		/// <remarks>
		/// Starts with the specified exception object and uses its <see cref="Exception.InnerException"/>
		/// reference to walk the exception tree looking for exceptions of one of the types given.
		/// </remarks>
		/// <param name="e">The <see cref="Exception"/> object to start the exception tree search.</param>
		/// <param name="knownTypes">Array of <see cref="Type"/> objects that represents all the
		/// known exception types to search for.</param>
		/// <returns><see langword="true"/> if an exception in the <paramref name="e"/> exception
		/// tree is of any of the types listed.  Otherwise, <see langword="false"/>.</returns>
		/// <seealso cref="FindKnownExceptions"/>
		public static bool IsKnownException(Exception e, params Type[] knownTypes)
		{
			// FindKnownExceptions never returns null; the null test is only defensive.
			Exception[] knownExceptions = FindKnownExceptions(e, knownTypes);
			return (knownExceptions != null && 0 < knownExceptions.Length);
		}

		/// <summary>
		/// Finds all <see cref="Exception"/> objects in the specified 
		/// exception tree which are of any of the types listed.
		/// </summary>
		/// <remarks>
		/// Starts with the specified exception object and uses its <see cref="Exception.InnerException"/>
		/// reference to walk the exception tree looking for exceptions of one of the types given.
		/// </remarks>
		/// <param name="e">The <see cref="Exception"/> object to start the exception tree search.</param>
		/// <param name="knownTypes">Array of <see cref="Type"/> objects that represents all the 
		/// known exception types to search for.</param>
		/// <returns><see langword="Array"/> of <see cref="Exception"/> objects of all the
		/// <see cref="Exception"/> objects in the <paramref name="e"/> exception tree that are of 
		/// any of the types listed.</returns>
		/// <seealso cref="IsKnownException"/>
		public static Exception[] FindKnownExceptions(Exception e, params Type[] knownTypes)
		{
			// Every match is added, so an exception that fits several listed types appears once
			// per type it matches.
			List<Exception> knownExceptions = new List<Exception>();
			Dictionary<ExceptionItem, int> exceptions = new Dictionary<ExceptionItem, int>();

			if (knownTypes != null)
			{
				while (e != null)
				{
					ExceptionItem item = new ExceptionItem(e);
					// Stops the walk when an exception is seen again, so an InnerException cycle
					// cannot loop forever.
					if (exceptions.ContainsKey(item)){
						break;
					}
					foreach (Type type in knownTypes)
					{
						if (type.IsInstanceOfType(e))
						{
							knownExceptions.Add(e);
						}
					}
					e = e.InnerException;
				}
			}
			return knownExceptions.ToArray();
		}

		/// <summary>
		/// Add list-able support to ensure the same Exception will not be walked for infinite time.
		/// </summary>
		class ExceptionItem
		{
			private Exception m_exception;

			internal ExceptionItem(Exception e)
			{
				m_exception = e;
			}

			public override int GetHashCode()
			{
				return m_exception.GetHashCode();
			}

			public override bool Equals(object obj)
			{
				ExceptionItem item = obj as ExceptionItem;
				if (item == null)
				{
					return false;
				}
				// Two items are equal only when they wrap the very same exception instance.
				return object.ReferenceEquals(m_exception, item.m_exception);
			}
		}

		/// <summary>
		/// Shows a error dialog with given exception
		/// </summary>
		/// <param name="parent">Specifies the owner window of the message box.</param>
		/// <param name="ex">Exception to show. It could be either the original exception (NullReferenceException), or
		/// wrapped exception (something else, such as InvalidProjectException) </param>
        public static void ShowExceptionMessage(Control parent, Exception ex)
        {
            Exception[] exceptions = FindKnownExceptions(ex, typeof(ApplicationCommandException));
            int id = 0;
            MessageBoxIcon icon = MessageBoxIcon.Error;
            if (0 < exceptions.Length)
            {
                // The loop walks from the innermost match outward, so the outermost nonzero HelpId
                // is the one kept.
                for (int i = exceptions.Length - 1; 0 <= i; --i)
                {
                    ApplicationCommandException e = exceptions[i] as ApplicationCommandException;
                    if (e != null && 0 != e.HelpId)
                    {
                        id = e.HelpId;
                    }
                }

                // The icon follows the innermost match: Information for a cancellation, Warning
                // otherwise. Unknown exceptions keep Error.
                icon = (exceptions[exceptions.Length - 1] is ApplicationCommandCancelledException)
                    ? MessageBoxIcon.Information : MessageBoxIcon.Warning;
            }

            //to avoid the same Exception will not be walked for infinite time
            StringBuilder builder = new StringBuilder();
            Dictionary<ExceptionItem, bool> exceptionList = new Dictionary<ExceptionItem, bool>();

            //to make sure all error messages can be displayed
            Dictionary<string, bool> showDictionary = new Dictionary<string, bool>();

            Exception current = ex;

            while (current != null)
            {
                ExceptionItem item = new ExceptionItem(current);
                // Same cycle guard as in FindKnownExceptions, so a self-referencing chain still
                // ends.
                if (exceptionList.ContainsKey(item))
                {
                    break;
                }
                exceptionList.Add(item, true);

                //exclude two kinds of message by comparing the message string, exclude duplicated messages
                if (!(current is System.Reflection.TargetInvocationException)
                    && !(current is UIException)
                    && current.Message != null
                    && !showDictionary.ContainsKey(current.Message))
                {
                    showDictionary.Add(current.Message, true);
                    if (0 < builder.Length)
                    {
                        builder.AppendLine();
                    }
                    builder.Append(current.Message);
                }
               
                current = current.InnerException;
            } // end while

            // A zero help id means no Help button; see ShowMessageImpl.
            ShowMessage(parent, builder.ToString(), null, MessageBoxButtons.OK, icon, id);
        }

        #endregion Exceptions

        #region Message Box Helper

        /// <summary>
        /// Walks up the parent chain until some control sets RightToLeft explicitly. A chain of
        /// Inherit all the way up gives left-to-right.
        /// </summary>
        private static bool IsRightToLeft(Control control)
        {
            if (control == null)
                return false;

            do
            {
                switch (control.RightToLeft)
                {
                    case RightToLeft.Yes: return true;
                    case RightToLeft.No: return false;
                }
                control = control.Parent;
            }while (control != null);

            return false;
        }

        private delegate DialogResult ShowMessageMethod(Control parent, string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon, int helpId);

        /// <summary>
        /// Displays a message box with specified text, title, buttons, and icon.
        /// </summary>
        /// <param name="parent">Specifies the owner window of the message box.</param>
        /// <param name="message">The text to display in the message box.</param>
        /// <param name="title">The text to display in the title bar of the message box.</param>
        /// <param name="buttons">One value from the <see cref="MessageBoxButtons"/> enumeration, which specifies which
        /// buttons to display in the message box. </param>
        /// <param name="icon">One value from the <see cref="MessageBoxIcon"/> enumeration, which specifies which
        /// icon to display in the message box.</param>
        /// <returns>A <see cref="DialogResult"/> value.</returns>
        public static DialogResult ShowMessage(Control parent, string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return ShowMessage(parent, message, title, buttons, icon, 0);
        }

        /// <summary>
        /// Displays a message box with specified text, caption, buttons, icon, and help.
        /// </summary>
        /// <param name="parent">Specifies the owner window of the message box.</param>
        /// <param name="message">The text to display in the message box.</param>
        /// <param name="title">The text to display in the title bar of the message box.</param>
        /// <param name="buttons">One value from the <see cref="MessageBoxButtons"/> enumeration, which specifies which
        /// buttons to display in the message box. </param>
        /// <param name="icon">One value from the <see cref="MessageBoxIcon"/> enumeration, which specifies which
        /// icon to display in the message box.</param>
        /// <param name="helpId">The id of the help context for the message box.</param>
        /// <returns>A <see cref="DialogResult"/> value.</returns>
        public static DialogResult ShowMessage(Control parent, string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon, int helpId)
        {
            // A dialog must be shown on the thread that owns the parent. From any other thread the
            // call is marshalled through Invoke, which blocks until the user closes the box.
            if (parent != null && parent.InvokeRequired)
            {
                // Delegate to right thread if not on already right thread
                ShowMessageMethod method = new ShowMessageMethod(ShowMessageImpl);
                return (DialogResult)parent.Invoke(method, new object[] { parent, message, title, buttons, icon, helpId });
            }

            return ShowMessageImpl(parent, message, title, buttons, icon, helpId);
        }


        private static DialogResult ShowMessageImpl(Control parent, string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon, int helpId)
        {
            // Set to default title if no title specified.
            if (null == title || 0 == title.Length)
            {
                title = Resources.MessageBox_DefaultTitle;
            }

            // Determine if display on right-to-left based on parent control specified.
            bool isRightToLeft = (parent != null) ? IsRightToLeft(Control.FromHandle(parent.Handle)) : false;

            // Display message box
            if (0 != helpId)
            {
                // A nonzero help id adds help that opens that topic number in the main help file.
                return MessageBox.Show(parent, message, title, buttons, icon, MessageBoxDefaultButton.Button1,
                    isRightToLeft ? MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading : 0,
                    HelpFilePath, HelpNavigator.TopicId, helpId.ToString(CultureInfo.InvariantCulture));
            }
            return MessageBox.Show(parent, message, title, buttons, icon, MessageBoxDefaultButton.Button1,
                isRightToLeft ? MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading : 0);
        }

        #endregion End Of Message Box Helper

        #region Help Helper

        /// <summary>
        /// Displays help topic.
        /// </summary>
        /// <param name="control">The Control requesting help topic.</param>
        /// <param name="nHelpTopicId">ID of help topic to show.</param>
        public static void ShowHelpTopic(Control control, int nHelpTopicId)
        {
            if (ts.TraceInfo)
                Trace.WriteLine("Enter - ShowHelpTopic: " + nHelpTopicId, CatEnter);

            try
            {
                // HACKHACK... There is some issue with the help system running on 
                // multiple MTA threads. The help document is not found. The HelpTopic
                // returns something like "chm::/html/topic_name.htm" which is not right.
                // It should be "mk:@MSITStore:[Help]\\html\\topic_name.htm" instead.
                // Force it to run on main STA thread to fix this issue. 

                control = null; // No control parameter needed. Force on main thread;
                // Help topic ids are passed as invariant-culture strings, so the number format
                // never changes with the user's locale.
                Help.ShowHelp(control, HelpFilePath, HelpNavigator.TopicId, nHelpTopicId.ToString(CultureInfo.InvariantCulture));
            }
            catch (System.ArgumentException e)
            {
                Trace.WriteLineIf(ts.TraceError, e, CatError);
                ShowMessage(control, e.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(ts.TraceError, e, CatError);
                // Any other failure is logged and rethrown unchanged.
                throw;
            }

            // Not reached when a non-argument exception is rethrown.
            Trace.WriteLineIf(ts.TraceInfo, "Finish - ShowHelpTopic", CatFinish);
        }

        /// <summary>
        /// Displays help contents.
        /// </summary>
        public static void ShowHelpContents(Control control)
        {
            // HACKHACK... There is some issue with the help system running on 
            // multiple MTA threads. The help document is not found. The HelpTopic
            // returns something like "chm::/html/topic_name.htm" which is not right.
            // It should be "mk:@MSITStore:[Help]\\html\\topic_name.htm" instead.
            // Force it to run on main STA thread to fix this issue. 

            control = null; // No control parameter needed. Force on main thread;
            Help.ShowHelp(control, HelpFilePath, HelpNavigator.TableOfContents);
        }

        /// <summary>
        /// Displays help index.
        /// </summary>
        public static void ShowHelpIndex(Control control)
        {
            // HACKHACK... There is some issue with the help system running on 
            // multiple MTA threads. The help document is not found. The HelpTopic
            // returns something like "chm::/html/topic_name.htm" which is not right.
            // It should be "mk:@MSITStore:[Help]\\html\\topic_name.htm" instead.
            // Force it to run on main STA thread to fix this issue. 

            control = null; // No control parameter needed. Force on main thread;
            Help.ShowHelpIndex(control, HelpFilePath);
        }

        /// <summary>
        /// Displays help search.
        /// </summary>
        public static void ShowHelpSearch(Control control)
        {
            // HACKHACK... There is some issue with the help system running on 
            // multiple MTA threads. The help document is not found. The HelpTopic
            // returns something like "chm::/html/topic_name.htm" which is not right.
            // It should be "mk:@MSITStore:[Help]\\html\\topic_name.htm" instead.
            // Force it to run on main STA thread to fix this issue. 

            control = null; // No control parameter needed. Force on main thread;
            // An empty parameter with HelpNavigator.Find opens the search page with no preset
            // term.
            Help.ShowHelp(control, HelpFilePath, HelpNavigator.Find, "");
        }

        public static void ShowHelpQuantitationDataSet(Control control)
        {
            // HACKHACK... There is some issue with the help system running on 
            // multiple MTA threads. The help document is not found. The HelpTopic
            // returns something like "chm::/html/topic_name.htm" which is not right.
            // It should be "mk:@MSITStore:[Help]\\html\\topic_name.htm" instead.
            // Force it to run on main STA thread to fix this issue. 

            control = null; // No control parameter needed. Force on main thread;
            Help.ShowHelp(control, HelpDataSetFilePath, HelpNavigator.TableOfContents);
        }


        #endregion End Of Help Helper
        #region Help File Locations

        /// <summary>
        /// Calculates the actual path of where the help file should be.  
        /// First check to see if the help file is in each of the subfolders of the application home folder.  
        /// Starting with the current culture, then the parent culture, and finally the default culture. 
        /// If that fails then check the folder of the application ignoring the culture
        /// </summary>
        /// <param name="filename">The name of the file</param>
        /// <returns>Returns the calculated file path, or null if the file can't be found.</returns>
        private static string GetHelpFilePath(string culture, string filename, bool checkExistence)
        {
            // The path starts from the assembly file itself, so "/../../" climbs to the folder
            // above the one holding the assembly. Path.GetFullPath then collapses the dots.
            StringBuilder sb = new StringBuilder();
            sb.Append(Assembly.GetExecutingAssembly().Location);
            sb.Append("/../../help/");
            // An empty culture gives ".../help//file". That is the culture-neutral default
            // location.
            sb.Append(culture);
            sb.Append("/");
            sb.Append(filename);

            // File.Exists is called an extra time here only when verbose tracing is on.
            if (checkExistence && ts.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "Check help file: {0}....{1}", Path.GetFullPath( sb.ToString()),
                    File.Exists(sb.ToString()) ? "ok" : "not found"), CatVerbose);

            if (false == checkExistence || File.Exists(sb.ToString()))
                return Path.GetFullPath(sb.ToString());

            return null;
        }


        #endregion

        #region Misc Helper

        /// <summary>
        /// Test whether a control is visible on screen.
        /// The caller has to consider the docking state of the control, if it's invisible, the value might be false positive.
        /// <param name="control">The control to check visibility</param>
        /// </summary>
        /// <returns>whether the control visible on screen.</returns>
        public static bool IsPaneVisible(Control control)
        {
            // A control counts as visible only if it and every ancestor have Visible set. A null
            // control gives true.
            for (; control != null; control = control.Parent)
            {
                if (!control.Visible)
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Assembly Attribute Helper

        /// <summary>
        /// Get the given attribute associated with a given assembly.
        /// </summary>
        /// <typeparam name="T">The derived Attribute class that to be retrieved</typeparam>
        /// <param name="assembly">Source assembly</param>
        /// <returns>An attribute type T associated with the assembly, or null if not available</returns>
        public static T GetAssemblyAttribute<T>(System.Reflection.Assembly assembly) where T : Attribute
        {
            if (null == assembly) { return null; }

            // Attributes of a reflection-only assembly cannot be instantiated by
            // GetCustomAttributes. This branch rebuilds the first match by calling its constructor
            // with the recorded arguments. Named property values are not applied.
            if (assembly.ReflectionOnly)
            {
                IList<CustomAttributeData> attData = CustomAttributeData.GetCustomAttributes(assembly);

                if (null == attData) { return null; }

                for (int attDataIndex = 0; attDataIndex < attData.Count; attDataIndex++)
                {
                    ConstructorInfo constructorInfo = attData[attDataIndex].Constructor;

                    // Determine if the attribute data corresponds to the requested attribute type
                    if ((null != constructorInfo) && (constructorInfo.ReflectedType == typeof(T)))
                    {
                        List<object> arguments = new List<object>();
                        for (int argumentIndex = 0; argumentIndex < attData[attDataIndex].ConstructorArguments.Count; argumentIndex++)
                        {
                            arguments.Add(attData[attDataIndex].ConstructorArguments[argumentIndex].Value);
                        }
                        return (T)constructorInfo.Invoke(arguments.ToArray());
                    }
                }
                return null;  
            }
            else
            {
                object[] atts = assembly.GetCustomAttributes(typeof(T), false);
                // Gives null when the attribute is missing and also when it appears more than
                // once.
                if (null == atts || 1 != atts.Length) { return null; }

                return (T)atts[0];
            }
        }

        #endregion Assembly Attribute Helper

        #region Commandline helper

        /// <summary>
        /// Displays the copyright notice to the console.
        /// This overload is intended for use for reflection-only versions of an assembly, or for an affinage (e.g. QuantLab)
        /// </summary>
        /// <param name="asm">Source assembly</param>
        /// <param name="productRevision">The product revision to display</param>
        /// <param name="patchNumber">Calling assembly patch number</param>
        /// <param name="writer">TextWriter to write to</param>
        public static void DisplayConsoleCopyright(
            System.Reflection.Assembly asm,
            string productRevision, string patchNumber, 
            TextWriter writer)
        {
            if (null == writer)
            {
                throw new ArgumentNullException("writer");
            }

            AssemblyTitleAttribute title = Utilities.GetAssemblyAttribute<AssemblyTitleAttribute>(asm);
            AssemblyCopyrightAttribute copyright = Utilities.GetAssemblyAttribute<AssemblyCopyrightAttribute>(asm);

            string copyrightString = copyright.Copyright;

            // When writing to the console, the '©' character gets refontified as something else so we have to replace with "(C)"
            copyrightString = copyrightString.Replace("©", "(C)");

            StringBuilder builder = new StringBuilder(productRevision);
            if (!String.IsNullOrEmpty(patchNumber))
            {
                builder.Append(" ");
                builder.Append(patchNumber);
            }
            builder.Append(" (");
            builder.Append(typeof(PatchNumberAttribute).Assembly.GetName().Version.ToString());
            builder.Append(")");

            writer.WriteLine(Resources.ConsoleCopyright, title.Title, builder.ToString(), copyrightString);
        }

        #endregion Commandline helper

        #region Spectrum Helper Methods

        /// <summary>
        /// Finds peaks only in mass spectra. Any other spectrum gives null and its PeakList is left
        /// unchanged.
        /// </summary>
        public static IPeakList IntegrateSpectrum(ISpectrum spectrum, double heightAbsThreshold, double heightPctThreshold)
        {
            if (spectrum == null)
                throw new ArgumentNullException("spectrum");

            IPeakList peakList = null;

            if (spectrum is IMassSpectrum)
            {
                IFindPeaks peakFinder;
                // QuantSpectrum needs its own peak finder. All other mass spectra use the generic
                // one.
                if (spectrum is QuantSpectrum)
                {
                    peakFinder = new QuantFindPeaksMS();
                }
                else
                {
                    peakFinder = new FindPeaksMS();
                }
                FindPeaksMSParameters param = new FindPeaksMSParameters();
                param.PeakFilterParameters = new PSetMSPeakFilter();
                param.PeakFilterParameters.PeakHeightAbsThreshold = heightAbsThreshold;
                param.PeakFilterParameters.PeakHeightPctThreshold = heightPctThreshold;

                // TOF spectra also get default TOF peak-finder settings.
                if (spectrum is ITofSpectrum)
                    param.TOFParameters = new PSetTofPeakFinder();

                try
                {
                    peakFinder.FindPeaks(spectrum, param, out peakList);
                    // The result is stored on the spectrum as well as returned. If FindPeaks
                    // fails, the spectrum is not touched.
                    spectrum.PeakList = peakList;
                }
                catch (Exception e)
                {
                    Trace.WriteLineIf(ts.TraceError, e, CatError);
                    throw;
                }
            }

            return peakList;
        }

        #endregion

        #region Misc Helper Methods

        public static string GetInstrumentTypeDisplayName(InstrumentType instrument)
        {
            StringBuilder sb = new StringBuilder("InstrumentType_");
            sb.Append(instrument.ToString());
            // The resource key is "InstrumentType_" plus the enum name. A missing entry falls back
            // to the plain enum name.
            String value = Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils.Properties.Resources.ResourceManager.GetString(sb.ToString());
            if (null == value)
                value = instrument.ToString();
            return value;
        }

        public static void SetLeaseTimeZero()
        {
            Trace.WriteLineIf(ts.TraceVerbose, "the initial lease time span for an AppDomain to infinite.", CatVerbose);
            // A zero default lease time makes remoted objects in this AppDomain live with no lease
            // timeout. This must be set before any object is marshalled.
            System.Runtime.Remoting.Lifetime.LifetimeServices.LeaseTime = System.TimeSpan.Zero;
        }

        #endregion

        #region Plot Preferences Helper Methods

        public static void InitPlotPreferences(IFXData data, IPlotPreferences prefs)
        {
            // The data's own defaults are applied first; the branches below override only the axis
            // labels.
            data.InitializePlotPreferences(prefs);

            // The order matters if QuantMSChromatogram derives from QuantChromatogram: the more
            // specific type has to be tested first.
            if (data is QuantMassSpectrum)
            {
                prefs.YAxisLabel = EnumUtils.LocalizeEnumString(DataUnit.AbsoluteCounts);
                return;
            }
            if (data is QuantMSChromatogram)
            {
                prefs.YAxisLabel = EnumUtils.LocalizeEnumString(DataUnit.AbsoluteCounts);
                prefs.XAxisLabel = BaseUtilities.GetEnumString(DataValueType.ExtractedQualifier, DataValueType.Unknown, StringType.ShortAbbreviation, StringCasing.TitleCase, true);
                prefs.XAxisUnitLabel = GetUnitStringForAxis(DataUnit.Minutes);
                return;
            }
            if (data is QuantChromatogram)
            {
                prefs.YAxisLabel = EnumUtils.LocalizeEnumString(DataUnit.AbsoluteAbundance);
                prefs.XAxisLabel = BaseUtilities.GetEnumString(DataValueType.ExtractedQualifier, DataValueType.Unknown, StringType.ShortAbbreviation, StringCasing.TitleCase, true);
                prefs.XAxisUnitLabel = GetUnitStringForAxis(DataUnit.Minutes);
                return;
            }
            try
            {
                // Some data may fail to report X units; the generic axis then keeps the unit label
                // set by InitializePlotPreferences.
                prefs.XAxisUnitLabel = GetUnitStringForAxis(data.XUnitsAndPrecision.DataUnit);
            }
            catch
            {
                // Ignore exceptions and continue.
            }
        }

        public static string GetUnitStringForAxis(DataUnit unit)
        {
            // Time units use their own localized resource strings. Other units use an uppercase
            // medium abbreviation.
            if (unit == DataUnit.Minutes)
            {
                return Resources.AxisLabel_Miniutes;
            }
            else if (unit == DataUnit.Seconds)
            {
                return Resources.AxisLabel_Seconds;
            }

            return BaseUtilities.GetEnumString(unit, DataValueType.Unknown, StringType.MediumAbbreviation, StringCasing.Uppercase, true);
        }

        #endregion
    }
}
