using System;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// What the plots of a view share: the context whose open batch they show and the instrument
    /// type that chooses their number formats.
    /// </summary>
    public class PresentationState : IDisposable
    {
        private AppCommandContext m_context;
        private readonly InstrumentType m_instrumentType;

        public PresentationState(AppCommandContext context, InstrumentType instrumentType)
        {
            m_context = context;
            m_instrumentType = instrumentType;
        }

        public AppCommandContext Context
        {
            get { return m_context; }
        }

        public InstrumentType InstrumentType
        {
            get { return m_instrumentType; }
        }

        /// <summary>Number format of a category of numbers (times, masses) for this instrument.</summary>
        public string GetNumberFormat(NumericColumnCategory category)
        {
            return Configuration.NumberFormats.GetCategoryNumberFormat(m_instrumentType, category);
        }

        /// <summary>Lets go of the context; the state is not used afterwards.</summary>
        public void Dispose()
        {
            m_context = null;
        }
    }
}
