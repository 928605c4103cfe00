using System;
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /**************************************************************************/
    /// <summary>
    /// This class keeps track of the full-path file name to be saved to the
    /// dataset graphics column for each type of graphics.
    /// </summary>
    /**************************************************************************/
    internal class FileNameMap
    {
        /**********************************************************************/
        /// <summary>
        /// A nested class that combines the graphic type (in the form of an
        /// enum) and keys (in the form of the object array) for looking up the
        /// file name in the dictionary.
        /// </summary>
        /**********************************************************************/
        private class Key : IComparable<Key>
        {
            // Member data.
            private ResultGraphicsType m_type;
            /// <summary>
            /// The key count depends on the type. SampleChromatogram reads two keys (batch,
            /// sample), the compound graphics read three (batch, sample, compound), and
            /// PeakQualifierChromatogram reads four (adding qualifier).
            /// </summary>
            private object[] m_keys;

            // Methods.
            internal Key(ResultGraphicsType type, object[] keys)
            {
                this.m_type = type;
                this.m_keys = keys;
            }

            /// <summary>
            /// Orders by graphic type first, then key by key. Every key must be a boxed Int16,
            /// because unboxing to short throws InvalidCastException for any other boxed type. The
            /// loop runs over this key's length, so the other key needs at least as many elements.
            /// </summary>
            int IComparable<Key>.CompareTo(Key key)
            {
                int result = m_type.CompareTo(key.m_type);

                if (result == 0)
                {
                    for (int i = 0; i < m_keys.Length; i++)
                    {
                        // Both shorts widen to int before subtracting, so the difference cannot
                        // overflow. For example, 3 - 7 gives -4, which orders this key first.
                        result = (short)m_keys[i] - (short)key.m_keys[i];
                        if (result != 0)
                            break;
                    }
                }

                return result;
            }

            /******************************************************************/
            /// <summary>
            /// Set the graphic file name in the dataset received for the type of
            /// graphics.
            /// </summary>
            /// <remarks>
            /// Called near the end of report generation. This method should be
            /// called after the graphics has been created. Also, the method
            /// should be called only once for each of the entries in the
            /// dictionary.
            /// We must be very robust here. There may be cases where a row for
            /// one type of graphics is not present in the dataset. For example,
            /// peak qualifier chromatogram and row is not present because there
            /// is not usable result present. The design is to simply not display
            /// the row or the missing graphics.
            /// </remarks>
            /// <param name="dataset">result dataset</param>
            /// <param name="fileName">full-path file name for the graphics</param>
            /******************************************************************/
            internal void SetGraphicsColumn(
                    QuantitationDataSet dataset, 
                    string fileName)
            {
                // Each case writes only one column of one row. When the row lookup returns null,
                // the file name is dropped without error and the graphic is simply not shown.
                switch (m_type)
                {
                    case ResultGraphicsType.SampleChromatogram:
                        QuantitationDataSet.BatchRow batchRow =
                                dataset.Batch.FindByBatchIDSampleID(
                                        (Int16)m_keys[0], (Int16)m_keys[1]);
                        // should not be null, unless CSV dataset was filtered manually.
                        if (batchRow != null)
                            batchRow.GraphicSampleChromatogram = fileName;
                        break;
                    case ResultGraphicsType.TargetCompoundCalibration:
                        QuantitationDataSet.TargetCompoundRow calRow =
                                dataset.TargetCompound.FindByBatchIDSampleIDCompoundID(
                                        (Int16)m_keys[0], (Int16)m_keys[1], (Int16)m_keys[2]);
                        // should not be null, unless CSV dataset was filtered manually.
                        if (calRow != null)
                            calRow.GraphicTargetCompoundCalibration = fileName;
                        break;
                    case ResultGraphicsType.PeakChromatogram:
                        QuantitationDataSet.TargetCompoundRow compoundRow =
                                dataset.TargetCompound.FindByBatchIDSampleIDCompoundID(
                                        (Int16)m_keys[0], (Int16)m_keys[1], (Int16)m_keys[2]);
                        // should not be null, unless CSV dataset was filtered manually.
                        if (compoundRow != null)
                            compoundRow.GraphicPeakChromatogram = fileName;
                        break;
                    case ResultGraphicsType.PeakSpectrum:
                        QuantitationDataSet.TargetCompoundRow spectrumRow =
                                dataset.TargetCompound.FindByBatchIDSampleIDCompoundID(
                                        (Int16)m_keys[0], (Int16)m_keys[1], (Int16)m_keys[2]);
                        // should not be null, unless CSV dataset was filtered manually.
                        if (spectrumRow != null)
                            spectrumRow.GraphicPeakSpectrum = fileName;
                        break;
                    case ResultGraphicsType.PeakQualifiers:
                        QuantitationDataSet.TargetCompoundRow qualColsRow =
                                dataset.TargetCompound.FindByBatchIDSampleIDCompoundID(
                                        (Int16)m_keys[0], (Int16)m_keys[1], (Int16)m_keys[2]);
                        // should not be null, unless CSV dataset was filtered manually.
                        if (qualColsRow != null)
                            qualColsRow.GraphicPeakQualifiers = fileName;
                        break;
                    case ResultGraphicsType.PeakQualifierChromatogram:
                        QuantitationDataSet.TargetQualifierRow qualChromsRow =
                                dataset.TargetQualifier.FindByBatchIDSampleIDCompoundIDQualifierID(
                                        (Int16)m_keys[0], (Int16)m_keys[1], (Int16)m_keys[2], (Int16)m_keys[3]);
                        // A qualifier row can be missing when there is no usable qualifier result,
                        // so this null check is the expected path rather than an exceptional one.
                        if (qualChromsRow != null)
                            qualChromsRow.GraphicPeakQualifierChromatogram = fileName;
                        break;
                    // Graphic types without a column here are ignored, so adding an entry of such
                    // a type has no effect on the dataset.
                    default:
                        break;
                }
            }
        }

        // Member data
        private SortedDictionary<Key, String> m_fileNames;

        /**********************************************************************/
        /// <summary>
        /// FileNameMap class constructor. The constructor initializes the
        /// dictionary for keeping the file names.
        /// </summary>
        /**********************************************************************/
        internal FileNameMap()
        {
            m_fileNames = new SortedDictionary<Key, string>();
        }

        /**********************************************************************/
        /// <summary>
        /// FileNameMap class finalizer.
        /// </summary>
        /**********************************************************************/
        ~FileNameMap()
        {
        }

        /**********************************************************************/
        /// <summary>
        /// Dispose of all of the resources
        /// </summary>
        /**********************************************************************/
        internal void Dispose()
        {
            // After Dispose the field is null, so a later Clear, Add or SetGraphicsColumns call
            // throws NullReferenceException.
            if (m_fileNames != null)
            {
                m_fileNames.Clear();
                m_fileNames = null;
            }
            GC.SuppressFinalize(this);
        }

        /**********************************************************************/
        /// <summary>
        /// Clears the dictionary.
        /// </summary>
        /**********************************************************************/
        internal void Clear()
        {
            m_fileNames.Clear();
        }

        /**********************************************************************/
        /// <summary>
        /// Add a name to the dictionary with the specified keys.
        /// </summary>
        /// <param name="type">graphics type</param>
        /// <param name="keys">array of keys</param>
        /// <param name="fileName">graphics_file_name</param>
        /**********************************************************************/
        internal void Add(ResultGraphicsType type, object[] keys, string fileName)
        {
            Key key = new Key(type, keys);
            // The sorted dictionary matches entries by CompareTo, so the same type and key values
            // give one entry. The indexer assigns rather than adds, so it never throws on an
            // existing entry.
            m_fileNames[key] = fileName;
        }

        /**********************************************************************/
        /// <summary>
        /// Loops through all of the map entries and sets them in the dataset.
        /// </summary>
        /// <param name="dataset">results dataset</param>
        /**********************************************************************/
        internal void SetGraphicsColumns(QuantitationDataSet dataset)
        {
            // SetGraphicsColumn only writes to the dataset and never changes this dictionary, so
            // reading values while enumerating the keys is allowed.
            foreach (Key key in m_fileNames.Keys)
            {
                key.SetGraphicsColumn(dataset, m_fileNames[key]);
            }
        }
    }
}
