namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis
{
    /// <summary>Indicates the the processing state of the object for which the property is required.</summary>
    public enum ProcessingState
    { 
        /// <summary>Indicates that the <see cref="Sample"/> has not been proccessed.</summary>
        Initialized=0, 
        /// <summary>Indicates that the <see cref="Sample"/> has been proccessed.</summary>
        Processed=1, 
        /// <summary>Indicates that the <see cref="Sample"/> has required processing that is not completed.</summary>
        Dirty=2,
        /// <summary>Indicates that the <see cref="Sample"/> has been quantitated without errors.</summary>
        QuantitatedSuccess=3,
        /// <summary>Indicates that the <see cref="Sample"/> has been quantitated with errors.</summary>
        QuantitatedError=4
    }
}
