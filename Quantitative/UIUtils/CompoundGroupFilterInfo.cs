namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils {

/// <summary>
/// Encapsulates information needed to filter compounds based on their group.
/// </summary>
/// <remarks>This class was added to support QuantationDataSet version 7.</remarks>
public struct CompoundGroupFilterInfo : System.IComparable<CompoundGroupFilterInfo> {
    private CompoundFilterType m_type;
    private string m_compoundGroup;


    /// <summary>
    /// Constructs instance of CompoundGroupFilterInfo.
    /// </summary>
    /// <param name="type">The filter type.</param>
    /// <param name="compoundGroup">The compound group. The value is not used when the type
    /// is not the CompoundFilterType.ByGroup type.</param>
    public CompoundGroupFilterInfo(CompoundFilterType type, string compoundGroup) {
        // Neither value is validated, and the group is kept even when the type ignores it.
        m_type = type;
        m_compoundGroup = compoundGroup; 
    }


    /// <summary>
    /// Constructs instance of CompoundGroupFilterInfo based on the indicated row's
    /// compound group.
    /// </summary>
    /// <param name="row">The target compound.</param>
    /// <exception cref="System.ArgumentNullException"><c>row</c> is a <b>null </b>reference.</exception>
    public CompoundGroupFilterInfo(QuantitationDataSet.TargetCompoundRow row) {
        if (null == row) {
            throw new System.ArgumentNullException("row");
        }
        // A DBNull group maps to NoGroup; any stored value, even an empty string, gives ByGroup.
        if (row.IsCompoundGroupNull()) {
            m_type = CompoundFilterType.NoGroup;
            m_compoundGroup = null;
        }
        else {
            m_type = CompoundFilterType.ByGroup;
            m_compoundGroup = row.CompoundGroup;
        }
    }


    /// <summary>
    /// Gets/sets <see cref="CompoundFilterType"/> value indicating how compounds are to be filtered.
    /// </summary>
    public CompoundFilterType Type {
        get { return m_type; }
        set { m_type = value; }
    }


    /// <summary>
    /// Gets/sets the CompoundGroup to use for filtering.
    /// </summary>
    /// <remarks>This value is meaningful only when <c>Type</c> is <c>ByGroup</c>.</remarks>
    public string CompoundGroup {
        get { return m_compoundGroup; }
        set { m_compoundGroup = value; }
    }


    /// <summary>
    /// Determines whether or not the indicated compound-key matches the filter.
    /// </summary>
    /// <param name="key">The compound key.</param>
    /// <returns>Boolean indicating whether or not the key matches the filter.</returns>
    public bool Matches(CompoundKey key) {
        switch(m_type) {
            case CompoundFilterType.All:
                return true;
            case CompoundFilterType.NoGroup:
                // On a key, a null CompoundGroup means the compound has no group.
                return null == key.CompoundGroup;
            case CompoundFilterType.ByGroup:
                // This is an ordinal, case-sensitive match, and a ByGroup filter with a null group
                // matches keys that have no group.
                return m_compoundGroup == key.CompoundGroup;
            default:
                // A type value outside the defined ones matches nothing.
                return false;
        }
    }


    /// <summary>
    /// Determines whether or not the indicated target compound row matches the filter.
    /// </summary>
    /// <param name="row">The target compound row.</param>
    /// <returns>Boolean indicating whether or not the target compound row matches the filter. 
    /// A <b>False</b> return value also is indicated when <c>row</c> is a <b>null</b> 
    /// reference.</returns>
    public bool Matches(QuantitationDataSet.TargetCompoundRow row) {
        if (null == row) {
            return false;
        }
        switch(m_type) {
            case CompoundFilterType.All:
                return true;
            case CompoundFilterType.NoGroup:
                return row.IsCompoundGroupNull();
            case CompoundFilterType.ByGroup:
                // The null check must come first, because reading CompoundGroup from a typed row
                // whose column is DBNull throws.
                return !row.IsCompoundGroupNull() && row.CompoundGroup == m_compoundGroup;
        }
        return false;
    }


    /// <summary>
    /// Gets a hash code for the struct instance.
    /// </summary>
    /// <returns>An <b>Int32</b> functioning as a hash code for the struct instance.</returns>
    public override int GetHashCode() {
        // The type goes in the upper bits and the group hash is ORed in only for ByGroup, which
        // keeps equal instances hashing alike, since Equals also ignores the group for other
        // types.
        int code = (int) m_type << 16;
        if (CompoundFilterType.ByGroup == m_type 
            && null != m_compoundGroup) {
            code |= m_compoundGroup.GetHashCode();
        }
        return code;
    }


    /// <summary>
    /// Determines whether the indicated object is equivalent to the current struct instance.
    /// </summary>
    /// <param name="obj">The object to be compared.</param>
    /// <returns>Boolean indicating whether or not the indicated object is equivalent to the current 
    /// struct instance.</returns>
    public override bool Equals(object obj) {
        // A null or non-CompoundGroupFilterInfo object is never equal.
        return obj is CompoundGroupFilterInfo ? Equals((CompoundGroupFilterInfo) obj) : false;
    }


    /// <summary>
    /// Determines whether the indicated <c>CompoundGroupFilterInfo</c> is equivalent to the current 
    /// struct instance.
    /// </summary>
    /// <param name="info">The filter information to be compared.</param>
    /// <returns>Boolean indicating whether or not the indicated filter is equivalent to the current 
    /// struct instance.</returns>
    public bool Equals(CompoundGroupFilterInfo info) {
        // The group is compared only for ByGroup, so two All (or NoGroup) filters are equal even
        // if they hold different leftover group strings.
        return m_type == info.m_type &&
            (CompoundFilterType.ByGroup != m_type || m_compoundGroup == info.m_compoundGroup);
    }


    /// <summary>
    /// Compares the current <c>CompoundGroupFilterInfo</c> with the <c>CompoundGroupFilterInfo</c> 
    /// specified returning a negative, zero, or positive value to indicate (respectively) whether
    /// the current instance preceeds, equals, or follows the qualifier indicated by the parameter.
    /// </summary>
    /// <param name="other">The object to compare with the current instance.</param>
    /// <returns>A negative, zero, or positive value indicating the relative
    /// order of the comparison.</returns>
    public int CompareTo(CompoundGroupFilterInfo other) {
        // Filters sort first by the numeric value of their type, and by group name only when both
        // are ByGroup.
        int result = (int) m_type - (int) other.m_type;
        if (0 == result && CompoundFilterType.ByGroup == m_type) {
            // A null group sorts before any non-null group.
            result = string.Compare(m_compoundGroup, other.m_compoundGroup);
        }
        return result;
    }


    /// <summary>
    /// Returns a string representation of the instance.
    /// </summary>
    /// <returns>A string representation of the instance. An empty string also is returned 
    /// when no enumerator value is defined.</returns>
    public override string ToString() {
        switch(m_type) {
            case CompoundFilterType.All:
                return Properties.Resources.Label_All;
            case CompoundFilterType.NoGroup:
                return Properties.Resources.Label_None;
            case CompoundFilterType.ByGroup:
                // For ByGroup the label is the group name itself, which may be null.
                return m_compoundGroup;
        }
        return string.Empty;
    }


    /// <summary>
    /// Determines whether the first specified struct instance is equivalent to the second.
    /// </summary>
    /// <param name="i1">The first struct instance to compare.</param>
    /// <param name="i2">The second struct instance to compare.</param>
    /// <returns>Boolean indicating whether or not the two struct instances are equivalent.</returns>
    public static bool operator==(CompoundGroupFilterInfo i1, CompoundGroupFilterInfo i2) {
        return i1.Equals(i2);
    }


    /// <summary>
    /// Determines whether the first specified struct instance is not equivalent to the second.
    /// </summary>
    /// <param name="i1">The first struct instance to compare.</param>
    /// <param name="i2">The second struct instance to compare.</param>
    /// <returns>Boolean indicating whether or not the two struct instances are not equivalent.</returns>
    public static bool operator!=(CompoundGroupFilterInfo i1, CompoundGroupFilterInfo i2) {
        return !i1.Equals(i2);
    }

} //end of CompoundGroupFilterInfo struct.

} //end of namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
