/*
 * Extends a batch sample with a calibration level name and a CalibrationChanged event. The level
 * name is read from the sample's batch row. The base constructor has already built the compounds,
 * so Initialize can then subscribe to QuantitationChanged on the Target and ISTD compounds. Each
 * such change rebuilds the sample's aggregated quantitation message and raises CalibrationChanged
 * to listeners. The base class keeps its own handler on the same compound event, so both handlers
 * run. Dispose detaches this handler from every compound before the base class disposes them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Quantitation = Agilent.MassSpectrometry.DataAnalysis.Quantitative;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis
{
    /// <summary> Provides the processing framework for quantitative analysis of
    /// a batch sample.
    ///
    /// <para> For full-scan, SIM, and SRM sample types. </para>
    ///
    /// <para> Implements the IDisposable interface. </para>
    /// </summary>
    public class CalibrationSample : Sample
    {
        private const string CatBase = "BatchAnalysis.CalibrationSample";
        private const string CatInfo = "[INFO] " + CatBase;
        private const string CatError = "[ERROR] " + CatBase;
        private const string CatWarning = "[WARNING] " + CatBase;

        private string levelName;

        internal CalibrationSample(Batch batch, Quantitation.QuantitationDataSet.BatchRow sampleRow)
            : base (batch, sampleRow)
        {
            // The base constructor has already run, so SampleRow, SampleType and the compound
            // lists exist before Initialize subscribes. A null LevelName column is kept as null,
            // which InitCalibrationSampleTable rejects when this sample is grouped into a bracket.
            this.levelName = sampleRow.IsLevelNameNull() ?
                null : sampleRow.LevelName;
            this.Initialize();
            TraceInfoMessage("Created");
        }

        public CalibrationSample(Batch batch, Int16 sampleId)
            : base(batch, sampleId)
        {
            // Same setup as the internal constructor, but the row comes from the base lookup by
            // sample id, which throws ApplicationCommandException when the batch has no such
            // sample.
            this.levelName = this.SampleRow.IsLevelNameNull() ?
                null : this.SampleRow.LevelName;
            this.Initialize();
            TraceInfoMessage("Created");
        }

        //
        // Implements IDiposable.
        //
        protected override void  Dispose(bool disposing)
        {
            // Unsubscribing must come before base.Dispose, which disposes the compounds
            // themselves. It walks every compound in the sample, a superset of the compounds
            // Initialize subscribed to.
            if (disposing)
            {
                foreach (Compound compound in Compounds.Values)
                {
                    compound.QuantitationChanged -= new CompoundQuantitationEventHandler(this.UpdateOnCompoundQuantitationChange);
                }
            }
            base.Dispose(disposing);
        }

        protected override string ErrorCategory
        {
            get { return CatError; }
        }

        protected override string WarningCategory
        {
            get { return CatWarning; }
        }

        protected override string InfoCategory
        {
            get { return CatInfo; }
        }

        // Sample Properties
        public String LevelName
        {
            get { return this.levelName; }
        }

        protected override string GetTraceString()
        {
            StringBuilder builder = new StringBuilder(200);
            builder.Append(" CalibrationSample[ batchId = ");
            builder.Append(this.Batch.BatchID);
            builder.Append(", sampleId = ");
            builder.Append(this.SampleID);
            builder.Append(", sampleType = ");
            builder.Append((this.SampleType).ToString());
            builder.Append(", sampleName = ");
            builder.Append(this.SampleRow.IsSampleNameNull() ? Unknown :
                this.SampleRow.SampleName);
            builder.Append(", dataFile = ");
            builder.Append(this.SampleRow.IsDataFileNameNull() ? Unknown :
                this.SampleRow.DataFileName);
            builder.Append(", levelName = ");
            // A missing level name prints as empty text, not as Unknown. The base TraceString
            // caches the first result, so later edits to the row do not show.
            builder.Append(this.SampleRow.IsLevelNameNull() ? "" :
                this.SampleRow.LevelName);
            builder.Append(" ]");
            return builder.ToString();
        }

        
        #region Event: CalibrationChanged

        public event CalibrationChangedEventHandler CalibrationChanged;

        /// <summary>
        /// Raised synchronously on the thread that changed the compound. The null check skips the
        /// call when nobody listens.
        /// </summary>
        protected void OnCalibrationChanged()
        {
            if (this.CalibrationChanged != null)
            {
                this.CalibrationChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Helpers

        private void Initialize()
        {
            // Only Target-type compounds and ISTDs are watched. Changes on non-ISTD compounds of
            // other types never raise CalibrationChanged.
            List<Compound> compounds = this.GetCompounds(CompoundType.Target);
            compounds.AddRange(this.GetCompounds(CompoundType.ISTD));
            foreach (Compound compound in compounds)
            {
                compound.QuantitationChanged += new CompoundQuantitationEventHandler(this.UpdateOnCompoundQuantitationChange);
            }
        }

        /// <summary>
        /// Runs alongside the base class's own handler for the same compound event. The message is
        /// rebuilt there and again here before listeners hear of the change.
        /// </summary>
        private void UpdateOnCompoundQuantitationChange(object sender, EventArgs args)
        {
            TraceInfoMessage("Quantitation changed");
            this.UpdateQuantitationMessage();
            this.OnCalibrationChanged();
        }

        #endregion
    }
}
