namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration
{
    /// <summary>
    /// Number formats per category of numbers and instrument type.
    /// </summary>
    public static class NumberFormats
    {
        private static InstrumentType s_coreInstrumentType = InstrumentType.Unknown;

        /// <summary>
        /// Sets the instrument type whose formats are used where a caller passes
        /// <see cref="InstrumentType.Unknown"/>.
        /// </summary>
        public static void InitCoreLibrary(InstrumentType instrumentType)
        {
            s_coreInstrumentType = instrumentType;
        }

        /// <summary>
        /// Times get three decimals; masses four on high-resolution (time-of-flight) instruments,
        /// else two.
        /// </summary>
        public static string GetCategoryNumberFormat(InstrumentType instrumentType, NumericColumnCategory category)
        {
            if (instrumentType == InstrumentType.Unknown)
            {
                instrumentType = s_coreInstrumentType;
            }
            if (category == NumericColumnCategory.Mass)
            {
                return (instrumentType == InstrumentType.TOF || instrumentType == InstrumentType.QTOF) ? "0.0000" : "0.00";
            }
            return "0.000";
        }
    }
}
