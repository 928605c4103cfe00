using System;


namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
    /// <summary>
    /// Object to encapsulate information used to filter a list of compounds 
    /// based on the compound's internal standard.
    /// </summary>
    public struct ISTDFilterInfo : IComparable<ISTDFilterInfo>
    {
        /// <summary>
        /// Initializes a new instance of the <b>ISTDFilterInfo</b> struct.
        /// </summary>
        /// <param name="type">
        /// Type of filtering to perform.
        /// </param>
        /// <param name="istdCompoundId">
        /// Compound ID of the internal standard used for filtering.
        /// </param>
        /// <param name="compoundName">
        /// Compound name of the internal standard used for filtering.
        /// </param>
        public ISTDFilterInfo(CompoundFilterType type, short istdCompoundId, string compoundName)
        {
            // No checks are made here. The ID and name are stored whatever the type, but they are
            // only used for FilterByCompound.
            m_type = type;
            m_compoundId = istdCompoundId;
            m_compoundName = compoundName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ISTDFilterInfo"/> structure.
        /// </summary>
        /// <param name="istd">The <see cref="QuantitationDataSet.TargetCompoundRow"/>
        ///  from which to extract the information used to filter.</param>
        /// <exception cref="ArgumentNullException">Thrown if <b>null</b> is supplied for
        /// <i>istd</i>.</exception>
        public ISTDFilterInfo(QuantitationDataSet.TargetCompoundRow istd)
        {
            if (istd == null) throw new ArgumentNullException("istd");
            
            // A row always gives a by-compound filter whose ID is that row's own compound ID, so
            // the row is treated as the internal standard itself.
            m_type = CompoundFilterType.FilterByCompound;
            m_compoundId = istd.CompoundID;
            // The name stays null when the row has none. ToString then returns null.
            m_compoundName = istd.IsCompoundNameNull() ? null : istd.CompoundName;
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
        /// Gets or sets the compound ID of the internal standard.
        /// </summary>
        public short CompoundId
        {
            get { return m_compoundId; }
            set { m_compoundId = value; }
        }

        /// <summary>
        /// Gets or sets the compound name of the internal standard.
        /// </summary>
        public string CompoundName
        {
            get { return m_compoundName; }
            set { m_compoundName = value; }
        }

        /// <summary>
        /// Determines if this ISTDFilterInfo is able to cause the specified 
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

                case CompoundFilterType.FilterNoIstd:                    
                    // Keeps only compounds that have no internal standard.
                    return key.IstdCompoundId == null;

                case CompoundFilterType.FilterByCompound:                    
                    // The null test comes first because reading Value of an empty nullable throws.
                    return key.IstdCompoundId != null && m_compoundId == key.IstdCompoundId.Value;

                default:                    
                    // Filter types not listed here match nothing.
                    return false;
            }
        }

        /// <summary>
        /// Determines if this ISTDFilterInfo is able to cause the specified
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

                case CompoundFilterType.FilterNoIstd:                    
                    return row.IsISTDCompoundIDNull(); 

                case CompoundFilterType.FilterByCompound:                    
                    // The null test comes first because reading a null column of a typed row
                    // throws.
                    return !row.IsISTDCompoundIDNull() && row.ISTDCompoundID == m_compoundId;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Gets the hash code for the <b>ISTDFilterInfo</b>.
        /// </summary>
        /// <remarks>
        /// Part of collection contracts; ensures that the <b>Equals</b> method
        /// returns consistent results.
        /// </remarks>
        /// <returns>
        /// A hash code for the current <b>ISTDFilterInfo</b>.
        /// </returns>
        public override int GetHashCode()
        {
            // The type goes into the upper 16 bits and, for by-compound filters only, the ID hash
            // goes into the lower bits. For example, type value 2 with ID 5 gives 0x20005. Leaving
            // the ID out for other types keeps the hash consistent with Equals.
            int key = ((int) m_type) << 16;
            if (CompoundFilterType.FilterByCompound == m_type)
            {                
                key |= m_compoundId.GetHashCode();
            }

            return key;
        }

        /// <summary>
        /// Determines whether this instance and a specified object,
        /// which must also be an <b>ISTDFilterInfo</b> structure, 
        /// have the same value.
        /// </summary>
        /// <param name="obj">
        /// Object to compare to the current instance.
        /// </param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (!(obj is ISTDFilterInfo)) return false;

            return Equals((ISTDFilterInfo) obj);
        }

        /// <summary>
        /// Determines whether this instance and a specified object,
        /// which must also be an <b>ISTDFilterInfo</b> structure, 
        /// have the same value.
        /// </summary>
        /// <param name="info">
        /// <b>ISTDFilterInfo</b> structure to compare to the current instance.
        /// </param>
        /// <returns></returns>
        public bool Equals(ISTDFilterInfo info)
        {
            // The ID is compared only for FilterByCompound. Two NoFiltering filters with different
            // stored IDs are therefore equal. The name is never compared.
            return (m_type == info.m_type) && (CompoundFilterType.FilterByCompound != m_type || m_compoundId == info.m_compoundId);
        }

        #region IComparable Members

        /// <summary>
        /// Compares the current instance with another object of the same type and returns
        /// an integer that indicates whether the current instance precedes, follows,
        /// or occurs in the same position in the sort orders as the other object.
        /// </summary>
        /// <param name="other">
        /// The <b>ISTDFilterInfo</b> structure to compare to the current instance.
        /// </param>
        public int CompareTo(ISTDFilterInfo other)
        {
            // Sorts by the enum's numeric value first, then by ID within FilterByCompound. Both
            // IDs are shorts widened to int, so the difference cannot overflow: -32768 minus 32767
            // gives -65535.
            int result = ((int) m_type) - ((int) other.m_type);
            if (result == 0 && CompoundFilterType.FilterByCompound == m_type)
            {
                result = m_compoundId - other.m_compoundId;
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
                    // This may be null when the filter was built from a row with no compound name.
                    return m_compoundName;

                case CompoundFilterType.FilterNoIstd:
                    return Properties.Resources.Label_None;

                default:
                    // Filter types not listed here display as empty text.
                    return string.Empty;
            }
        }

        /// <summary>
        /// Indicates whether the value of the specified <b>ISTDFilterInfo</b>
        /// structures are equal.
        /// </summary>
        /// <param name="i1">
        /// <b>ISTDFilterInfo</b> structure to compare to <i>i2</i>.
        /// </param>
        /// <param name="i2">
        /// <b>ISTDFilterInfo</b> structure to compare to <i>i1</i>.
        /// </param>        
        public static bool operator ==(ISTDFilterInfo i1, ISTDFilterInfo i2)
        {
            return i1.Equals(i2);
        }

        /// <summary>
        /// Indicates whether the value of the specified <b>ISTDFilterInfo</b>
        /// structures are <i>not</i> equal.
        /// </summary>
        /// <param name="i1">
        /// <b>ISTDFilterInfo</b> structure to compare to <i>i2</i>.
        /// </param>
        /// <param name="i2">
        /// <b>ISTDFilterInfo</b> structure to compare to <i>i1</i>.
        /// </param>        
        public static bool operator !=(ISTDFilterInfo i1, ISTDFilterInfo i2)
        {
            return !i1.Equals(i2);
        }

        /// <summary>
        /// Type of filtering to perform.
        /// </summary>
        private CompoundFilterType m_type;
        
        /// <summary>
        /// Compound ID of the internal standard.
        /// </summary>
        private short m_compoundId;

        /// <summary>
        /// Compound name of the internal standard.
        /// </summary>
        private string m_compoundName;
    }
}
