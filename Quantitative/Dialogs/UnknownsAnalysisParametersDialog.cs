/*
 * Edits three optional parameter sets for unknowns analysis (component perception, library search
 * and compound identification), each on its own tab and in place on the objects the caller
 * assigns. Assigning a property keeps a reflection snapshot of the object for Reset, enables its
 * tab and fills the controls through the GetData overload called with initControls true. OK calls
 * the same overloads with initControls false; they parse the text boxes with the current UI
 * culture, check bounds and write the values back, stopping at the first bad value. Default and
 * Reset overwrite the live objects and then refresh the controls the same way.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs
{
  using Utilities = UIUtils.Utilities; // the namespace Agilent.MassSpectrometry.Utilities would hide it
  /// <summary>
  /// Parameters dialog of unknowns analysis.
  /// </summary>
  public partial class UnknownsAnalysisParametersDialog : Form
  {
    /// <summary>
    /// Category string passed along when the GetData overloads trace an unexpected exception before
    /// rethrowing it.
    /// </summary>
    private const string CatError = "UnknownsAnalysisParametersDialog";

    /// <summary>
    /// Culture info
    /// </summary>
    private CultureInfo m_cultureInfo;
    /// <summary>
    /// Array splitter
    /// </summary>
    private char m_arraySplitter;

    /// <summary>
    /// The separation technique for defaults
    /// </summary>
    private SeparationTechnique? m_separationTechnique;

    /// <summary>
    /// Constructor
    /// </summary>
    public UnknownsAnalysisParametersDialog()
    {
      InitializeComponent();

      m_cultureInfo = CultureInfo.CurrentUICulture;

      // List values in the excluded m/z box are split by comma, unless the culture's decimal
      // separator is itself a comma; then a semicolon is used, so "1,5;2" reads as two numbers.
      m_arraySplitter = ',';
      if ("," == m_cultureInfo.NumberFormat.NumberDecimalSeparator) m_arraySplitter = ';';

      // The resource text of the example label is a format string whose {0} receives the chosen
      // list separator.
      m_labelExcludedMzExample.Text = string.Format(m_cultureInfo, m_labelExcludedMzExample.Text, m_arraySplitter);

      // Each tab stays disabled until its parameter property is assigned a non-null object, and
      // OnShown can then remove the disabled ones.
      m_tabPageDeconvolution.Enabled = false;
      m_tabPageLibrarySearch.Enabled = false;
      m_tabPageCompoundIdentification.Enabled = false;

      // Runs before any parameter object is assigned, so the combo already holds its enum items
      // when SetValue selects by value.
      InitEnumComboBox(m_cbMzDeltaUnits, typeof(MzDeltaUnits));
    }

    /// <summary>
    /// Gets or sets the separation technique for defaults.
    /// </summary>
    public SeparationTechnique? SeparationTechniqueForDefault
    {
      // Read only by the Default button; null there means gas-liquid defaults.
      get { return m_separationTechnique; }
      set { m_separationTechnique = value; }
    }

    /// <summary>
    /// Component perception parameters
    /// </summary>
    public ComponentPerceptionParams ComponentPerceptionParams
    {
      get { return m_componentPerceptionParams; }
      set
      {
        // The caller's object itself is kept and later edited in place; the copy made below is the
        // snapshot that Reset restores.
        m_componentPerceptionParams = value;
        if (null != value)
        {
          m_componentPerceptionParamsOrg = new ComponentPerceptionParams();
          Copy(value, m_componentPerceptionParamsOrg);
        }
        else m_componentPerceptionParamsOrg = null;
        m_tabPageDeconvolution.Enabled = null != value;
        // A null value disables the tab, and GetData with a null object clears that tab's
        // controls.
        GetData(m_componentPerceptionParams, true);
      }
    }
    private ComponentPerceptionParams m_componentPerceptionParamsOrg;
    private ComponentPerceptionParams m_componentPerceptionParams;
    /// <summary>
    /// Library search parameters
    /// </summary>
    public LibrarySearchParams LibrarySearchParams
    {
      get { return m_librarySearchParams; }
      set
      {
        // Same pattern as ComponentPerceptionParams: the live object is edited, a copy is kept for
        // Reset, and the tab is enabled only when non-null.
        m_librarySearchParams = value;
        if (null != value)
        {
          m_librarySearchParamsOrg = new LibrarySearchParams();
          Copy(value, m_librarySearchParamsOrg);
        }
        else m_librarySearchParamsOrg = null;
        m_tabPageLibrarySearch.Enabled = null != value;
        GetData(m_librarySearchParams, true);
      }
    }
    private LibrarySearchParams m_librarySearchParamsOrg;
    private LibrarySearchParams m_librarySearchParams;
    /// <summary>
    /// Compound identification rules
    /// </summary>
    public CompoundIdentificationParams CompoundIdentificationParams
    {
      get { return m_compoundIdentificationParams; }
      set
      {
        m_compoundIdentificationParams = value;
        if (null != value)
        {
          m_compoundIdentificationParamsOrg = new CompoundIdentificationParams();
          Copy(value, m_compoundIdentificationParamsOrg);
        }
        else m_compoundIdentificationParamsOrg = null;
        m_tabPageCompoundIdentification.Enabled = null != value;
        GetData(m_compoundIdentificationParams, true);
      }
    }
    private CompoundIdentificationParams m_compoundIdentificationParamsOrg;
    private CompoundIdentificationParams m_compoundIdentificationParams;

    /// <summary>
    /// Select the component perception tab
    /// </summary>
    public void SelectComponentPerceptionTab()
    {
      m_tabControl.SelectTab(m_tabPageDeconvolution);
    }

    /// <summary>
    /// Select the library search tab
    /// </summary>
    public void SelectLibrarySearchTab()
    {
      m_tabControl.SelectTab(m_tabPageLibrarySearch);
    }

    /// <summary>
    /// Select the compound identification tab
    /// </summary>
    public void SelectCompoundIdentificationTab()
    {
      m_tabControl.SelectTab(m_tabPageCompoundIdentification);
    }

    /// <summary>
    /// Hide disabled page
    /// </summary>
    public bool HideDisabledPage
    {
      get { return m_hideDisabledPage; }
      set { m_hideDisabledPage = value; }
    }
    private bool m_hideDisabledPage;

    /// <summary>
    /// OnShown
    /// </summary>
    /// <param name="e">Event arguments</param>
    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);

      // Pages are collected first and removed afterwards, because removing from TabPages while
      // indexing it would shift later pages down and skip one.
      if (m_hideDisabledPage)
      {
        var removedPages = new List<TabPage>();
        for (int index = 0; index < m_tabControl.TabPages.Count; ++index)
        {
          TabPage page = m_tabControl.TabPages[index];
          if (!page.Enabled) removedPages.Add(page);
        }

        for (int index = 0; index < removedPages.Count; ++index)
          m_tabControl.TabPages.Remove(removedPages[index]);
      }
    }

    #region Privates
    /// <summary>
    /// Get data from controls, or update controls. Used for deconvolution parameters.
    /// </summary>
    /// <returns>True means success.</returns>
    private bool GetData(ComponentPerceptionParams cpp, bool initControls)
    {
      // With initControls true the object is only read to fill the controls; a null object clears
      // every box and unchecks the check box, and true is returned either way.
      if (initControls)
      {
        SetText(m_tbWindowSizeFactor, cpp != null ? cpp.WindowSizeFactor : (double?)null);
        SetText(m_tbLeftMzDelta, cpp != null ? cpp.LeftMZDelta : (double?)null);
        SetText(m_tbRightMzDelta, cpp != null ? cpp.RightMZDelta : (double?)null);
        SetValue(m_cbMzDeltaUnits, cpp != null ? cpp.MzDeltaUnits : (MzDeltaUnits?)null);
        SetText(m_tbExcludedMz, cpp != null ? cpp.ExcludedMZs : null);
        SetText(m_tbSpectrumPeakThreshold, cpp != null ? cpp.SpectrumPeakThreshold : (double?)null);
        SetText(m_tbEICSNTThreshold, cpp != null ? cpp.EICSNRThreshold : (double?)null);
        m_cbUseBasePeakShape.Checked = cpp != null ? cpp.UseLargestPeakShape : false;
        SetText(m_tbModelShapePercentile, cpp != null ? cpp.ModelShapePercentile : (double?)null);
        
        return true;
      }

      // Each value is parsed, range-checked and assigned at once, so when a later box fails,
      // properties assigned before it already hold their new values in cpp.
      if (null == cpp) return false;
      try
      {
        cpp.WindowSizeFactor = GetDoubleValue(m_tbWindowSizeFactor, 0, null);
        cpp.LeftMZDelta = GetDoubleValue(m_tbLeftMzDelta, 0, null);
        cpp.RightMZDelta = GetDoubleValue(m_tbRightMzDelta, 0, null);
        cpp.MzDeltaUnits = (MzDeltaUnits)m_cbMzDeltaUnits.SelectedValue;
        // An empty box gives null rather than an empty array.
        cpp.ExcludedMZs = GetDoubleArrayValues(m_tbExcludedMz);
        // Bounds are inclusive: 100 passes, while 100.5 raises OverflowException and stops the
        // read.
        cpp.SpectrumPeakThreshold = GetDoubleValue(m_tbSpectrumPeakThreshold, 0, 100);
        cpp.EICSNRThreshold = GetDoubleValue(m_tbEICSNTThreshold, 0, null);
        cpp.UseLargestPeakShape = m_cbUseBasePeakShape.Checked;
        cpp.ModelShapePercentile = GetDoubleValue(m_tbModelShapePercentile, 0, 100);
      }
      catch (FormatException fe)
      {
        // Format and range errors are shown to the user and return false, which keeps the dialog
        // open with the failing box focused; any other exception is traced and rethrown.
        Utilities.ShowExceptionMessage(this, fe);
        return false;
      }
      catch (OverflowException oe)
      {
        Utilities.ShowExceptionMessage(this, oe);
        return false;
      }
      catch(Exception ex)
      {
        System.Diagnostics.Trace.WriteLineIf(ts.TraceError, ex, CatError);
        throw;
      }
      return true;
    }
    private bool GetData(LibrarySearchParams lsp, bool initControls)
    {
      if (initControls)
      {
        SetText(m_tbMaxHitCount, lsp != null ? lsp.MaxHitCount : (int?)null);
        SetText(m_tbLibraryMinMatchScore, lsp != null ? lsp.MinMatchScore : (double?)null);
        SetText(m_tbLibraryMinMz, lsp != null ? lsp.MinMz : (double?)null);
        m_checkBoxScreeningEnabled.Checked = lsp != null ? lsp.ScreeningEnabled : false;
        m_checkBoxNISTCompatible.Checked = lsp != null ? lsp.NISTCompatibility : false;
        // The check box is ticked for Trapezoidal or Gaussian and unticked only for None.
        m_cbLibraryUseRTMatch.Checked = lsp != null ? RTMatchFactorType.None != lsp.RTMatchFactorType : false;
        // Any type other than Gaussian, None included, selects Trapezoidal, so one of the two
        // function radio buttons is always checked when lsp is non-null.
        m_rbTrapezoidal.Checked = lsp != null ? RTMatchFactorType.Gaussian != lsp.RTMatchFactorType : false;
        // Retention-time spans are shown multiplied by 60 and divided by 60 on the way back; an
        // RTRange of 0.1 shows as 6.
        SetText(m_tbRTRange, lsp != null ? lsp.RTRange * 60d : (double?)null);
        SetText(m_tbRTRangeNoPenalty, lsp != null ? lsp.RTRangeNoPenalty * 60d : (double?)null);
        m_rbGaussian.Checked = lsp != null ? RTMatchFactorType.Gaussian == lsp.RTMatchFactorType : false;
        // RTRange feeds both the range box and the standard deviation box; which of them is
        // written back depends on the chosen function.
        SetText(m_tbLibraryStandardDeviation, lsp != null ? lsp.RTRange * 60d : (double?)null);
        m_rbMultiplicative.Checked = lsp != null ? RTPenaltyType.Multiplicative == lsp.RTPenaltyType : false;
        m_rbAdditive.Checked = lsp != null ? RTPenaltyType.Additive == lsp.RTPenaltyType : false;
        SetText(m_tbMaxRTPenalty, lsp != null ? lsp.MaxRTPenalty : (double?)null);
        SetText(m_tbRTCalibrationFile, lsp != null ? lsp.RTCalibrationFile : null);

        // Setting Checked to the value it already holds raises no CheckedChanged, so the handlers
        // are called directly to bring the enabled states in line; they ignore sender and e.
        CheckBoxUseRTMatch_CheckedChanged(null, null);
        RadioButtonTrapezoidal_CheckedChanged(null, null);
        RadioButtonAdditive_CheckedChanged(null, null);
        
        return true;
      }

      if (null == lsp) return false;
      try
      {
        lsp.MaxHitCount = GetIntValue(m_tbMaxHitCount, 1, null);
        lsp.MinMatchScore = GetDoubleValue(m_tbLibraryMinMatchScore, 0, 100);
        lsp.MinMz = GetDoubleValue(m_tbLibraryMinMz, 0, null);
        lsp.ScreeningEnabled = m_checkBoxScreeningEnabled.Checked;
        lsp.NISTCompatibility = m_checkBoxNISTCompatible.Checked;
        // With RT matching off, RTRange is still taken from the range box, so it keeps the value
        // shown there.
        if (!m_cbLibraryUseRTMatch.Checked)
        {
          lsp.RTMatchFactorType = RTMatchFactorType.None;
          lsp.RTRange = GetDoubleValue(m_tbRTRange, 0, null) / 60d;
        }
        else if (m_rbTrapezoidal.Checked)
        {
          lsp.RTMatchFactorType = RTMatchFactorType.Trapezoidal;
          lsp.RTRange = GetDoubleValue(m_tbRTRange, 0, null) / 60d;
        }
        else
        {
          // Gaussian stores its standard deviation in RTRange; for example 3 in the box becomes
          // 0.05.
          lsp.RTMatchFactorType = RTMatchFactorType.Gaussian;
          lsp.RTRange = GetDoubleValue(m_tbLibraryStandardDeviation, 0, null) / 60d;
        }
        // Penalty type, maximum penalty and no-penalty range are read even when their controls are
        // disabled.
        lsp.RTPenaltyType = m_rbMultiplicative.Checked ? RTPenaltyType.Multiplicative : RTPenaltyType.Additive;
        lsp.MaxRTPenalty = GetDoubleValue(m_tbMaxRTPenalty, 0, 100);
        lsp.RTRangeNoPenalty = GetDoubleValue(m_tbRTRangeNoPenalty, 0, null) / 60d;
        // The path is stored as typed; nothing here checks that the file exists.
        lsp.RTCalibrationFile = m_tbRTCalibrationFile.Text;
      }
      catch (FormatException fe)
      {
        Utilities.ShowExceptionMessage(this, fe);
        return false;
      }
      catch (OverflowException oe)
      {
        Utilities.ShowExceptionMessage(this, oe);
        return false;
      }
      catch(Exception ex)
      {
        System.Diagnostics.Trace.WriteLineIf(ts.TraceError, ex, CatError);
        throw;
      }
      
      return true;
    }
    private bool GetData(CompoundIdentificationParams cip, bool initControls)
    {
      if (initControls)
      {
        SetText(m_tbMaxCompoundsPerComponent, cip != null ? cip.MaxCompoundsPerComponent : (int?)null);
        SetText(m_tbCompoundMinMatchScore, cip != null ? cip.MinMatchScore : (double?)null);
        SetText(m_tbMinIonsRequiredForSearch, cip != null ? cip.MinIonsRequiredForSearch : (int?)null);
        SetText(m_tbMaxHitGroupLength, cip != null ? cip.MaxHitGroupLength : (int?)null);
        SetText(m_tbMaxRelativeScoreDrop, cip != null ? cip.MaxRelativeScoreDrop : (double?)null);
        SetText(m_tbRTMatchTolerance, cip != null ? cip.RTMatchTolerance : (double?)null);

        return true;
      }

      if (null == cip) return false;
      try
      {
        // Counts must be at least 1 with no upper limit; the doubles below need only be
        // non-negative, except the match score, which is capped at 100.
        cip.MaxCompoundsPerComponent = GetIntValue(m_tbMaxCompoundsPerComponent, 1, null);
        cip.MinMatchScore = GetDoubleValue(m_tbCompoundMinMatchScore, 0, 100);
        cip.MinIonsRequiredForSearch = GetIntValue(m_tbMinIonsRequiredForSearch, 1, null);
        cip.MaxHitGroupLength = GetIntValue(m_tbMaxHitGroupLength, 1, null);
        cip.MaxRelativeScoreDrop = GetDoubleValue(m_tbMaxRelativeScoreDrop, 0, null);
        cip.RTMatchTolerance = GetDoubleValue(m_tbRTMatchTolerance, 0, null);
      }
      catch (FormatException fe)
      {
        Utilities.ShowExceptionMessage(this, fe);
        return false;
      }
      catch (OverflowException oe)
      {
        Utilities.ShowExceptionMessage(this, oe);
        return false;
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLineIf(ts.TraceError, ex, CatError);
        throw;
      }

      return true;
    }

    /// <summary>
    /// Copies every public instance property that has both a getter and a setter, looked up on the
    /// runtime type of from; each getter's result is passed to the setter unchanged, and read-only
    /// properties on to are left alone. Snapshot, Reset and Default all go through it.
    /// </summary>
    private void Copy<T>(T from, T to)
    {
      foreach (PropertyInfo pi in from.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
      {
        if (pi.CanRead && pi.CanWrite)
        {
          object value = pi.GetValue(from, null);
          pi.SetValue(to, value, null);
        }
      }
    }

    private void SetText(TextBox tb, IConvertible value)
    {
      // A null double? or int? boxes to null, so the box is cleared; otherwise the number is
      // formatted with the UI culture, so 1.5 shows as 1,5 where a comma is the decimal separator.
      tb.Text = null == value ? null : value.ToString(m_cultureInfo);
    }
    /// <summary>
    /// Joins the values with the list separator: {100, 207.5} shows as 100,207.5 under a period
    /// decimal separator and as 100;207,5 under a comma one. Null clears the box, and an empty
    /// array leaves it empty too.
    /// </summary>
    private void SetText<T>(TextBox tb, T[] values) where T : IConvertible
    {
      if (null == values)
      {
        tb.Text = null;
        return;
      }

      StringBuilder sb = new StringBuilder();
      for (int index = 0; index < values.Length; ++index)
      {
        if (0 < index) sb.Append(m_arraySplitter);
        sb.Append(values[index].ToString(m_cultureInfo));
      }
      tb.Text = sb.ToString();
    }
    private static void SetValue<T>(ComboBox cb, T? value) where T:struct
    {
      // SelectedValue is matched against the Value member bound in InitEnumComboBox; index -1
      // clears the selection.
      if (value.HasValue)
        cb.SelectedValue = value.Value;
      else
        cb.SelectedIndex = -1;
    }
    private double GetDoubleValue(TextBox tb, double? min, double? max)
    {
      try
      {
        // Empty or non-numeric text throws FormatException here, before any bounds check.
        double value = double.Parse(tb.Text, m_cultureInfo);
        // A value outside the bounds is reported like one too large for its type.
        if ((min.HasValue && value < min.Value) || (max.HasValue && value > max.Value))
          throw new OverflowException(UIUtils.Properties.Resources.Msg_PleaseEnterValidNumber);
        return value;
      }
      catch (Exception)
      {
        // Every failure focuses and selects the offending box before rethrowing, so after the
        // caller's message the user is left on the bad entry.
        tb.Focus();
        tb.SelectAll();

        throw;
      }
    }
    private int GetIntValue(TextBox tb, int? min, int? max)
    {
      try
      {
        // Decimal text such as 2.5 does not parse as an int and raises FormatException; bounds are
        // inclusive, as for doubles.
        int value = int.Parse(tb.Text, m_cultureInfo);
        if ((min.HasValue && value < min.Value) || (max.HasValue && value > max.Value))
          throw new OverflowException(UIUtils.Properties.Resources.Msg_PleaseEnterValidNumber);
        return value;
      }
      catch (Exception)
      {
        tb.Focus();
        tb.SelectAll();
        throw;
      }
    }
    private double[] GetDoubleArrayValues(TextBox tb)
    {
      // An empty box means no exclusions and yields null.
      if (string.IsNullOrEmpty(tb.Text)) return null;

      // Each piece must parse on its own: a trailing separator, as in "100;", leaves an empty
      // piece and raises FormatException, while spaces around a number are accepted by the default
      // number style.
      string[] values = tb.Text.Split(m_arraySplitter);
      List<double> result = new List<double>();
      try
      {
        for (int index = 0; index < values.Length; ++index)
        {
          result.Add(double.Parse(values[index], m_cultureInfo));
        }
      }
      catch (Exception)
      {
        tb.Focus();
        tb.SelectAll();
        throw;
      }
      return result.ToArray();
    }

    private static void InitEnumComboBox(ComboBox cb, Type type)
    {
      // Each enum value is wrapped so the combo shows localized text while SelectedValue returns
      // the enum itself, which the cast in the component perception GetData relies on.
      List<EnumValue> lev = new List<EnumValue>();
      foreach (Enum e in Enum.GetValues(type))
        lev.Add(new EnumValue(e));
      cb.ValueMember = "Value";
      cb.DisplayMember = "Text";
      cb.DataSource = lev;
    }

    private void ButtonOk_Click(object sender, EventArgs e)
    {
      // Each present parameter set is validated and written in turn; the first failure returns and
      // leaves the dialog open, and DialogResult is set only when all succeed, since the OK button
      // carries no DialogResult of its own.
      if (null != m_componentPerceptionParams
          && !GetData(m_componentPerceptionParams, false)) return;
      if (null != m_librarySearchParams
        && !GetData(m_librarySearchParams, false)) return;
      if (null != m_compoundIdentificationParams
        && !GetData(m_compoundIdentificationParams, false)) return;
      DialogResult = DialogResult.OK;
    }

    private void ButtonReset_Click(object sender, EventArgs e)
    {

      // Restores each object from the snapshot taken when it was assigned, including values
      // already written by a failed OK, then refreshes the controls.
      if (null != m_componentPerceptionParamsOrg)
      {
        Copy(m_componentPerceptionParamsOrg, m_componentPerceptionParams);
        GetData(m_componentPerceptionParams, true);
      }
      if (null != m_librarySearchParamsOrg)
      {
        Copy(m_librarySearchParamsOrg, m_librarySearchParams);
        GetData(m_librarySearchParams, true);
      }
      if (null != m_compoundIdentificationParamsOrg)
      {
        Copy(m_compoundIdentificationParamsOrg, m_compoundIdentificationParams);
        GetData(m_compoundIdentificationParams, true);
      }
    }

    private void ButtonDefault_Click(object sender, EventArgs e)
    {
      if (null != m_componentPerceptionParams)
      {
        // Without a technique set, gas-liquid defaults are used; the new object's properties are
        // copied over the caller's object.
        SeparationTechnique st = m_separationTechnique.HasValue ? m_separationTechnique.Value : SeparationTechnique.GasLiquid;
        Copy(new ComponentPerceptionParams(st), m_componentPerceptionParams);
        GetData(m_componentPerceptionParams, true);
      }
      if (null != m_librarySearchParams)
      {
        // Library defaults are written field by field, including RatioPercentUncertainty,
        // PureWeightFactor and MinScreenCount, which have no controls here; as in the other
        // branches, the caller's object changes before OK or Cancel is pressed.
        m_librarySearchParams.MaxHitCount = 10;
        m_librarySearchParams.MaxRTPenalty = 20d;
        m_librarySearchParams.MinMatchScore = 50d;
        m_librarySearchParams.MinMz = 1d;
        m_librarySearchParams.RatioPercentUncertainty = 40d;
        m_librarySearchParams.ScreeningEnabled = true;
        m_librarySearchParams.NISTCompatibility = false;
        m_librarySearchParams.PureWeightFactor = 0.7;
        m_librarySearchParams.RTCalibrationFile = null;
        // None unticks RT matching when the controls are refilled, and Trapezoidal is then
        // selected, with the range box showing 6 from RTRange 0.1.
        m_librarySearchParams.RTMatchFactorType = RTMatchFactorType.None;
        m_librarySearchParams.RTPenaltyType = RTPenaltyType.Multiplicative;
        m_librarySearchParams.RTRange = 0.1;
        m_librarySearchParams.RTRangeNoPenalty = 0;
        m_librarySearchParams.MinScreenCount = 10;

        GetData(m_librarySearchParams, true);
      }
      if (null != m_compoundIdentificationParams)
      {
        Copy(new CompoundIdentificationParams(), m_compoundIdentificationParams);
        GetData(m_compoundIdentificationParams, true);
      }
    }

    private void ButtonBrowseRTCalibrationFile_Click(object sender, EventArgs e)
    {
      using (OpenFileDialog dlg = new OpenFileDialog())
      {
        // Offers CSV files first, then all files; the text box changes only when the user confirms
        // a file.
        dlg.Filter = string.Format(CultureInfo.CurrentUICulture, "{0} (*.csv)|*.csv|{1} (*.*)|*.*",
          UIUtils.Properties.Resources.Label_RTCalibrationFiles,
          UIUtils.Properties.Resources.Label_AllFiles);
        if (DialogResult.OK == dlg.ShowDialog(this))
          m_tbRTCalibrationFile.Text = dlg.FileName;
      }
    }

    private void CheckBoxUseRTMatch_CheckedChanged(object sender, EventArgs e)
    {
      // Unticking RT matching disables both the penalty and the function groups, whatever their
      // radio buttons hold.
      m_groupBoxRTMismatchPenalty.Enabled = m_cbLibraryUseRTMatch.Checked;
      m_groupBoxRTPenaltyFunction.Enabled = m_cbLibraryUseRTMatch.Checked;
    }

    private void RadioButtonTrapezoidal_CheckedChanged(object sender, EventArgs e)
    {
      // Trapezoidal uses the range and no-penalty boxes; Gaussian uses only the standard deviation
      // box.
      m_tbRTRange.Enabled = m_rbTrapezoidal.Checked;
      m_tbRTRangeNoPenalty.Enabled = m_rbTrapezoidal.Checked;
      m_tbLibraryStandardDeviation.Enabled = !m_rbTrapezoidal.Checked;
    }

    private void RadioButtonAdditive_CheckedChanged(object sender, EventArgs e)
    {
      // The maximum penalty is editable only for the additive type, though GetData reads it for
      // both types.
      m_tbMaxRTPenalty.Enabled = m_rbAdditive.Checked;
    }
    /// <summary>
    /// Pairs an enum value with its display text so the combo can bind Text for display and Value
    /// for selection.
    /// </summary>
    private class EnumValue
    {
      private string m_text;
      private Enum m_value;
      internal EnumValue(Enum value)
      {
        m_value = value;
        try
        {
          // Falls back to the plain enum name when no localized resource can be found.
          m_text = EnumUtils.LocalizeEnumString(m_value);
        }
        catch (System.Resources.MissingManifestResourceException)
        {
          m_text = m_value.ToString();
        }
      }
      public string Text { get { return m_text; } }
      public Enum Value { get { return m_value; } }
    }
    #endregion
  }
}
