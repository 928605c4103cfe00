using System;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils.Properties;
using System.Globalization;
using System.Windows.Forms;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
    /// <summary>
    /// Object to encapsulate information used to filter a list of compounds 
    /// based on the compound's time segment.
    /// </summary>
    public struct TimeSegmentFilterInfo : IComparable<TimeSegmentFilterInfo>
    {
        /// <summary>
        /// Initializes a new instance of the <b>TimeSegmentFilterInfo</b> struct.
        /// </summary>
        public TimeSegmentFilterInfo(CompoundFilterType type, int timeSegment)
        {
            // The segment is stored as given and is only read for FilterByCompound.
            m_type = type;
            m_timeSegment = timeSegment;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeSegmentFilterInfo"/> structure.
        /// </summary>
        /// <param name="row">
        /// The <see cref="QuantitationDataSet.TargetCompoundRow"/> from which to extract the
        /// time segment.
        /// </param>
        public TimeSegmentFilterInfo(QuantitationDataSet.TargetCompoundRow row)
        {
            if (row == null) throw new ArgumentNullException("row");
            
            // The null test comes first because reading a null column of a typed row throws.
            if (row.IsTimeSegmentNull())
            {
                m_type = CompoundFilterType.FilterNoTimeSegment;
                // -1 only fills the field. Matches, Equals, GetHashCode and CompareTo all ignore
                // the segment for FilterNoTimeSegment.
                m_timeSegment = -1;
            }
            else
            {
                // Filtering by a specific segment reuses FilterByCompound; there is no separate
                // type for it.
                m_type = CompoundFilterType.FilterByCompound;
                m_timeSegment = row.TimeSegment;
            }
        }

        /// <summary>
        /// Gets or sets the type of filtering to perform.
        /// </summary>
        public CompoundFilterType Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        /// <summary>
        /// Gets or sets the time segment that the compounds to retrieve 
        /// must have.
        /// </summary>
        public int TimeSegment
        {
            get { return m_timeSegment; }
            set { m_timeSegment = value; }
        }

        /// <summary>
        /// Determines if this TimeSegmentFilterInfo is able to cause the specified 
        /// CompoundKey to be selected.
        /// </summary>
        /// <param name="key"></param>
        /// <returns>
        /// The result will be either True or False; True if the key should be 
        /// in the filtered list of compounds; False if the key should not be 
        /// in the filtered list of compounds.
        /// </returns>
        public bool Matches(CompoundKey key)
        {
            switch (m_type)
            {
                case CompoundFilterType.NoFiltering:
                    return true;

                case CompoundFilterType.FilterByCompound:
                    // The null test comes first because reading Value of an empty nullable throws.
                    return key.TimeSegment != null && m_timeSegment == key.TimeSegment.Value;

                case CompoundFilterType.FilterNoTimeSegment:
                    // Keeps only compounds that have no time segment.
                    return key.TimeSegment == null;

                default:
                    // Filter types not listed here match nothing.
                    return false;
            }
        }

        /// <summary>
        /// Determines if this TimeSegmentFilterInfo is able to cause the specified
        /// row to be returned by a filtered list of compounds.
        /// </summary>
        /// <param name="row">The <see cref="QuantitationDataSet.TargetCompoundRow"/> to
        /// use for comparison purposes.</param>
        /// <returns>
        /// The result will be either True or False; True if the row should be 
        /// in the filtered list of compounds; False if the row should not be 
        /// in the filtered list of compounds.
        /// </returns>
        public bool Matches(QuantitationDataSet.TargetCompoundRow row)
        {
            // A null row simply does not match. The row constructor throws instead.
            if (row == null) return false;
            
            switch (m_type)
            {
                case CompoundFilterType.NoFiltering:
                    return true;

                case CompoundFilterType.FilterNoTimeSegment:
                    return row.IsTimeSegmentNull();

                case CompoundFilterType.FilterByCompound:
                    // The null test comes first, as in the constructor.
                    return !row.IsTimeSegmentNull() && row.TimeSegment == m_timeSegment;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Gets the hash code for the <b>TimeSegmentFilterInfo</b>.
        /// </summary>
        /// <remarks>
        /// Part of collection contracts; ensures that the <b>Equals</b> method
        /// returns consistent results.
        /// </remarks>
        /// <returns>
        /// A hash code for the current <b>TimeSegmentFilterInfo</b>.
        /// </returns>
        public override int GetHashCode()
        {
            // The type goes into the upper 16 bits and, for FilterByCompound, the segment into the
            // lower bits. For example, type value 2 with segment 3 gives 0x20003. An int's hash is
            // its own value, so segments of 65536 or more reach into the type bits. That can only
            // make hashes collide, because Equals still compares both fields.
            int key = ((int) m_type) << 16;
            if (CompoundFilterType.FilterByCompound == m_type)
            {                
                key |= m_timeSegment.GetHashCode();
            }

            return key;
        }

        /// <summary>
        /// Determines whether this instance and a specified object,
        /// which must also be a <b>TimeSegmentFilterInfo</b> structure, 
        /// have the same value.
        /// </summary>
        /// <param name="info">
        /// <b>TimeSegmentFilterInfo</b> structure to compare to the current instance.
        /// </param>
        /// <returns></returns>
        public bool Equals(TimeSegmentFilterInfo info)
        {
            // The segment is compared only for FilterByCompound, so the -1 filler set for rows
            // without a segment never affects equality.
            return (m_type == info.m_type) && (CompoundFilterType.FilterByCompound != m_type || m_timeSegment == info.m_timeSegment);
        }


        /// <summary>
        /// Determines whether this instance and a specified object have the same value.
        /// </summary>
        /// <param name="obj">
        /// The <b>Object</b> to compare.
        /// </param>
        public override bool Equals(object obj)
        {
            if (!(obj is TimeSegmentFilterInfo)) return false;
            return Equals((TimeSegmentFilterInfo) obj);
        }

        #region IComparable Members

        /// <summary>
        /// Compares the current instance with another object of the same type and returns
        /// an integer that indicates whether the current instance precedes, follows,
        /// or occurs in the same position in the sort orders as the other object.
        /// </summary>
        /// <param name="other">
        /// The <b>TimeSegmentFilterInfo</b> structure to compare to the current instance.
        /// </param>
        public int CompareTo(TimeSegmentFilterInfo other)
        {
            // Sorts by the enum's numeric value first, then by segment within FilterByCompound.
            int result = ((int) m_type) - ((int) other.m_type);
            if (result == 0 && CompoundFilterType.FilterByCompound == m_type)
            {
                // For example, segment 4 against 7 gives -3, so segment 4 sorts first.
                result = m_timeSegment - other.m_timeSegment;
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the 
        /// current instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents the current 
        /// instance.
        /// </returns>
        public override string ToString()
        {
            switch (m_type)
            {
                case CompoundFilterType.NoFiltering:
                    return Properties.Resources.Label_All;

                case CompoundFilterType.FilterByCompound:
                    // The segment is display text, so it is formatted with the current UI culture.
                    return m_timeSegment.ToString(CultureInfo.CurrentUICulture);
                
                case CompoundFilterType.FilterNoTimeSegment:
                    return Properties.Resources.Label_None;

                default:
                    // Filter types not listed here display as empty text.
                    return string.Empty;
            }
        }

        /// <summary>
        /// Indicates whether the value of the specified <b>TimeSegmentFilterInfo</b>
        /// structures are equal.
        /// </summary>
        /// <param name="tsfi1">
        /// <b>TimeSegmentFilterInfo</b> structure to compare to <i>tsfi2</i>.
        /// </param>
        /// <param name="tsfi2">
        /// <b>TimeSegmentFilterInfo</b> structure to compare to <i>tsfi1</i>.
        /// </param>
        /// <returns>
        /// True if the <b>TimeSegmentFilterInfo</b> structures are equal; False otherwise.
        /// </returns>
        public static bool operator == (TimeSegmentFilterInfo tsfi1, TimeSegmentFilterInfo tsfi2)
        {
            return tsfi1.Equals(tsfi2);
        }

        /// <summary>
        /// Indicates whether the value of the specified <b>TimeSegmentFilterInfo</b>
        /// structures are <i>not</i> equal.
        /// </summary>
        /// <param name="tsfi1">
        /// <b>TimeSegmentFilterInfo</b> structure to compare to <i>tsfi2</i>.
        /// </param>
        /// <param name="tsfi2">
        /// <b>TimeSegmentFilterInfo</b> structure to compare to <i>tsfi1</i>.
        /// </param>        
        /// <returns>
        /// True if the <b>TimeSegmentFilterInfo</b> structures are <i>not</i>
        /// equal; False otherwise.
        /// </returns>
        public static bool operator != (TimeSegmentFilterInfo tsfi1, TimeSegmentFilterInfo tsfi2)
        {
            return !tsfi1.Equals(tsfi2);
        }

        /// <summary>
        /// Type of filtering to perform.
        /// </summary>
        private CompoundFilterType m_type;

        /// <summary>
        /// Time segment that the compounds to retrieve must have.
        /// </summary>
        private int m_timeSegment;
    }
}
