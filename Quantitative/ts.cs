/*
 * Exposes the levels of one TraceSwitch named QuantUIUtils as static flags, which the helpers pass
 * to Trace.WriteLineIf; tracing is therefore controlled by configuring that switch.
 */
using System.Diagnostics;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
	internal class ts
	{
		private const string TraceSwitchName = "QuantUIUtils";

		private static TraceSwitch	_ts = new TraceSwitch(TraceSwitchName, TraceSwitchName + " trace switch");

		private ts()
		{
		}

		internal static bool TraceError	
		{
			get {return _ts.TraceError;}
		}

		internal static bool TraceWarning
		{
			get {return _ts.TraceWarning;}
		}

		internal static bool TraceInfo
		{
			get {return _ts.TraceInfo;}
		}
        internal static bool TraceVerbose
        {
            get { return _ts.TraceVerbose; }
        }

        internal static bool TraceEnterFinish
        {
            // Entry and exit traces share the Info level, so they appear whenever the switch is
            // set to Info or Verbose.
            get { return ts.TraceInfo; }   
        }
	}
}
