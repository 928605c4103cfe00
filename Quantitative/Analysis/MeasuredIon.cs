/*
 * Tracks peak finding and optional manual integration for one compound's chromatogram, leaving the
 * chromatogram, the integrator and the per-step hooks to subclasses. FindPeaks caches its peak
 * list: it runs the integrator once, replays a stored manual baseline if one is set, computes
 * signal-to-noise and marks the state processed. Later calls return the cached list or rethrow a
 * cached error. ManualIntegrate stores the baseline endpoints and the selected peak, and
 * ClearManualIntegration drops them and reruns FindPeaks. Spectral components and peak purity come
 * from the target peak, which is the user-selected peak or the peak at the primary peak's
 * retention time.
 */
#define TRACE
using System;using System.Collections;using System.Collections.Generic;using System.Diagnostics;using System.Globalization;using System.Text;using Agilent.MassSpectrometry.DataAnalysis;namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis{public abstract class MeasuredIon:BatchAnalysisBase{internal const double INFINITE_SIGNAL_TO_NOISE = double.PositiveInfinity;const string CatBase = "BatchAnalysis.MeasuredIon";const string CatInfo = "[INFO] BatchAnalysis.MeasuredIon";const string CatError = "[ERROR] BatchAnalysis.MeasuredIon";const string CatWarning = "[WARNING] BatchAnalysis.MeasuredIon";Compound compound;IChromPeakList peakList;string integrationErrorMsg;bool manuallyIntegrated;IChromPeak userSelectedPeak;double xStart;double yStart;double xEnd;double yEnd;List<Component> spectralComponents;Component targetComponent;public abstract double Response{get;}protected abstract void ClearManualIntegrationImpl();protected abstract void InitManualIntegration();protected abstract void OnFindPeaksStarting_();protected abstract void OnFindPeaksCompleted_(IPeakList peakList);protected abstract void OnManualIntegrationStarting_(IPeakList peakList,double xStart,double yStart,double xEnd,double yEnd);protected abstract void OnManualIntegrationCompleted_(IPeakList peakList);internal abstract void UpdatePeakAttributes();protected abstract void VerifyManuallyIntegratedPeak();protected abstract void SetQuantitationMessage(string msg);protected abstract IChromatogram GetChromatogram();protected abstract IIntegrator GetIntegrator();protected MeasuredIon(Compound compound){this.compound = compound;this.peakList = null;this.integrationErrorMsg = null;this.manuallyIntegrated = false;this.userSelectedPeak = null;}protected override void Dispose(bool disposing){if(disposing){peakList = null;}base.Dispose(disposing);}protected override string ErrorCategory{get{return CatError;}}protected override string WarningCategory{get{return CatWarning;}}protected override string InfoCategory{get{return CatInfo;}}public Compound Compound{get{return compound;}}public override BatchDataSet DataSet{get{return compound.DataSet;}}public bool ManuallyIntegrated{get{return manuallyIntegrated;}}public IChromPeak UserSelectedPeak{get{return userSelectedPeak;}}public short UserSelectedPeakIndex{get{short index=-1;if(userSelectedPeak!=null&&peakList!=null){short i=0;foreach(IChromPeak peak in peakList){if(peak==userSelectedPeak){index=i;break;}i++;}}return index;}}public string IntegrationErrorMessage{get{return integrationErrorMsg;}}public event ManualIntegrationEventHandler ManualIntegrationChanged;public event ManualIntegrationEventHandler ManualIntegrationCleared;public Component[] SpectralComponents{get{if(spectralComponents==null){return new Component[0];}return spectralComponents.ToArray();}}public Component TargetComponent{get{return targetComponent;}}protected double XStart{get{return xStart;}}protected double YStart{get{return yStart;}}protected double XEnd{get{return xEnd;}}protected double YEnd{get{return yEnd;}}
/// <summary>
/// Work happens only while peakList is null, so ClearResults, ClearManualIntegration and failures
/// force a rerun. The hooks bracket integrator.FindPeaks. With no stored baseline, integrator
/// errors and empty lists are failures; with one, the manual integration is replayed on the found
/// peaks and replaces userSelectedPeak.
/// </summary>
public IChromPeakList FindPeaks(){TraceInfoMessage("Peak finding");if(peakList==null){ClearQuantitationMessage();try{IChromatogram chromatogram=GetChromatogram();IIntegrator integrator=GetIntegrator();OnFindPeaksStarting_();peakList=integrator.FindPeaks(chromatogram);OnFindPeaksCompleted_(peakList);if(!manuallyIntegrated){
// A nonzero LastError or zero peaks throws, and the catch below then clears peakList so the next
// call retries.
ILastOperation lastOp=peakList as ILastOperation;if(lastOp!=null&&lastOp.LastError!=0){throw new ApplicationException(string.Format(CultureInfo.CurrentUICulture,Properties.Resources.Msg_IntegratorError,lastOp.LastError,lastOp.LastErrorMessage));}if(peakList.Count==0){throw new RecoverableQuantitationException(Properties.Resources.Msg_NoPeaksFound);}}else{userSelectedPeak=integrator.ManualIntegrate(chromatogram,xStart,yStart,xEnd,yEnd,ref peakList);TraceManualIntegrationDone();}ComputeSignalToNoise(chromatogram);
// The catch records the message (suppressed for blank samples), clears peakList and rethrows as
// RecoverableQuantitationException, wrapping other types. The else-if rethrows a message recorded
// while a peak list is still cached.
State=ProcessingState.Processed;TraceInfoMessage("Finished peak finding");}
catch(Exception ex){SetIntegrationMessage(ex.Message);TraceException("Failed to find peaks",ex);peakList=null;if(ex is RecoverableQuantitationException){throw;}else{throw new RecoverableQuantitationException(ex.Message);}}}else if(integrationErrorMsg!=null){TraceErrorMessage("Cached integrator error message"+integrationErrorMsg);throw new RecoverableQuantitationException(integrationErrorMsg);}else{TraceInfoMessage("Skipping peak finding");}return peakList;}public IChromPeak[] GetPeaksInRange(double xMin,double xMax){return PeakUtil.GetPeaksInRange(peakList,xMin,xMax).ToArray();}
/// <summary>
/// Any failure goes to HandleManualIntegrationError. The endpoint fields and the flag are assigned
/// only after the integrator and the completed hook succeed.
/// </summary>
public void ManualIntegrate(double xStart,double yStart,double xEnd,double yEnd){ClearQuantitationMessage();try{if(ts.TraceInfo){Trace.WriteLine("Manually integrating "+TraceString);Trace.WriteLine(FormatBaselineString(xStart,yStart,xEnd,yEnd));}//~ If peak list empty or compound not integrated, find peaks
// Unlike FindPeaks, integrator errors or an empty list here are only traced as warnings, so manual
// integration goes ahead even when automatic finding failed or found nothing.
IChromatogram chromatogram=GetChromatogram();IIntegrator integrator=GetIntegrator();if(peakList==null||IsDirty()){peakList=integrator.FindPeaks(chromatogram);ILastOperation lastOp=peakList as ILastOperation;if(lastOp!=null&&lastOp.LastError!=0){TraceWarningMessage(string.Format(CultureInfo.InvariantCulture,Properties.Resources.Msg_IntegratorError,lastOp.LastError,lastOp.LastErrorMessage));}else if(peakList.Count==0){TraceWarningMessage(Properties.Resources.Msg_NoPeaksFound);}}OnManualIntegrationStarting_(peakList,xStart,yStart,xEnd,yEnd);userSelectedPeak=integrator.ManualIntegrate(chromatogram,xStart,yStart,xEnd,yEnd,ref peakList);
// When quantitating by height with a vertical baseline (xStart equal to xEnd), the peak's height
// is forced to zero and its apex is set to the baseline value at its center.
if(this.Compound.CompoundRow.QuantitateByHeight&&xStart==xEnd){userSelectedPeak.Height=0;userSelectedPeak.MaxY=userSelectedPeak.BaselineAtCenterX;}OnManualIntegrationCompleted_(peakList);//~ Save params
// Order matters: the fields must be set before TraceManualIntegrationDone reads them. The flag is
// already true, so OnManualIntegrationChanged raises ManualIntegrationChanged rather than
// ManualIntegrationCleared.
this.xStart=xStart;this.yStart=yStart;this.xEnd=xEnd;this.yEnd=yEnd;this.manuallyIntegrated=true;ComputeSignalToNoise(chromatogram);State=ProcessingState.Processed;OnManualIntegrationChanged();VerifyManuallyIntegratedPeak();TraceManualIntegrationDone();}
catch(Exception ex){HandleManualIntegrationError(ex);}
}// ManualIntegrate()
/// <summary>
/// Nulling peakList makes FindPeaks rerun, and because the flag is now false it does automatic
/// integration. A failure from either call surfaces as ApplicationCommandException and skips the
/// cleared event.
/// </summary>
public void ClearManualIntegration(){TraceInfoMessage("Clearing manually integrated");peakList=null;this.manuallyIntegrated=false;this.userSelectedPeak=null;try{ClearManualIntegrationImpl();FindPeaks();}catch(Exception ex){throw new ApplicationCommandException(ex.Message);}OnManualIntegrationChanged();TraceInfoMessage("Finished clearing manually integrated");
}public void FindSpectralComponents(){IChromPeak targetPeak=null;FindSpectralComponentsImpl(out targetPeak);}
/// <summary>
/// targetPeak stays null unless the scan type is spectral. Deconvolution fills spectralComponents
/// and may replace targetComponent through ref.
/// </summary>
void FindSpectralComponentsImpl(out IChromPeak targetPeak){targetPeak=null;QuantitationDataSet.TargetCompoundRow compoundRow=this.Compound.CompoundRow;
// Each spectral flag is tested with its own bitwise AND, so a scan type that also carries other
// flags qualifies if any one of the four is set. Peaks are found on demand first.
ScanType scanType=Enums.ParseScanType(compoundRow.ScanType);if((scanType&ScanType.Quant_Spectral_Uncalibrated_No_ISTD)>0||(scanType&ScanType.Quant_Spectral_Calibration_Using_Known_Conc)>0||(scanType&ScanType.Quant_Spectral_Calibration_Using_Known_Mass)>0||(scanType&ScanType.Quant_Spectral_Calibration_Using_QCheck_Standard)>0){if(peakList==null){FindPeaks();}targetPeak=GetTargetPeakFromPeakList();if(targetPeak!=null){spectralComponents=this.Compound.Sample.Deconvolution.GetSpectralComponents(targetPeak,compoundRow,ref targetComponent);}}}
/// <summary>
/// Handlers run only if the event raised (ManualIntegrationChanged while manually integrated, else
/// ManualIntegrationCleared) has subscribers; the timestamp is updated either way.
/// </summary>
protected virtual void OnManualIntegrationChanged(){if((this.manuallyIntegrated?ManualIntegrationChanged:ManualIntegrationCleared)!=null){
// While the handlers run, this ion listens to the compound's CompoundQuantitationFailed, so a
// failure raised during them clears the manual flag and the selected peak. The finally removes the
// listener even when a handler throws. Handler exceptions are recorded as integration messages,
// not rethrown.
try{this.Compound.CompoundQuantitationFailed+=new CompoundQuantitationEventHandler(CompoundQuantitationFailedEventHandler);if(this.manuallyIntegrated){ManualIntegrationChanged(this,EventArgs.Empty);}else{ManualIntegrationCleared(this,EventArgs.Empty);}}catch(Exception ex){SetIntegrationMessage(ex.Message);TraceErrorMessage(ex.Message);}finally{this.Compound.CompoundQuantitationFailed-=new CompoundQuantitationEventHandler(CompoundQuantitationFailedEventHandler);}}// endif handlers != null
//~ Track last analysis
this.Compound.Sample.Batch.BatchAttributes.AnalysisTimeStamp=DateTime.Now;}private void CompoundQuantitationFailedEventHandler(object sender,EventArgs args){Compound compound=sender as Compound;
// Reacts only when the sender is this ion's compound.
if(this.Compound==compound){this.manuallyIntegrated=false;this.userSelectedPeak=null;}}//~ Clear results
//~ Won't throw exceptions.
internal void ClearResults(){TraceInfoMessage("Clearing results");peakList=null;ClearQuantitationMessage();userSelectedPeak=null;State=ProcessingState.Initialized;}
/// <summary>
/// Leaves the ion Dirty, with no peak list or selected peak, and records the message. It then
/// always throws ApplicationCommandException with the original exception as the inner one.
/// </summary>
internal void HandleManualIntegrationError(Exception e){TraceException("Manual integration failed",e);peakList=null;ClearQuantitationMessage();userSelectedPeak=null;
InitManualIntegration();
State=ProcessingState.Dirty;
// The endpoint overload of InitManualIntegration only stores the baseline, so the next FindPeaks
// replays it. UpdateOnManualPeakSelection also picks a cached peak and raises the change event.
SetIntegrationMessage(e.Message);throw new ApplicationCommandException(Properties.Resources.Msg_ManualIntegrationFailed,e);}protected void InitManualIntegration(double xStart,double yStart,double xEnd,double yEnd){this.manuallyIntegrated=true;this.xStart=xStart;this.yStart=yStart;this.xEnd=xEnd;this.yEnd=yEnd;}protected void UpdateOnManualPeakSelection(double xStart,double yStart,double xEnd,double yEnd){this.manuallyIntegrated=true;this.xStart=xStart;this.yStart=yStart;this.xEnd=xEnd;this.yEnd=yEnd;CacheManuallySelectedPeak();OnManualIntegrationChanged();}void CacheManuallySelectedPeak(){if(peakList!=null){
// The first peak in list order whose CenterX lies in [xStart, xEnd], inclusive, is chosen. For
// example, xStart 2.0 and xEnd 2.5 with centers 1.9, 2.1 and 2.4 select 2.1. If nothing matches,
// userSelectedPeak keeps its prior value.
foreach(IChromPeak peak in peakList){double peakCenter=peak.CenterX;if(xStart<=peakCenter&&peakCenter<=xEnd){userSelectedPeak=peak;break;}}}
}
/// <summary>
/// True only for Blank and DoubleBlank samples, for which SetIntegrationMessage stores null instead
/// of the message.
/// </summary>
protected bool IgnoreIntegrationErrors(){SampleType sampleType=this.Compound.Sample.SampleType;return SampleType.Blank==sampleType||SampleType.DoubleBlank==sampleType;}
protected virtual void ClearQuantitationMessage(){integrationErrorMsg=null;}
/// <summary>
/// A null message also clears the cached error, so FindPeaks won't rethrow it. The subclass
/// receives the same, possibly null, value.
/// </summary>
void SetIntegrationMessage(string msg){integrationErrorMsg=IgnoreIntegrationErrors()?null:msg;SetQuantitationMessage(integrationErrorMsg);}
/// <summary>
/// A user-selected peak wins. Otherwise the first peak whose center lies within 0.0001 of the
/// primary retention time is used: 3.2000 matches 3.20005 but not 3.2002. Returns null when nothing
/// matches or no peak list is cached.
/// </summary>
protected virtual IChromPeak GetTargetPeakFromPeakList(){IChromPeak targetPeak=null;if(userSelectedPeak!=null){targetPeak=userSelectedPeak;}else{QuantitationDataSet.PeakRow primaryPeak=DataSet.FindPrimaryPeak(compound.CompoundRow);if(primaryPeak!=null&&peakList!=null){double retentionTime=primaryPeak.RetentionTime;foreach(IChromPeak peak in peakList){double delta=Math.Abs(retentionTime-peak.CenterX);if(delta<0.0001){targetPeak=peak;break;}}}}return targetPeak;}
/// <summary>
/// The shift is the ISTD peak's center minus its expected retention time; for example, expected
/// 5.00 and found 5.03 gives +0.03. It is 0 without a time reference, without an ISTD row or
/// without a peak. An unset, area or height criterion takes the largest peak, and any other
/// criterion takes the nearest one. ISTD FindPeaks may integrate and throw.
/// </summary>
internal double GetRetentionTimeShift(){double shift=0;if(compound.HasTimeReference){Compound istd=compound.GetISTD();QuantitationDataSet.TargetCompoundRow istdRow=istd.CompoundRow;if(istdRow!=null){IChromPeakList istdPeaks=istd.Quantifier.FindPeaks();IChromPeak istdPeak=null;if(istdRow.IsPeakSelectionCriterionNull()||istdRow.PeakSelectionCriterion==PeakSelectionCriterion.GreatestArea.ToString()||istdRow.PeakSelectionCriterion==PeakSelectionCriterion.GreatestHeight.ToString()){istdPeak=PeakUtil.GetLargestPeak(istdPeaks,istdRow.QuantitateByHeight);}else{istdPeak=PeakUtil.GetNearestPeak(istdPeaks,istdRow.RetentionTime);}if(istdPeak!=null){shift=istdPeak.CenterX-istdRow.RetentionTime;}}}return shift;}
/// <summary>
/// Runs only when a minimum purity is set. It recomputes the spectral components, finding peaks if
/// needed, and writes Purity only when both components and a target peak exist; otherwise Purity is
/// left unchanged.
/// </summary>
protected void UpdatePeakPurity(QuantitationDataSet.PeakRow peakRow){QuantitationDataSet.TargetCompoundRow compoundRow=peakRow.TargetCompoundRowParent;if(!compoundRow.IsMinimumPercentPurityNull()){IChromPeak targetPeak=null;FindSpectralComponentsImpl(out targetPeak);if(spectralComponents!=null&&spectralComponents.Count>0&&targetPeak!=null){peakRow.Purity=this.Compound.Sample.Deconvolution.ComputePeakPurity(targetPeak,compoundRow,spectralComponents,targetComponent);}}}
/// <summary>
/// Per-compound algorithm and multiplier override the method defaults. The peak list is attached to
/// the chromatogram before the regions and SNR are computed. Failures are only traced, so SNR never
/// fails peak finding.
/// </summary>
void ComputeSignalToNoise(IChromatogram chromatogram){try{QuantitationDataSet.TargetCompoundRow compoundRow=this.Compound.CompoundRow;NoiseType noiseType=Enums.ParseNoiseType(compoundRow.IsNoiseAlgorithmTypeNull()?MethodSetupConfig.NoiseAlgorithmType:compoundRow.NoiseAlgorithmType);double multiplier=compoundRow.IsNoiseStandardDeviationMultiplierNull()?MethodSetupConfig.NoiseStandardDeviationMultiplier:compoundRow.NoiseStandardDeviationMultiplier;chromatogram.PeakList=peakList;RangeCollection noiseRegions=GetNoiseRegions(chromatogram);SNRCalculator.ComputeSignalToNoise(chromatogram,noiseRegions,noiseType,multiplier);}catch(Exception ex){TraceErrorMessage("Signal-to-Noise calculation failed: "+ex.Message);}}
/// <summary>
/// Configured regions are used as acquisition time in minutes. If none are set, the calculator
/// derives regions from the chromatogram instead of the empty collection.
/// </summary>
RangeCollection GetNoiseRegions(IChromatogram chrom){RangeCollection regions=new RangeCollection();regions.DataValueType=DataValueType.AcqTime;regions.DataUnit=DataUnit.Minutes;DoubleRange[] ranges=this.Compound.CompoundRow.ParseNoiseRegions();if(ranges!=null&&ranges.Length>0){foreach(DoubleRange range in ranges){SNRCalculator.AddNoiseRegion(range.Min,range.Max,regions);}}else{regions=SNRCalculator.GetNoiseRegions(chrom);}return regions;}
void TraceManualIntegrationDone(){if(ts.TraceInfo){Trace.WriteLine("Manually integrated "+TraceString);Trace.WriteLine(FormatBaselineString(xStart,yStart,xEnd,yEnd));}}
string FormatBaselineString(double x1,double y1,double x2,double y2){StringBuilder sb=new StringBuilder(100);sb.Append("Manual integration baseline: xStart=");sb.Append(x1);sb.Append(", yStart=");sb.Append(y1);sb.Append(", xEnd=");sb.Append(x2);sb.Append(", yEnd=");sb.Append(y2);return sb.ToString();}
}}
