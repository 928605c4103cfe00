namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs
{
  partial class UnknownsAnalysisParametersDialog
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.Windows.Forms.GroupBox groupBox4;
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UnknownsAnalysisParametersDialog));
      this.m_tbModelShapePercentile = new System.Windows.Forms.TextBox();
      this.m_cbUseBasePeakShape = new System.Windows.Forms.CheckBox();
      this.m_labelExcludedMzExample = new System.Windows.Forms.Label();
      this.m_tbEICSNTThreshold = new System.Windows.Forms.TextBox();
      this.m_tbSpectrumPeakThreshold = new System.Windows.Forms.TextBox();
      this.m_tbExcludedMz = new System.Windows.Forms.TextBox();
      this.m_cbMzDeltaUnits = new System.Windows.Forms.ComboBox();
      this.m_tbRightMzDelta = new System.Windows.Forms.TextBox();
      this.m_tbLeftMzDelta = new System.Windows.Forms.TextBox();
      this.m_tbWindowSizeFactor = new System.Windows.Forms.TextBox();
      this.m_tabControl = new System.Windows.Forms.TabControl();
      this.m_tabPageDeconvolution = new System.Windows.Forms.TabPage();
      this.m_tabPageLibrarySearch = new System.Windows.Forms.TabPage();
      this.groupBox7 = new System.Windows.Forms.GroupBox();
      this.m_groupBoxRTMismatchPenalty = new System.Windows.Forms.GroupBox();
      this.m_rbAdditive = new System.Windows.Forms.RadioButton();
      this.m_rbMultiplicative = new System.Windows.Forms.RadioButton();
      this.m_tbMaxRTPenalty = new System.Windows.Forms.TextBox();
      this.m_groupBoxRTPenaltyFunction = new System.Windows.Forms.GroupBox();
      this.m_tbLibraryStandardDeviation = new System.Windows.Forms.TextBox();
      this.label30 = new System.Windows.Forms.Label();
      this.m_rbGaussian = new System.Windows.Forms.RadioButton();
      this.m_rbTrapezoidal = new System.Windows.Forms.RadioButton();
      this.label31 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.m_tbRTRange = new System.Windows.Forms.TextBox();
      this.label2 = new System.Windows.Forms.Label();
      this.m_tbRTRangeNoPenalty = new System.Windows.Forms.TextBox();
      this.m_cbLibraryUseRTMatch = new System.Windows.Forms.CheckBox();
      this.m_buttonBrowseRTCalibrationFile = new System.Windows.Forms.Button();
      this.m_tbRTCalibrationFile = new System.Windows.Forms.TextBox();
      this.groupBox6 = new System.Windows.Forms.GroupBox();
      this.m_checkBoxScreeningEnabled = new System.Windows.Forms.CheckBox();
      this.m_checkBoxNISTCompatible = new System.Windows.Forms.CheckBox();
      this.label16 = new System.Windows.Forms.Label();
      this.label12 = new System.Windows.Forms.Label();
      this.m_tbLibraryMinMz = new System.Windows.Forms.TextBox();
      this.groupBox5 = new System.Windows.Forms.GroupBox();
      this.m_tbMaxHitCount = new System.Windows.Forms.TextBox();
      this.m_tbLibraryMinMatchScore = new System.Windows.Forms.TextBox();
      this.m_tabPageCompoundIdentification = new System.Windows.Forms.TabPage();
      this.label11 = new System.Windows.Forms.Label();
      this.m_tbRTMatchTolerance = new System.Windows.Forms.TextBox();
      this.m_tbMaxRelativeScoreDrop = new System.Windows.Forms.TextBox();
      this.m_tbMaxHitGroupLength = new System.Windows.Forms.TextBox();
      this.m_tbMinIonsRequiredForSearch = new System.Windows.Forms.TextBox();
      this.m_tbCompoundMinMatchScore = new System.Windows.Forms.TextBox();
      this.m_tbMaxCompoundsPerComponent = new System.Windows.Forms.TextBox();
      this.m_buttonCancel = new System.Windows.Forms.Button();
      this.m_buttonOk = new System.Windows.Forms.Button();
      this.m_buttonDefault = new System.Windows.Forms.Button();
      this.m_buttonRest = new System.Windows.Forms.Button();
      groupBox4 = new System.Windows.Forms.GroupBox();
      System.Windows.Forms.Label label15 = new System.Windows.Forms.Label();
      System.Windows.Forms.Label label14 = new System.Windows.Forms.Label();
      System.Windows.Forms.GroupBox groupBox3 = new System.Windows.Forms.GroupBox();
      System.Windows.Forms.Label label13 = new System.Windows.Forms.Label();
      System.Windows.Forms.Label label9 = new System.Windows.Forms.Label();
      System.Windows.Forms.Label label8 = new System.Windows.Forms.Label();
      System.Windows.Forms.Label label7 = new System.Windows.Forms.Label();
      System.Windows.Forms.GroupBox groupBox2 = new System.Windows.Forms.GroupBox();
      System.Windows.Forms.Label label6 = new System.Windows.Forms.Label();
      System.Windows.Forms.Label labelx = new System.Windows.Forms.Label();
      System.Windows.Forms.Label label3 = new System.Windows.Forms.Label();
      System.Windows.Forms.GroupBox groupBox1 = new System.Windows.Forms.GroupBox();
      System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
      System.Windows.Forms.Label label18 = new System.Windows.Forms.Label();
      System.Windows.Forms.Label label17 = new System.Windows.Forms.Label();
      System.Windows.Forms.Label label21 = new System.Windows.Forms.Label();
      System.Windows.Forms.Label label24 = new System.Windows.Forms.Label();
      System.Windows.Forms.Label label22 = new System.Windows.Forms.Label();
      System.Windows.Forms.Label label23 = new System.Windows.Forms.Label();
      System.Windows.Forms.Label label29 = new System.Windows.Forms.Label();
      System.Windows.Forms.Label label28 = new System.Windows.Forms.Label();
      System.Windows.Forms.Label label27 = new System.Windows.Forms.Label();
      System.Windows.Forms.Label label26 = new System.Windows.Forms.Label();
      System.Windows.Forms.Label label25 = new System.Windows.Forms.Label();
      System.Windows.Forms.Label label5 = new System.Windows.Forms.Label();
      System.Windows.Forms.Label label10 = new System.Windows.Forms.Label();
      groupBox4.SuspendLayout();
      groupBox3.SuspendLayout();
      groupBox2.SuspendLayout();
      groupBox1.SuspendLayout();
      this.m_tabControl.SuspendLayout();
      this.m_tabPageDeconvolution.SuspendLayout();
      this.m_tabPageLibrarySearch.SuspendLayout();
      this.groupBox7.SuspendLayout();
      this.m_groupBoxRTMismatchPenalty.SuspendLayout();
      this.m_groupBoxRTPenaltyFunction.SuspendLayout();
      this.groupBox6.SuspendLayout();
      this.groupBox5.SuspendLayout();
      this.m_tabPageCompoundIdentification.SuspendLayout();
      this.SuspendLayout();
      // 
      // groupBox4
      // 
      resources.ApplyResources(groupBox4, "groupBox4");
      groupBox4.Controls.Add(label15);
      groupBox4.Controls.Add(this.m_tbModelShapePercentile);
      groupBox4.Controls.Add(label14);
      groupBox4.Controls.Add(this.m_cbUseBasePeakShape);
      groupBox4.Name = "groupBox4";
      groupBox4.TabStop = false;
      // 
      // label15
      // 
      resources.ApplyResources(label15, "label15");
      label15.Name = "label15";
      // 
      // m_tbModelShapePercentile
      // 
      resources.ApplyResources(this.m_tbModelShapePercentile, "m_tbModelShapePercentile");
      this.m_tbModelShapePercentile.Name = "m_tbModelShapePercentile";
      // 
      // label14
      // 
      resources.ApplyResources(label14, "label14");
      label14.Name = "label14";
      // 
      // m_cbUseBasePeakShape
      // 
      resources.ApplyResources(this.m_cbUseBasePeakShape, "m_cbUseBasePeakShape");
      this.m_cbUseBasePeakShape.Name = "m_cbUseBasePeakShape";
      this.m_cbUseBasePeakShape.UseVisualStyleBackColor = true;
      // 
      // groupBox3
      // 
      resources.ApplyResources(groupBox3, "groupBox3");
      groupBox3.Controls.Add(this.m_labelExcludedMzExample);
      groupBox3.Controls.Add(this.m_tbEICSNTThreshold);
      groupBox3.Controls.Add(label13);
      groupBox3.Controls.Add(label9);
      groupBox3.Controls.Add(this.m_tbSpectrumPeakThreshold);
      groupBox3.Controls.Add(label8);
      groupBox3.Controls.Add(this.m_tbExcludedMz);
      groupBox3.Controls.Add(label7);
      groupBox3.Name = "groupBox3";
      groupBox3.TabStop = false;
      // 
      // m_labelExcludedMzExample
      // 
      this.m_labelExcludedMzExample.AutoEllipsis = true;
      resources.ApplyResources(this.m_labelExcludedMzExample, "m_labelExcludedMzExample");
      this.m_labelExcludedMzExample.Name = "m_labelExcludedMzExample";
      // 
      // m_tbEICSNTThreshold
      // 
      resources.ApplyResources(this.m_tbEICSNTThreshold, "m_tbEICSNTThreshold");
      this.m_tbEICSNTThreshold.Name = "m_tbEICSNTThreshold";
      // 
      // label13
      // 
      resources.ApplyResources(label13, "label13");
      label13.Name = "label13";
      // 
      // label9
      // 
      resources.ApplyResources(label9, "label9");
      label9.Name = "label9";
      // 
      // m_tbSpectrumPeakThreshold
      // 
      resources.ApplyResources(this.m_tbSpectrumPeakThreshold, "m_tbSpectrumPeakThreshold");
      this.m_tbSpectrumPeakThreshold.Name = "m_tbSpectrumPeakThreshold";
      // 
      // label8
      // 
      resources.ApplyResources(label8, "label8");
      label8.Name = "label8";
      // 
      // m_tbExcludedMz
      // 
      resources.ApplyResources(this.m_tbExcludedMz, "m_tbExcludedMz");
      this.m_tbExcludedMz.Name = "m_tbExcludedMz";
      // 
      // label7
      // 
      resources.ApplyResources(label7, "label7");
      label7.Name = "label7";
      // 
      // groupBox2
      // 
      resources.ApplyResources(groupBox2, "groupBox2");
      groupBox2.Controls.Add(this.m_cbMzDeltaUnits);
      groupBox2.Controls.Add(this.m_tbRightMzDelta);
      groupBox2.Controls.Add(this.m_tbLeftMzDelta);
      groupBox2.Controls.Add(label6);
      groupBox2.Controls.Add(labelx);
      groupBox2.Controls.Add(label3);
      groupBox2.Name = "groupBox2";
      groupBox2.TabStop = false;
      // 
      // m_cbMzDeltaUnits
      // 
      this.m_cbMzDeltaUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_cbMzDeltaUnits.FormattingEnabled = true;
      resources.ApplyResources(this.m_cbMzDeltaUnits, "m_cbMzDeltaUnits");
      this.m_cbMzDeltaUnits.Name = "m_cbMzDeltaUnits";
      // 
      // m_tbRightMzDelta
      // 
      resources.ApplyResources(this.m_tbRightMzDelta, "m_tbRightMzDelta");
      this.m_tbRightMzDelta.Name = "m_tbRightMzDelta";
      // 
      // m_tbLeftMzDelta
      // 
      resources.ApplyResources(this.m_tbLeftMzDelta, "m_tbLeftMzDelta");
      this.m_tbLeftMzDelta.Name = "m_tbLeftMzDelta";
      // 
      // label6
      // 
      resources.ApplyResources(label6, "label6");
      label6.Name = "label6";
      // 
      // labelx
      // 
      resources.ApplyResources(labelx, "labelx");
      labelx.Name = "labelx";
      // 
      // label3
      // 
      resources.ApplyResources(label3, "label3");
      label3.Name = "label3";
      // 
      // groupBox1
      // 
      resources.ApplyResources(groupBox1, "groupBox1");
      groupBox1.Controls.Add(this.m_tbWindowSizeFactor);
      groupBox1.Controls.Add(label1);
      groupBox1.Name = "groupBox1";
      groupBox1.TabStop = false;
      // 
      // m_tbWindowSizeFactor
      // 
      resources.ApplyResources(this.m_tbWindowSizeFactor, "m_tbWindowSizeFactor");
      this.m_tbWindowSizeFactor.Name = "m_tbWindowSizeFactor";
      // 
      // label1
      // 
      resources.ApplyResources(label1, "label1");
      label1.Name = "label1";
      // 
      // label18
      // 
      resources.ApplyResources(label18, "label18");
      label18.Name = "label18";
      // 
      // label17
      // 
      resources.ApplyResources(label17, "label17");
      label17.Name = "label17";
      // 
      // label21
      // 
      resources.ApplyResources(label21, "label21");
      label21.Name = "label21";
      // 
      // label24
      // 
      resources.ApplyResources(label24, "label24");
      label24.Name = "label24";
      // 
      // label22
      // 
      resources.ApplyResources(label22, "label22");
      label22.Name = "label22";
      // 
      // label23
      // 
      resources.ApplyResources(label23, "label23");
      label23.Name = "label23";
      // 
      // label29
      // 
      resources.ApplyResources(label29, "label29");
      label29.Name = "label29";
      // 
      // label28
      // 
      resources.ApplyResources(label28, "label28");
      label28.Name = "label28";
      // 
      // label27
      // 
      resources.ApplyResources(label27, "label27");
      label27.Name = "label27";
      // 
      // label26
      // 
      resources.ApplyResources(label26, "label26");
      label26.Name = "label26";
      // 
      // label25
      // 
      resources.ApplyResources(label25, "label25");
      label25.Name = "label25";
      // 
      // label5
      // 
      resources.ApplyResources(label5, "label5");
      label5.Name = "label5";
      // 
      // label10
      // 
      resources.ApplyResources(label10, "label10");
      label10.Name = "label10";
      // 
      // m_tabControl
      // 
      resources.ApplyResources(this.m_tabControl, "m_tabControl");
      this.m_tabControl.Controls.Add(this.m_tabPageDeconvolution);
      this.m_tabControl.Controls.Add(this.m_tabPageLibrarySearch);
      this.m_tabControl.Controls.Add(this.m_tabPageCompoundIdentification);
      this.m_tabControl.Name = "m_tabControl";
      this.m_tabControl.SelectedIndex = 0;
      // 
      // m_tabPageDeconvolution
      // 
      this.m_tabPageDeconvolution.Controls.Add(groupBox4);
      this.m_tabPageDeconvolution.Controls.Add(groupBox3);
      this.m_tabPageDeconvolution.Controls.Add(groupBox2);
      this.m_tabPageDeconvolution.Controls.Add(groupBox1);
      resources.ApplyResources(this.m_tabPageDeconvolution, "m_tabPageDeconvolution");
      this.m_tabPageDeconvolution.Name = "m_tabPageDeconvolution";
      this.m_tabPageDeconvolution.UseVisualStyleBackColor = true;
      // 
      // m_tabPageLibrarySearch
      // 
      this.m_tabPageLibrarySearch.Controls.Add(this.groupBox7);
      this.m_tabPageLibrarySearch.Controls.Add(this.groupBox6);
      this.m_tabPageLibrarySearch.Controls.Add(this.groupBox5);
      resources.ApplyResources(this.m_tabPageLibrarySearch, "m_tabPageLibrarySearch");
      this.m_tabPageLibrarySearch.Name = "m_tabPageLibrarySearch";
      this.m_tabPageLibrarySearch.UseVisualStyleBackColor = true;
      // 
      // groupBox7
      // 
      this.groupBox7.Controls.Add(this.m_groupBoxRTMismatchPenalty);
      this.groupBox7.Controls.Add(this.m_groupBoxRTPenaltyFunction);
      this.groupBox7.Controls.Add(this.m_cbLibraryUseRTMatch);
      this.groupBox7.Controls.Add(this.m_buttonBrowseRTCalibrationFile);
      this.groupBox7.Controls.Add(this.m_tbRTCalibrationFile);
      this.groupBox7.Controls.Add(label24);
      resources.ApplyResources(this.groupBox7, "groupBox7");
      this.groupBox7.Name = "groupBox7";
      this.groupBox7.TabStop = false;
      // 
      // m_groupBoxRTMismatchPenalty
      // 
      this.m_groupBoxRTMismatchPenalty.Controls.Add(this.m_rbAdditive);
      this.m_groupBoxRTMismatchPenalty.Controls.Add(this.m_rbMultiplicative);
      this.m_groupBoxRTMismatchPenalty.Controls.Add(this.m_tbMaxRTPenalty);
      this.m_groupBoxRTMismatchPenalty.Controls.Add(label21);
      resources.ApplyResources(this.m_groupBoxRTMismatchPenalty, "m_groupBoxRTMismatchPenalty");
      this.m_groupBoxRTMismatchPenalty.Name = "m_groupBoxRTMismatchPenalty";
      this.m_groupBoxRTMismatchPenalty.TabStop = false;
      // 
      // m_rbAdditive
      // 
      resources.ApplyResources(this.m_rbAdditive, "m_rbAdditive");
      this.m_rbAdditive.Name = "m_rbAdditive";
      this.m_rbAdditive.TabStop = true;
      this.m_rbAdditive.UseVisualStyleBackColor = true;
      this.m_rbAdditive.CheckedChanged += new System.EventHandler(this.RadioButtonAdditive_CheckedChanged);
      // 
      // m_rbMultiplicative
      // 
      resources.ApplyResources(this.m_rbMultiplicative, "m_rbMultiplicative");
      this.m_rbMultiplicative.Name = "m_rbMultiplicative";
      this.m_rbMultiplicative.TabStop = true;
      this.m_rbMultiplicative.UseVisualStyleBackColor = true;
      // 
      // m_tbMaxRTPenalty
      // 
      resources.ApplyResources(this.m_tbMaxRTPenalty, "m_tbMaxRTPenalty");
      this.m_tbMaxRTPenalty.Name = "m_tbMaxRTPenalty";
      // 
      // m_groupBoxRTPenaltyFunction
      // 
      this.m_groupBoxRTPenaltyFunction.Controls.Add(this.m_tbLibraryStandardDeviation);
      this.m_groupBoxRTPenaltyFunction.Controls.Add(this.label30);
      this.m_groupBoxRTPenaltyFunction.Controls.Add(this.m_rbGaussian);
      this.m_groupBoxRTPenaltyFunction.Controls.Add(this.m_rbTrapezoidal);
      this.m_groupBoxRTPenaltyFunction.Controls.Add(label22);
      this.m_groupBoxRTPenaltyFunction.Controls.Add(this.label31);
      this.m_groupBoxRTPenaltyFunction.Controls.Add(this.label4);
      this.m_groupBoxRTPenaltyFunction.Controls.Add(this.m_tbRTRange);
      this.m_groupBoxRTPenaltyFunction.Controls.Add(this.label2);
      this.m_groupBoxRTPenaltyFunction.Controls.Add(label23);
      this.m_groupBoxRTPenaltyFunction.Controls.Add(this.m_tbRTRangeNoPenalty);
      resources.ApplyResources(this.m_groupBoxRTPenaltyFunction, "m_groupBoxRTPenaltyFunction");
      this.m_groupBoxRTPenaltyFunction.Name = "m_groupBoxRTPenaltyFunction";
      this.m_groupBoxRTPenaltyFunction.TabStop = false;
      // 
      // m_tbLibraryStandardDeviation
      // 
      resources.ApplyResources(this.m_tbLibraryStandardDeviation, "m_tbLibraryStandardDeviation");
      this.m_tbLibraryStandardDeviation.Name = "m_tbLibraryStandardDeviation";
      // 
      // label30
      // 
      resources.ApplyResources(this.label30, "label30");
      this.label30.Name = "label30";
      // 
      // m_rbGaussian
      // 
      resources.ApplyResources(this.m_rbGaussian, "m_rbGaussian");
      this.m_rbGaussian.Name = "m_rbGaussian";
      this.m_rbGaussian.TabStop = true;
      this.m_rbGaussian.UseVisualStyleBackColor = true;
      // 
      // m_rbTrapezoidal
      // 
      resources.ApplyResources(this.m_rbTrapezoidal, "m_rbTrapezoidal");
      this.m_rbTrapezoidal.Name = "m_rbTrapezoidal";
      this.m_rbTrapezoidal.TabStop = true;
      this.m_rbTrapezoidal.UseVisualStyleBackColor = true;
      this.m_rbTrapezoidal.CheckedChanged += new System.EventHandler(this.RadioButtonTrapezoidal_CheckedChanged);
      // 
      // label31
      // 
      resources.ApplyResources(this.label31, "label31");
      this.label31.Name = "label31";
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // m_tbRTRange
      // 
      resources.ApplyResources(this.m_tbRTRange, "m_tbRTRange");
      this.m_tbRTRange.Name = "m_tbRTRange";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // m_tbRTRangeNoPenalty
      // 
      resources.ApplyResources(this.m_tbRTRangeNoPenalty, "m_tbRTRangeNoPenalty");
      this.m_tbRTRangeNoPenalty.Name = "m_tbRTRangeNoPenalty";
      // 
      // m_cbLibraryUseRTMatch
      // 
      resources.ApplyResources(this.m_cbLibraryUseRTMatch, "m_cbLibraryUseRTMatch");
      this.m_cbLibraryUseRTMatch.Name = "m_cbLibraryUseRTMatch";
      this.m_cbLibraryUseRTMatch.UseVisualStyleBackColor = true;
      this.m_cbLibraryUseRTMatch.CheckedChanged += new System.EventHandler(this.CheckBoxUseRTMatch_CheckedChanged);
      // 
      // m_buttonBrowseRTCalibrationFile
      // 
      resources.ApplyResources(this.m_buttonBrowseRTCalibrationFile, "m_buttonBrowseRTCalibrationFile");
      this.m_buttonBrowseRTCalibrationFile.Name = "m_buttonBrowseRTCalibrationFile";
      this.m_buttonBrowseRTCalibrationFile.UseVisualStyleBackColor = true;
      this.m_buttonBrowseRTCalibrationFile.Click += new System.EventHandler(this.ButtonBrowseRTCalibrationFile_Click);
      // 
      // m_tbRTCalibrationFile
      // 
      resources.ApplyResources(this.m_tbRTCalibrationFile, "m_tbRTCalibrationFile");
      this.m_tbRTCalibrationFile.Name = "m_tbRTCalibrationFile";
      // 
      // groupBox6
      // 
      this.groupBox6.Controls.Add(this.m_checkBoxScreeningEnabled);
      this.groupBox6.Controls.Add(this.m_checkBoxNISTCompatible);
      this.groupBox6.Controls.Add(this.label16);
      this.groupBox6.Controls.Add(this.label12);
      this.groupBox6.Controls.Add(this.m_tbLibraryMinMz);
      resources.ApplyResources(this.groupBox6, "groupBox6");
      this.groupBox6.Name = "groupBox6";
      this.groupBox6.TabStop = false;
      // 
      // m_checkBoxScreeningEnabled
      // 
      resources.ApplyResources(this.m_checkBoxScreeningEnabled, "m_checkBoxScreeningEnabled");
      this.m_checkBoxScreeningEnabled.Name = "m_checkBoxScreeningEnabled";
      this.m_checkBoxScreeningEnabled.UseVisualStyleBackColor = true;
      // 
      // m_checkBoxNISTCompatible
      // 
      resources.ApplyResources(this.m_checkBoxNISTCompatible, "m_checkBoxNISTCompatible");
      this.m_checkBoxNISTCompatible.Name = "m_checkBoxNISTCompatible";
      this.m_checkBoxNISTCompatible.UseVisualStyleBackColor = true;
      // 
      // label16
      // 
      resources.ApplyResources(this.label16, "label16");
      this.label16.Name = "label16";
      // 
      // label12
      // 
      resources.ApplyResources(this.label12, "label12");
      this.label12.Name = "label12";
      // 
      // m_tbLibraryMinMz
      // 
      resources.ApplyResources(this.m_tbLibraryMinMz, "m_tbLibraryMinMz");
      this.m_tbLibraryMinMz.Name = "m_tbLibraryMinMz";
      // 
      // groupBox5
      // 
      this.groupBox5.Controls.Add(label17);
      this.groupBox5.Controls.Add(label18);
      this.groupBox5.Controls.Add(this.m_tbMaxHitCount);
      this.groupBox5.Controls.Add(this.m_tbLibraryMinMatchScore);
      resources.ApplyResources(this.groupBox5, "groupBox5");
      this.groupBox5.Name = "groupBox5";
      this.groupBox5.TabStop = false;
      // 
      // m_tbMaxHitCount
      // 
      resources.ApplyResources(this.m_tbMaxHitCount, "m_tbMaxHitCount");
      this.m_tbMaxHitCount.Name = "m_tbMaxHitCount";
      // 
      // m_tbLibraryMinMatchScore
      // 
      resources.ApplyResources(this.m_tbLibraryMinMatchScore, "m_tbLibraryMinMatchScore");
      this.m_tbLibraryMinMatchScore.Name = "m_tbLibraryMinMatchScore";
      // 
      // m_tabPageCompoundIdentification
      // 
      this.m_tabPageCompoundIdentification.Controls.Add(this.label11);
      this.m_tabPageCompoundIdentification.Controls.Add(this.m_tbRTMatchTolerance);
      this.m_tabPageCompoundIdentification.Controls.Add(label10);
      this.m_tabPageCompoundIdentification.Controls.Add(label5);
      this.m_tabPageCompoundIdentification.Controls.Add(this.m_tbMaxRelativeScoreDrop);
      this.m_tabPageCompoundIdentification.Controls.Add(this.m_tbMaxHitGroupLength);
      this.m_tabPageCompoundIdentification.Controls.Add(this.m_tbMinIonsRequiredForSearch);
      this.m_tabPageCompoundIdentification.Controls.Add(this.m_tbCompoundMinMatchScore);
      this.m_tabPageCompoundIdentification.Controls.Add(this.m_tbMaxCompoundsPerComponent);
      this.m_tabPageCompoundIdentification.Controls.Add(label29);
      this.m_tabPageCompoundIdentification.Controls.Add(label28);
      this.m_tabPageCompoundIdentification.Controls.Add(label27);
      this.m_tabPageCompoundIdentification.Controls.Add(label26);
      this.m_tabPageCompoundIdentification.Controls.Add(label25);
      resources.ApplyResources(this.m_tabPageCompoundIdentification, "m_tabPageCompoundIdentification");
      this.m_tabPageCompoundIdentification.Name = "m_tabPageCompoundIdentification";
      this.m_tabPageCompoundIdentification.UseVisualStyleBackColor = true;
      // 
      // label11
      // 
      resources.ApplyResources(this.label11, "label11");
      this.label11.Name = "label11";
      // 
      // m_tbRTMatchTolerance
      // 
      resources.ApplyResources(this.m_tbRTMatchTolerance, "m_tbRTMatchTolerance");
      this.m_tbRTMatchTolerance.Name = "m_tbRTMatchTolerance";
      // 
      // m_tbMaxRelativeScoreDrop
      // 
      resources.ApplyResources(this.m_tbMaxRelativeScoreDrop, "m_tbMaxRelativeScoreDrop");
      this.m_tbMaxRelativeScoreDrop.Name = "m_tbMaxRelativeScoreDrop";
      // 
      // m_tbMaxHitGroupLength
      // 
      resources.ApplyResources(this.m_tbMaxHitGroupLength, "m_tbMaxHitGroupLength");
      this.m_tbMaxHitGroupLength.Name = "m_tbMaxHitGroupLength";
      // 
      // m_tbMinIonsRequiredForSearch
      // 
      resources.ApplyResources(this.m_tbMinIonsRequiredForSearch, "m_tbMinIonsRequiredForSearch");
      this.m_tbMinIonsRequiredForSearch.Name = "m_tbMinIonsRequiredForSearch";
      // 
      // m_tbCompoundMinMatchScore
      // 
      resources.ApplyResources(this.m_tbCompoundMinMatchScore, "m_tbCompoundMinMatchScore");
      this.m_tbCompoundMinMatchScore.Name = "m_tbCompoundMinMatchScore";
      // 
      // m_tbMaxCompoundsPerComponent
      // 
      resources.ApplyResources(this.m_tbMaxCompoundsPerComponent, "m_tbMaxCompoundsPerComponent");
      this.m_tbMaxCompoundsPerComponent.Name = "m_tbMaxCompoundsPerComponent";
      // 
      // m_buttonCancel
      // 
      resources.ApplyResources(this.m_buttonCancel, "m_buttonCancel");
      this.m_buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.m_buttonCancel.Name = "m_buttonCancel";
      this.m_buttonCancel.UseVisualStyleBackColor = true;
      // 
      // m_buttonOk
      // 
      resources.ApplyResources(this.m_buttonOk, "m_buttonOk");
      this.m_buttonOk.Name = "m_buttonOk";
      this.m_buttonOk.UseVisualStyleBackColor = true;
      this.m_buttonOk.Click += new System.EventHandler(this.ButtonOk_Click);
      // 
      // m_buttonDefault
      // 
      resources.ApplyResources(this.m_buttonDefault, "m_buttonDefault");
      this.m_buttonDefault.Name = "m_buttonDefault";
      this.m_buttonDefault.UseVisualStyleBackColor = true;
      this.m_buttonDefault.Click += new System.EventHandler(this.ButtonDefault_Click);
      // 
      // m_buttonRest
      // 
      resources.ApplyResources(this.m_buttonRest, "m_buttonRest");
      this.m_buttonRest.Name = "m_buttonRest";
      this.m_buttonRest.UseVisualStyleBackColor = true;
      this.m_buttonRest.Click += new System.EventHandler(this.ButtonReset_Click);
      // 
      // UnknownsAnalysisParametersDialog
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.m_buttonCancel;
      this.Controls.Add(this.m_buttonRest);
      this.Controls.Add(this.m_buttonDefault);
      this.Controls.Add(this.m_buttonOk);
      this.Controls.Add(this.m_buttonCancel);
      this.Controls.Add(this.m_tabControl);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "UnknownsAnalysisParametersDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      groupBox4.ResumeLayout(false);
      groupBox4.PerformLayout();
      groupBox3.ResumeLayout(false);
      groupBox3.PerformLayout();
      groupBox2.ResumeLayout(false);
      groupBox2.PerformLayout();
      groupBox1.ResumeLayout(false);
      groupBox1.PerformLayout();
      this.m_tabControl.ResumeLayout(false);
      this.m_tabPageDeconvolution.ResumeLayout(false);
      this.m_tabPageLibrarySearch.ResumeLayout(false);
      this.groupBox7.ResumeLayout(false);
      this.groupBox7.PerformLayout();
      this.m_groupBoxRTMismatchPenalty.ResumeLayout(false);
      this.m_groupBoxRTMismatchPenalty.PerformLayout();
      this.m_groupBoxRTPenaltyFunction.ResumeLayout(false);
      this.m_groupBoxRTPenaltyFunction.PerformLayout();
      this.groupBox6.ResumeLayout(false);
      this.groupBox6.PerformLayout();
      this.groupBox5.ResumeLayout(false);
      this.groupBox5.PerformLayout();
      this.m_tabPageCompoundIdentification.ResumeLayout(false);
      this.m_tabPageCompoundIdentification.PerformLayout();
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.TabControl m_tabControl;
    private System.Windows.Forms.TabPage m_tabPageDeconvolution;
    private System.Windows.Forms.TabPage m_tabPageLibrarySearch;
    private System.Windows.Forms.Button m_buttonCancel;
    private System.Windows.Forms.Button m_buttonOk;
    private System.Windows.Forms.TextBox m_tbWindowSizeFactor;
    private System.Windows.Forms.ComboBox m_cbMzDeltaUnits;
    private System.Windows.Forms.TextBox m_tbRightMzDelta;
    private System.Windows.Forms.TextBox m_tbLeftMzDelta;
    private System.Windows.Forms.TextBox m_tbModelShapePercentile;
    private System.Windows.Forms.CheckBox m_cbUseBasePeakShape;
    private System.Windows.Forms.TextBox m_tbEICSNTThreshold;
    private System.Windows.Forms.TextBox m_tbSpectrumPeakThreshold;
    private System.Windows.Forms.TextBox m_tbExcludedMz;
    private System.Windows.Forms.Button m_buttonBrowseRTCalibrationFile;
    private System.Windows.Forms.TextBox m_tbRTCalibrationFile;
    private System.Windows.Forms.TextBox m_tbRTRangeNoPenalty;
    private System.Windows.Forms.TextBox m_tbRTRange;
    private System.Windows.Forms.TextBox m_tbMaxRTPenalty;
    private System.Windows.Forms.TextBox m_tbLibraryMinMatchScore;
    private System.Windows.Forms.TextBox m_tbMaxHitCount;
    private System.Windows.Forms.TabPage m_tabPageCompoundIdentification;
    private System.Windows.Forms.Button m_buttonDefault;
    private System.Windows.Forms.TextBox m_tbMaxRelativeScoreDrop;
    private System.Windows.Forms.TextBox m_tbMaxHitGroupLength;
    private System.Windows.Forms.TextBox m_tbMinIonsRequiredForSearch;
    private System.Windows.Forms.TextBox m_tbCompoundMinMatchScore;
    private System.Windows.Forms.TextBox m_tbMaxCompoundsPerComponent;
    private System.Windows.Forms.Label m_labelExcludedMzExample;
    private System.Windows.Forms.Button m_buttonRest;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TextBox m_tbRTMatchTolerance;
    private System.Windows.Forms.Label label11;
    private System.Windows.Forms.CheckBox m_checkBoxScreeningEnabled;
    private System.Windows.Forms.CheckBox m_checkBoxNISTCompatible;
    private System.Windows.Forms.Label label12;
    private System.Windows.Forms.TextBox m_tbLibraryMinMz;
    private System.Windows.Forms.Label label16;
    private System.Windows.Forms.GroupBox groupBox5;
    private System.Windows.Forms.GroupBox groupBox7;
    private System.Windows.Forms.GroupBox m_groupBoxRTMismatchPenalty;
    private System.Windows.Forms.RadioButton m_rbAdditive;
    private System.Windows.Forms.RadioButton m_rbMultiplicative;
    private System.Windows.Forms.GroupBox m_groupBoxRTPenaltyFunction;
    private System.Windows.Forms.TextBox m_tbLibraryStandardDeviation;
    private System.Windows.Forms.Label label30;
    private System.Windows.Forms.RadioButton m_rbGaussian;
    private System.Windows.Forms.RadioButton m_rbTrapezoidal;
    private System.Windows.Forms.Label label31;
    private System.Windows.Forms.CheckBox m_cbLibraryUseRTMatch;
    private System.Windows.Forms.GroupBox groupBox6;
  }
}
