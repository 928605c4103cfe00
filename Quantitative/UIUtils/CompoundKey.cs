using System;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
    /// <summary>
    /// Object to encapsulate compound information that is used to single out a compound.
    /// </summary>
    public struct CompoundKey : System.IComparable<CompoundKey>
    {
        /// <summary>
        /// Constructs a new <b>CompoundKey</b> from the supplied
        /// target compound data row.
        /// </summary>
        /// <param name="row">
        /// <see cref="QuantitationDataSet.TargetCompoundRow"/> from which
        /// compound information should be extracted.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Thrown if <b>null</b> is supplied for <i>row</i>.
        /// </exception>
        public CompoundKey(QuantitationDataSet.TargetCompoundRow row)
        {
            // Null is rejected before any column is read, because the internal standard lookup
            // below also needs the row's table and its batch and sample IDs.
            if (row == null) throw new ArgumentNullException("row");

            m_compoundId = row.CompoundID;

            // Each nullable column is tested with its Is...Null method first, since reading a null
            // column of a typed row throws. The cast gives both branches of the conditional the
            // nullable type, which C# 4 requires here.
            m_timeSegment = row.IsTimeSegmentNull() ? (int?) null : row.TimeSegment;
            m_compoundGroup = row.IsCompoundGroupNull() ? null : row.CompoundGroup;
            m_compoundName = row.IsCompoundNameNull() ? null : row.CompoundName;
            m_retentionTime = row.IsRetentionTimeNull() ? (double?) null : row.RetentionTime;
            m_selectedMz = row.IsSelectedMZNull() ? (double?) null : row.SelectedMZ;
            m_mz = row.IsMZNull() ? (double?) null : row.MZ;
            m_userDefined = row.IsUserDefinedNull() ? null : row.UserDefined;
            m_istdCompoundId = row.IsISTDCompoundIDNull() ? (short?) null : row.ISTDCompoundID;

            // A struct constructor must assign every field, so this is set even when the row names
            // no internal standard.
            m_istdRetentionTime = null;
            if (m_istdCompoundId != null)
            {
                // The internal standard is looked up in the same table and in the same batch and
                // sample as this row. Only the compound ID differs.
                QuantitationDataSet.TargetCompoundDataTable table = (QuantitationDataSet.TargetCompoundDataTable) row.Table;
                QuantitationDataSet.TargetCompoundRow istdRow = table.FindByBatchIDSampleIDCompoundID(row.BatchID, row.SampleID, m_istdCompoundId.Value);
                // This stays null when the named internal standard has no row in this batch and
                // sample, or when that row has no retention time.
                m_istdRetentionTime = (istdRow == null || istdRow.IsRetentionTimeNull()) ? (double?) null : istdRow.RetentionTime;
            }
        }

        /// <summary>
        /// Gets an "empty" instance of <b>CompoundKey</b> that has a 
        /// <see cref="CompoundId"/> value of -1.
        /// </summary>
        /// <remarks>
        /// Does not modify or otherwise interact with the global compound table.
        /// </remarks>
        public static CompoundKey Empty
        {
            // This writes -1 to the shared static field on every read and returns a copy, since
            // structs are returned by value. Changing the copy leaves the shared instance alone.
            // All other fields keep their defaults of null or zero. A default CompoundKey has ID
            // 0, so it does not equal Empty.
            get
            {
                s_empty.m_compoundId = -1;
                return s_empty;
            }
        }

        /// <summary>
        /// Gets the compound ID associated with this instance.
        /// </summary>
        /// <seealso cref="QuantitationDataSet.TargetCompoundRow.CompoundID"/>
        public short CompoundId
        {
            get { return m_compoundId; }
        }

        /// <summary>
        /// Gets the time segment associated with the compound.
        /// </summary>
        /// <seealso cref="QuantitationDataSet.TargetCompoundRow.TimeSegment"/>
        /// <can_be_null/>
        public int? TimeSegment
        {
            get { return m_timeSegment; }
        }

        /// <summary>
        /// Gets the compound group associated with this instance.
        /// </summary>
        /// <seealso cref="QuantitationDataSet.TargetCompoundRow.CompoundGroup"/>
        /// <can_be_null/>
        public string CompoundGroup
        {
            get { return m_compoundGroup; }
        }

        /// <summary>
        /// Gets the compound name associated with this instance.
        /// </summary>
        /// <seealso cref="QuantitationDataSet.TargetCompoundRow.CompoundName"/>
        /// <can_be_null/>
        public string CompoundName
        {
            get { return m_compoundName; }
        }

        /// <summary>
        /// Gets the retention time associated with the compound.
        /// </summary>
        /// <seealso cref="QuantitationDataSet.TargetCompoundRow.RetentionTime"/>
        /// <can_be_null/>
        public double? RetentionTime
        {
            get { return m_retentionTime; }
        }

        /// <summary>
        /// Gets the <i>selected</i> mass-to-charge ratio associated with
        /// the compound.
        /// </summary>
        /// <seealso cref="QuantitationDataSet.TargetCompoundRow.SelectedMZ"/>
        /// <can_be_null/>
        public double? SelectedMz
        {
            get { return m_selectedMz; }
        }

        /// <summary>
        /// Gets the mass-to-charge ratio associated with the compound.
        /// </summary>
        /// <seealso cref="QuantitationDataSet.TargetCompoundRow.MZ"/>
        /// <can_be_null/>
        public double? Mz
        {
            get { return m_mz; }
        }

        /// <summary>
        /// Gets the user-defined compound value.
        /// </summary>
        /// <seealso cref="QuantitationDataSet.TargetCompoundRow.UserDefined"/>
        /// <can_be_null/>
        public string UserDefined
        {
            get { return m_userDefined; }
        }

        /// <summary>
        /// Gets the compound ID of the internal standard for
        /// the compound.
        /// </summary>
        /// <seealso cref="QuantitationDataSet.TargetCompoundRow.ISTDCompoundID"/>
        /// <can_be_null/>
        public short? IstdCompoundId
        {
            get { return m_istdCompoundId; }
        }

        /// <summary>
        /// Gets the retention time of the internal standard for
        /// the compound.
        /// </summary>
        /// <seealso cref="QuantitationDataSet.TargetCompoundRow.RetentionTime"/>
        /// <can_be_null/>
        public double? IstdRetentionTime
        {
            get { return m_istdRetentionTime; }
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the 
        /// current compound.
        /// </summary>
        public override string ToString()
        {
            // Returns null when the source row had no compound name.
            return m_compoundName;
        }

        /// <summary>
        /// Generates the hash code for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            // Only the compound ID is hashed. This matches Equals, which ignores every other
            // field.
            return m_compoundId.GetHashCode();
        }

        /// <summary>
        /// Determines whether this instance and a specified object,
        /// which must also be a <b>CompoundKey</b> structure, have
        /// the same value.
        /// </summary>
        /// <param name="obj">
        /// Object to compare to the current instance.
        /// </param>
        public override bool Equals(object obj)
        {
            if (!(obj is CompoundKey)) return false;

            return Equals((CompoundKey) obj);
        }

        /// <summary>
        /// Determines whether this instance and a specified object,
        /// which must also be a <b>CompoundKey</b> structure, have
        /// the same value.
        /// </summary>
        /// <remarks>
        /// This method overloads the type-specific <b>Equals</b>
        /// method for the <b>CompoundKey</b> structure. Its behavior is identical
        /// to <see cref="Equals(Object)"/>, except that the <i>ck</i>
        /// argument does not have to be cast as an <b>Object</b>.
        /// </remarks>
        /// <param name="ck">
        /// <b>CompoundKey</b> structure to compare to the current instance.
        /// </param>
        public bool Equals(CompoundKey ck)
        {
            // Identity is the compound ID alone. Keys from rows of different batches or samples
            // with the same ID are equal, even if their names or retention times differ.
            return (m_compoundId == ck.m_compoundId);
        }

        /// <summary>
        /// Indicates whether the value of the specified <b>CompoundKey</b>
        /// structures are equal.
        /// </summary>
        /// <param name="ck1">
        /// <b>CompoundKey</b> structure to compare to <i>ck2</i>.
        /// </param>
        /// <param name="ck2">
        /// <b>CompoundKey</b> structure to compare to <i>ck1</i>.
        /// </param>        
        public static bool operator == (CompoundKey ck1, CompoundKey ck2)
        {
            return ck1.Equals(ck2);
        }

        /// <summary>
        /// Indicates whether the value of the specified <b>CompoundKey</b>
        /// structures are <i>not</i> equal.
        /// </summary>
        /// <param name="ck1">
        /// <b>CompoundKey</b> structure to compare to <i>ck2</i>.
        /// </param>
        /// <param name="ck2">
        /// <b>CompoundKey</b> structure to compare to <i>ck1</i>.
        /// </param>        
        public static bool operator != (CompoundKey ck1, CompoundKey ck2)
        {
            return (!ck1.Equals(ck2));
        }

        /// <summary>
        /// Determines if this compound key matches the contents of the
        /// supplied row.
        /// </summary>
        /// <param name="row">
        /// The <see cref="QuantitationDataSet.TargetCompoundRow"/> to
        /// compare the key to.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Thrown if <b>null</b> is supplied for <i>row</i>.
        /// </exception>
        public bool Matches(QuantitationDataSet.TargetCompoundRow row)
        {
            if (row == null) throw new ArgumentNullException("row");
            // Like Equals, this checks only the compound ID. The row's batch and sample are not
            // compared.
            return (row.CompoundID == m_compoundId);
        }

        /// <summary>
        /// Compares two <b>CompoundKey</b> instances based on their unique ID.
        /// </summary>
        /// <param name="k1">
        /// First <b>CompoundKey</b> to compare.
        /// </param>
        /// <param name="k2">
        /// Second <b>CompoundKey</b> to compare.
        /// </param>
        public static int Compare(CompoundKey k1, CompoundKey k2)
        {
            // Orders by compound ID, so Empty (-1) sorts before any key with a non-negative ID.
            return k1.m_compoundId.CompareTo(k2.m_compoundId);
        }

        #region IComparable Members

        int System.IComparable<CompoundKey>.CompareTo(CompoundKey key)
        {
            return Compare(this, key);
        }

        #endregion

        /// <summary>
        /// The single instance of an "empty" <b>CompoundKey</b>.
        /// </summary>
        static CompoundKey s_empty;

        /// <summary>
        /// This is the only field used for equality, hashing and ordering.
        /// </summary>
        short m_compoundId;

        int? m_timeSegment;
        string m_compoundGroup;
        string m_compoundName;
        double? m_retentionTime;
        double? m_selectedMz;
        double? m_mz;
        string m_userDefined;
        short? m_istdCompoundId;
        double? m_istdRetentionTime;
    }
}
