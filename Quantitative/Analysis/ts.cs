/*
 * Reads the "BatchAnalysis" TraceSwitch and exposes its error, warning, info and verbose flags
 * through four static read-only properties.
 */
using System.Diagnostics;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis
{
	internal class ts
	{
		private static TraceSwitch traceSwitch =
			new TraceSwitch("BatchAnalysis", "BatchAnalysis trace switch");
		/// <summary>
		/// Each flag is copied once during static initialization, so the properties ignore any
		/// later change to the switch's Level.
		/// </summary>
		private static bool traceError = traceSwitch.TraceError;
		private static bool traceWarning = traceSwitch.TraceWarning;
		private static bool traceInfo = traceSwitch.TraceInfo;
		private static bool traceVerbose = traceSwitch.TraceVerbose;
		private const string TraceSwitchName="BatchAnalysis";

		internal static bool TraceError
		{ 
			get
			{
				return traceError;
			}
		}

		internal static bool TraceWarning
		{ 
			get
			{
				return traceWarning;
			}
		}

		internal static bool TraceInfo
		{ 
			get
			{
				return traceInfo;
			}
		}

		internal static bool TraceVerbose
		{ 
			get
			{
				return traceVerbose;
			}
		}
	}
}
