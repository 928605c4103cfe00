using System;
using System.Collections.Generic;
using Agilent.MassSpectrometry.DataAnalysis;
using System.IO;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
    /// <summary>
    /// A serializable class that holds spectrum data to be passed across process boundaries
    /// </summary>
    [Serializable]
	public sealed class SpectrumTransfer
    {
        /// <summary>
        /// X and Y arrays are parallel: GetBasePeak and Normalize index both by the length of the X
        /// array, so the Y array must be at least as long.
        /// </summary>
        private double[] m_xvalues;
        private double[] m_yvalues;

        /// <summary>
        /// Cached base peak. Null means not yet computed; Normalize clears it so the next
        /// GetBasePeak rescans the rescaled values.
        /// </summary>
        private double? m_basePeakX;
        private double? m_basePeakY;

        private string m_title;

        private double? m_retentionTime;
        private double? m_collisionEnergy;
        private string m_instrumentType;
        private IonPolarity? m_ionPolarity;
        private double? m_ionizationEnergy;
        private IonizationMode? m_ionizationMode;
        private string m_origin;
        private string m_owner;
        private string m_sampleId;
        private MSScanType? m_scanType;
        private double? m_selectedMz;
        private ChromatographyType? m_chromatographyType;
        private bool m_isAccurateMass;
        private double? m_signalToNoise;
        /// <summary>
        /// Peak list kept apart from the raw XY points. It stays null when the source gives no
        /// peaks, and PeakCount then reports 0.
        /// </summary>
        private List<PEAK> m_peaks;

        /// <summary>
        /// A PEAK actually is a pair of doubles (in x and y coordinates)
        /// </summary>
        [Serializable]
        private struct PEAK
        {
            internal double x;   // mz value of peak
            internal double y;   // intensity value of peak
        }

        /// <summary>
        /// Default constructor that sets the fields to null for optional fields.
        /// </summary>
        public SpectrumTransfer()
        {
            m_basePeakX = null;
            m_basePeakY = null;
            m_retentionTime = null;
            m_collisionEnergy = null;
            m_instrumentType = null;
            m_ionPolarity = null;
            m_ionizationEnergy = null;
            m_ionizationMode = null;
            m_origin = null;
            m_owner = null;
            m_sampleId = null;
            m_scanType = null;
            m_selectedMz = null;
            m_chromatographyType = null;
            m_signalToNoise = null;
        }

        /// <summary>
        /// Constructs a SpectrumTransfer from a given Agilent.MassSpectrometry.DataAnalysis.Spectrum
        /// </summary>
        /// <param name="spectrum">The given Spectrum. This must not be null.</param>
        public SpectrumTransfer(Agilent.MassSpectrometry.DataAnalysis.ISpectrum spectrum)
        {
            // The spectrum is dereferenced without a check, so a null argument throws
            // NullReferenceException here.
            m_title = spectrum.Title;

            IXYStore xyStore = spectrum.XYStore;
            int len = spectrum.Count;

            m_xvalues = new double[len];
            m_yvalues = new double[len];
            for (int i = 0; i < len; ++i)
            {
                double x, y;
                xyStore.GetPoint(i, out x, out y);
                m_xvalues[i] = x;
                m_yvalues[i] = y;
            }
			
			//attempt to set optional data regarding the spectrum samples run conditions that 
			//may be available the Spectrum.Description
			ISpecDescription desc = spectrum.Description;
			// A retention time is taken only when there is exactly one acquisition range; none or
			// several leave it null. For example, a range of 5.0 to 5.2 gives 5.1.
			if (null != desc && null != desc.AcqTimeRanges && 1 == desc.AcqTimeRanges.Count)
			{
				IRange range = desc.AcqTimeRanges[0];
                m_retentionTime = (range.Start + range.End) / 2;
			}
			// This cast yields null when desc is null, so the block is skipped without a separate
			// null check.
			IMassSpecDescription massSpecRun = desc as IMassSpecDescription;
            if (null != massSpecRun)
			{
                IMSDetails details = massSpecRun.MSDetails;
				if (null != details)
				{
					// A dynamic collision energy has no single value. A value of 0.0 is treated as
					// not recorded, so both cases leave the field null.
					if (!details.CollisionEnergyIsDynamic && 0.0 != details.CollisionEnergy)
					{
						m_collisionEnergy = details.CollisionEnergy;
					}
				    m_ionPolarity = details.IonPolarity;
                    m_scanType = details.MSScanType;
                    if (Agilent.MassSpectrometry.DataAnalysis.IonizationMode.Unspecified != details.IonizationMode)
                    {
                        m_ionizationMode = details.IonizationMode;
                    }
                    // A selected m/z is recorded only for scan types that isolate a precursor, and
                    // only when there is exactly one m/z range. It is taken as the range midpoint;
                    // for example, 300.0 to 301.0 gives 300.5.
                    if (MSScanType.MultipleReaction == details.MSScanType || MSScanType.ProductIon == details.MSScanType
                          || MSScanType.PrecursorIon == details.MSScanType)
                    {
                        if (null != details.MZOfInterest && 1 == details.MZOfInterest.Count)
                        {
                            m_selectedMz = (details.MZOfInterest[0].Start + details.MZOfInterest[0].End) / 2;
                        }
                    }
				}
			}

			IDataSource dataSource = (null != desc) ? desc.DataSource : null;
			if (null != dataSource)
			{
				string sourcePath = dataSource.SourcePath;
				try
				{
					// The path must be an existing directory before the instrument type and
					// chromatography type are read from it. Otherwise both stay null.
					if (!string.IsNullOrEmpty(sourcePath) && Directory.Exists(sourcePath))
					{
                        m_instrumentType = ArcherUtil.ReadInstrumentType(sourcePath);
                        m_chromatographyType = ArcherUtil.GetChromatographyType(sourcePath);
					}
				}
                catch (IOException)
                {
                    // ignore exceptions
                    // caused by source path pointing to a relative path/file, which
                    // typically happens with mslibraries. We are in trouble if we
                    // don't check and catch
                }
			}

			IPeakList peakList = spectrum.PeakList;
            if (null != peakList)
            {
                int numPeaks = peakList.Count;
                m_peaks = new List<PEAK>(numPeaks);

                for (int i = 0; i < numPeaks; ++i)
                {
                    IPeak sourcePeak = peakList[i];

                    PEAK peak;
                    peak.x = sourcePeak.CenterX;
                    // The stored intensity is the absolute apex: peak height plus the baseline
                    // under the peak center. For example, a height of 900 over a baseline of 100
                    // stores 1000.
                    peak.y = sourcePeak.Height + sourcePeak.BaselineAtCenterX;
                    m_peaks.Add(peak);
                }
            }
        }

        /// <summary>
        /// Constructs a SpectrumTransfer from a given Agilent.MassSpectrometry.DataAnalysis.Component
        /// </summary>
        /// <param name="component">The given Component. This must not be null.</param>
        /// <param name="title">A title for the spectrum.</param>
        public SpectrumTransfer(Agilent.MassSpectrometry.DataAnalysis.Component component, string title)
        {
            // component and spectrum.BasePeak are dereferenced without checks, so the component
            // must carry a spectrum with a base peak.
            ComponentSpectrum spectrum = component.Spectrum;

            double[] xvalues = spectrum.MZValues;
            if (null != xvalues)
            {
                m_xvalues = new double[xvalues.Length];
                m_yvalues = new double[xvalues.Length];
                // Abundances is indexed by the length of the m/z array, so it must be at least
                // that long or IndexOutOfRangeException is thrown. When the m/z array is null,
                // both XY arrays stay null and Count is 0.
                for (int i = 0; i < xvalues.Length; ++i)
                {
                    m_xvalues[i] = xvalues[i];
                    m_yvalues[i] = spectrum.Abundances[i];
                }
            }
            m_title = title;

            IonPeak ionPeak = spectrum.BasePeak.IonPeak;
            m_retentionTime = ionPeak.RetentionTime;

            m_ionPolarity = ionPeak.Polarity;
            m_scanType = ionPeak.ScanType;
            // An MzOfInterest of 0.0 is treated as not set, so the selected m/z stays null.
            if (0.0 != ionPeak.MzOfInterest)
            {
                m_selectedMz = ionPeak.MzOfInterest;
            }

            if (null != ionPeak.ChromRegion && null != ionPeak.ChromRegion.ChromData)
            {
                string sourcePath = ionPeak.ChromRegion.ChromData.DataAccess.DataFileName;
				try
				{
					if (!string.IsNullOrEmpty(sourcePath) && Directory.Exists(sourcePath))
					{
                        m_instrumentType = ArcherUtil.ReadInstrumentType(sourcePath);
                        m_chromatographyType = ArcherUtil.GetChromatographyType(sourcePath);
					}
				}
                catch (IOException)
                {
                    // ignore exceptions
                    // caused by source path pointing to a relative path/file, which
                    // typically happens with mslibraries. We are in trouble if we
                    // don't check and catch
                }
            }

            SpectrumPeak[] spectrumPeaks = spectrum.SpectrumPeaks;
            if (null != spectrumPeaks)
            {
                m_peaks = new List<PEAK>();
                for (int i = 0, count = spectrumPeaks.Length; i < count; ++i)
                {
                    PEAK peak;
                    peak.x = spectrumPeaks[i].MZ;
                    peak.y = spectrumPeaks[i].Abundance;

                    m_peaks.Add(peak);
                }
            }

            m_signalToNoise = ionPeak.SignalToNoise;
            m_isAccurateMass = component.IsAccurateMass;
        }

        /// <summary>
        /// Constructs a SpectrumTransfer from a given set of xy values and a title
        /// </summary>
        /// <param name="xvalues">The XValues for the spectrum</param>
        /// <param name="yvalues">The YValues for the spectrum</param>
        /// <param name="title">The title for the spectrum</param>
        public SpectrumTransfer(double[] xvalues, double[] yvalues, string title)
        {
            // The caller's arrays are stored directly, not copied. Later changes to them,
            // including those made by Normalize, are seen on both sides.
            m_xvalues = xvalues;
            m_yvalues = yvalues;
            m_title = title;
        }

        /// <summary>
        /// Constructs a SpectrumTransfer from an NIST Library search
        /// </summary>
        /// <param name="library">The nist library in which to look up the spectrum</param>
        /// <param name="specid">The id of the spectrum to look up in the library</param>
        public SpectrumTransfer(INistLibrarySearch library, ISpectrumId specid)
        {
            library.GetSpectrum(specid, out m_xvalues, out m_yvalues);
            LibraryCompoundInfo compoundInfo = library.GetCompoundInfo(specid);
            m_title = compoundInfo.CompoundName;

            // Only a MassSpecLibrary supplies per-spectrum metadata. Other INistLibrarySearch
            // sources give just the XY data and the title.
            MassSpecLibrary massSpecLibrary = library as MassSpecLibrary;
            if (null != massSpecLibrary)
            {
                LibraryDataSet.SpectrumRow row = massSpecLibrary.GetSpectrumById(specid);
                if (!row.IsAcqRetentionTimeNull())
                {
                    m_retentionTime = row.AcqRetentionTime;
                }
                if (!row.IsCollisionEnergyNull())
                {
                    m_collisionEnergy = row.CollisionEnergy;
                }
                if (!row.IsInstrumentTypeNull())
                {
                    m_instrumentType = row.InstrumentType;
                }
                if (!row.IsIonPolarityNull())
                {
                    try
                    {
                        // The parse ignores case. Text that does not name an enum member leaves
                        // the field null instead of failing the whole construction.
                        m_ionPolarity = (IonPolarity)Enum.Parse(typeof(IonPolarity), row.IonPolarity, true);
                    }
                    catch (ArgumentException) { } // if value cannot be parsed, don't assign it
                }
                if (!row.IsIonizationEnergyNull())
                {
                    m_ionizationEnergy = row.IonizationEnergy;
                }
                if (!row.IsIonizationTypeNull())
                {
                    try
                    {
                        m_ionizationMode = (IonizationMode)Enum.Parse(typeof(IonizationMode), row.IonizationType, true);
                    }
                    catch (ArgumentException) { } // if value cannot be parsed, don't assign it
                }
                if (!row.IsOriginNull())
                {
                    m_origin = row.Origin;
                }
                if (!row.IsOwnerNull())
                {
                    m_owner = row.Owner;
                }
                if (!row.IsSampleIDNull())
                {
                    m_sampleId = row.SampleID;
                }
                if (!row.IsScanTypeNull())
                {
                    try
                    {
                        m_scanType = (MSScanType)Enum.Parse(typeof(MSScanType), row.ScanType, true);
                    }
                    catch (ArgumentException) { } // if value cannot be parsed, don't assign it
                }
                if (!row.IsSelectedMZNull())
                {
                    m_selectedMz = row.SelectedMZ;
                }
                if (!row.IsSeparationTypeNull())
                {
                    try
                    {
                        m_chromatographyType = (ChromatographyType)Enum.Parse(typeof(ChromatographyType), row.SeparationType, true);
                    }
                    catch (ArgumentException) { } // if value cannot be parsed, don't assign it
                }
            }
        }

        /// <summary>
        /// Cloning constructor
        /// </summary>
        /// <param name="transfer">The spectrum transfer to clone from</param>
        public SpectrumTransfer(SpectrumTransfer transfer)
        {
            // Arrays and peaks get new storage so the clone can be normalized without touching the
            // source; the other fields are values or strings.
            if (null != transfer.m_xvalues)
            {
                int len = transfer.m_xvalues.Length;
                m_xvalues = new double[len];
                Array.Copy(transfer.m_xvalues, m_xvalues, len);
            }
            if (null != transfer.m_yvalues)
            {
                int len = transfer.m_yvalues.Length;
                m_yvalues = new double[len];
                Array.Copy(transfer.m_yvalues, m_yvalues, len);
            }
            m_basePeakX = transfer.m_basePeakX;
            m_basePeakY = transfer.m_basePeakY;
            m_title = transfer.m_title;
            m_retentionTime = transfer.m_retentionTime;
            m_collisionEnergy = transfer.m_collisionEnergy;
            m_instrumentType = transfer.m_instrumentType;
            m_ionPolarity = transfer.m_ionPolarity;
            m_ionizationEnergy = transfer.m_ionizationEnergy;
            m_ionizationMode = transfer.m_ionizationMode;
            m_origin = transfer.m_origin;
            m_owner = transfer.m_owner;
            m_sampleId = transfer.m_sampleId;
            m_scanType = transfer.m_scanType;
            m_selectedMz = transfer.m_selectedMz;
            m_chromatographyType = transfer.m_chromatographyType;
            m_signalToNoise = transfer.m_signalToNoise;
            m_isAccurateMass = transfer.m_isAccurateMass;
            if (null != transfer.m_peaks)
            {
                m_peaks = new List<PEAK>(transfer.m_peaks.Count);
                for (int i = 0; i < transfer.m_peaks.Count; ++i)
                {
                    PEAK peak;
                    peak.x = transfer.m_peaks[i].x;
                    peak.y = transfer.m_peaks[i].y;
                    m_peaks.Add(peak);
                }
            }
        }

        /// <summary>
        /// Clones Methods
        /// </summary>
        /// <returns></returns>
        public SpectrumTransfer Clone()
        {
            return new SpectrumTransfer(this);
        }

        /// <summary>
        /// Normalizes Yvalues based on maximum intensity. There is change in
        /// BasePeakY and BasePeakX when normalization is applied.
        /// </summary>
        /// <param name="max"></param>
        public void Normalize(double max)
        {
           // The base peak, not the max argument, is the divisor. After scaling, the most intense
           // point equals max; for example, with a base peak of 2000 and max 100, a value of 500
           // becomes 25.
           double? x, y;
           GetBasePeak(out x, out y);
           
           // When there is no XY data there is no base peak, and nothing is scaled.
           if (!y.HasValue)
           {
                return;
           }

           for (int index = 0; index < m_yvalues.Length; index++)
           {
               m_yvalues[index] = (m_yvalues[index]/y.Value)*max;
           }

            // Peaks are divided by the XY base peak, not the tallest peak, so the peak heights may
            // exceed max.
            if (null != m_peaks)
            {
                for (int i = 0; i < m_peaks.Count; ++i)
                {
                    PEAK peak = m_peaks[i];
                    peak.y = (m_peaks[i].y / y.Value) * max;
                    m_peaks[i] = peak;
                }
            }

           // This clears the stale cached base peak; the next GetBasePeak recomputes it from the
           // scaled values.
           m_basePeakY = m_basePeakX = null;
        }

        /// <summary>
        /// Gets the title of the spectrum. The title may be null.
        /// </summary>
        public string Title
        {
            get { return m_title; }
            set { m_title = value; }
        }

        /// <summary>
        /// Gets the number of xy pairs in the spectrum.
        /// </summary>
        public int Count
        {
            get
            {
                if (null == m_xvalues)
                {
                    return 0;
                }
                return m_xvalues.Length;
            }
        }

        /// <summary>
        /// Gets the XValues array for the spectrum.
        /// </summary>
        public double[] XValues
        {
            get { return m_xvalues; }
        }

        /// <summary>
        /// Gets the YValues array for the spectrum.
        /// </summary>
        public double[] YValues
        {
            get { return m_yvalues; }
        }

        /// <summary>
        /// Gets a specified X value
        /// </summary>
        /// <param name="index">The index of the desired XValue. This must be within the range of zero to Count - 1.</param>
        /// <returns>The specified XValue</returns>
        public double GetX(int index)
        {
            return m_xvalues[index];
        }

        /// <summary>
        /// Gets a specified Y value
        /// </summary>
        /// <param name="index">The index of the desired YValue. This must be within the range of zero to Count - 1.</param>
        /// <returns>The specified YValue</returns>
        public double GetY(int index)
        {
            return m_yvalues[index];
        }

        /// <summary>
        /// Gets the minimum X value for the spectrum.
        /// </summary>
        /// <returns>
        /// The minimum X value for the spectrum.
        /// <para>Returns null if the spectrum has no XYData.</para>
        /// </returns>
        public double? GetMinX()
        {
            // The first and last X values are taken as the minimum and maximum, so X must be
            // sorted ascending.
            if (null != m_xvalues && 0 < m_xvalues.Length)
            {
                return m_xvalues[0];
            }
            return null;
        }

        /// <summary>
        /// Gets the maximum X value for the spectrum.
        /// </summary>
        /// <returns>
        /// The maximum X value for the spectrum.
        /// <para>Returns null if the spectrum has no XYData.</para>
        /// </returns>
        public double? GetMaxX()
        {
            if (null != m_xvalues && 0 < m_xvalues.Length)
            {
                return m_xvalues[m_xvalues.Length - 1];
            }
            return null;
        }

        /// <summary>
        /// Determine the base peak of the spectrum
        /// </summary>
        /// <param name="x">Out param: the x coordinate of the most intense spectrum value. This is null if the spectrum contains no xy data.</param>
        /// <param name="y">Out param: the y coordinate of the most intense spectrum value. This is null if the spectrum contains no xy data.</param>
        public void GetBasePeak(out double? x, out double? y)
        {
            if (null == m_basePeakX || null == m_basePeakY)
            {
                int len = (null != m_xvalues) ? m_xvalues.Length : 0;
                for (int i = 0; i < len; ++i)
                {
                    // Only a strictly greater Y replaces the current best, so on a tie the first
                    // point wins. A Y of NaN is taken only as the first point.
                    if (null != m_basePeakY && !(m_basePeakY.Value < m_yvalues[i]))
                    {
                        continue;
                    }

                    m_basePeakX = m_xvalues[i];
                    m_basePeakY = m_yvalues[i];
                }
            }
            x = m_basePeakX;
            y = m_basePeakY;
        }

        /// <summary>
        /// Gets or sets the retention time of the spectrum (in minutes).
        /// <para>Returns null if no retention time.</para>
        /// </summary>
        public double? RetentionTime
        {
            get { return m_retentionTime; }
            set { m_retentionTime = value; }
        }

        /// <summary>
        /// Gets or sets the collision energy (in electronvolts).
        /// <para>Returns null if no collision energy.</para>
        /// </summary>
        public double? CollisionEnergy
        {
            get { return m_collisionEnergy; }
            set { m_collisionEnergy = value; }
        }

        /// <summary>
        /// Gets or sets the instrument type.
        /// <para>Returns null if no instrument type.</para>
        /// </summary>
        public string InstrumentType
        {
            get { return m_instrumentType; }
            set { m_instrumentType = value; }
        }

        /// <summary>
        /// Gets or sets the ion polarity.
        /// <para>Returns null if unknown ion polarity.</para>
        /// </summary>
        public IonPolarity? IonPolarity
        {
            get { return m_ionPolarity; }
            set { m_ionPolarity = value; }
        }

        /// <summary>
        /// Gets or sets the ionization energy.
        /// <para>Returns null if no ionization energy.</para>
        /// </summary>
        public double? IonizationEnergy
        {
            get { return m_ionizationEnergy; }
            set { m_ionizationEnergy = value; }
        }

        /// <summary>
        /// Gets or sets the ionization mode.
        /// <para>Returns null if unknown ionization mode.</para>
        /// </summary>
        public IonizationMode? IonizationMode
        {
            get {  return m_ionizationMode;  }
            set { m_ionizationMode = value; }
        }

        /// <summary>
        /// Gets or sets the origin of the spectrum.
        /// <para>Returns null if not specified.</para>
        /// </summary>
        public string Origin
        {
            get { return m_origin; }
            set { m_origin = value; }
        }

        /// <summary>
        /// Gets or sets the owner of the spectrum.
        /// <para>Returns null if not specified.</para>
        /// </summary>
        public string Owner
        {
            get { return m_owner; }
            set { m_owner = value; }
        }

        /// <summary>
        /// Gets or sets the sample identifier of the spectrum.
        /// <para>Returns null if not specified.</para>
        /// </summary>
        public string SampleId
        {
            get { return m_sampleId; }
            set { m_sampleId = value; }
        }

        /// <summary>
        /// Gets or sets the scan type of the spectrum.
        /// <para>Returns null if unknown scan type.</para>
        /// </summary>
        public MSScanType? ScanType
        {
            get { return m_scanType; }
            set { m_scanType = value; }
        }

        /// <summary>
        /// Gets or sets the selected m/z.
        /// <para>Returns null if no selected m/z.</para>
        /// </summary>
        public double? SelectedMz
        {
            get { return m_selectedMz; }
            set { m_selectedMz = value; }
        }

        /// <summary>
        /// Gets or sets the chromatography type of the spectrum.
        /// <para>Returns null if unknown chromatography type.</para>
        /// </summary>
        public ChromatographyType? ChromatographyType
        {
            get { return m_chromatographyType; }
            set { m_chromatographyType = value; }
        }

        /// <summary>
        /// Gets or sets the signal to noise of the spectrum's Base Peak.
        /// <para>Returns null if no signal to noise data.</para>
        /// </summary>
        public double? SignalToNoise
        {
            get { return m_signalToNoise; }
            set { m_signalToNoise = value; }
        }

        /// <summary>
        /// Gets or sets whether spectrum comes from Accurate Mass.
        /// </summary>
        public bool IsAccurateMass
        {
            get { return m_isAccurateMass; }
            set { m_isAccurateMass = value; }
        }

        /// <summary>
        /// Gets the number of peaks in the spectrum.
        /// <para>Returns 0 if the spectrum contains no peaks.</para>
        /// </summary>
        public int PeakCount
        {
            get
            {
                if (null == m_peaks)
                {
                    return 0;
                }
                return m_peaks.Count;
            }
        }

        /// <summary>
        /// Gets a specified peak X value
        /// </summary>
        /// <param name="index">The index of the desired peak X value. This must be within the range of zero to PeakCount - 1.</param>
        /// <returns>The specified peak X value</returns>
        public double GetPeakX(int index)
        {
            return m_peaks[index].x;
        }

        /// <summary>
        /// Gets a specified peak Y value
        /// </summary>
        /// <param name="index">The index of the desired peak Y value. This must be within the range of zero to PeakCount - 1.</param>
        /// <returns>The specified peak Y value</returns>
        public double GetPeakY(int index)
        {
            return m_peaks[index].y;
        }
    }
}
