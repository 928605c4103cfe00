using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Controls2;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs
{
    partial class SelectedMzMarkerDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
        [SuppressMessage("Microsoft.VisualStudio.Usage", "CA2209:DisplayNamesMustBeCorrectInResources",
        Justification = "Class is not exposed, label is not visible.")]
        [SuppressMessage("Microsoft.VisualStudio.Usage", "CA2209:DisplayNamesMustBeCorrectInResources",
        Justification = "Class is not exposed, label is not visible.")]
        [SuppressMessage("Microsoft.VisualStudio.Usage", "CA2209:DisplayNamesMustBeCorrectInResources",
        Justification = "Class is not exposed, label is not visible.")]
        [SuppressMessage("Microsoft.VisualStudio.Usage", "CA2209:DisplayNamesMustBeCorrectInResources",
        Justification = "Class is not exposed, label is not visible.")]
        [SuppressMessage("Microsoft.VisualStudio.Usage", "CA2209:DisplayNamesMustBeCorrectInResources",
        Justification = "Class is not exposed, label is not visible.")]
        [SuppressMessage("Microsoft.VisualStudio.Usage", "CA2209:DisplayNamesMustBeCorrectInResources",
        Justification = "Class is not exposed, label is not visible.")]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectedMzMarkerDialog));
            this.label1 = new System.Windows.Forms.Label();
            this.m_comboBoxColor = new Agilent.MassSpectrometry.DataAnalysis.Quantitative.Controls2.ColorComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.m_checkBoxFill = new System.Windows.Forms.CheckBox();
            this.m_comboBoxSize = new System.Windows.Forms.ComboBox();
            this.m_buttonOk = new System.Windows.Forms.Button();
            this.m_buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // m_comboBoxColor
            // 
            this.m_comboBoxColor.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.m_comboBoxColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.m_comboBoxColor, "m_comboBoxColor");
            this.m_comboBoxColor.Name = "m_comboBoxColor";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // m_checkBoxFill
            // 
            resources.ApplyResources(this.m_checkBoxFill, "m_checkBoxFill");
            this.m_checkBoxFill.Name = "m_checkBoxFill";
            this.m_checkBoxFill.UseVisualStyleBackColor = true;
            // 
            // m_comboBoxSize
            // 
            this.m_comboBoxSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_comboBoxSize.FormattingEnabled = true;
            resources.ApplyResources(this.m_comboBoxSize, "m_comboBoxSize");
            this.m_comboBoxSize.Name = "m_comboBoxSize";
            // 
            // m_buttonOk
            // 
            resources.ApplyResources(this.m_buttonOk, "m_buttonOk");
            this.m_buttonOk.Name = "m_buttonOk";
            this.m_buttonOk.UseVisualStyleBackColor = true;
            this.m_buttonOk.Click += new System.EventHandler(this.ButtonOk_Click);
            // 
            // m_buttonCancel
            // 
            resources.ApplyResources(this.m_buttonCancel, "m_buttonCancel");
            this.m_buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_buttonCancel.Name = "m_buttonCancel";
            this.m_buttonCancel.UseVisualStyleBackColor = true;
            // 
            // SelectedMzMarkerDialog
            // 
            this.AcceptButton = this.m_buttonOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_buttonCancel;
            this.Controls.Add(this.m_buttonCancel);
            this.Controls.Add(this.m_buttonOk);
            this.Controls.Add(this.m_comboBoxSize);
            this.Controls.Add(this.m_checkBoxFill);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.m_comboBoxColor);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectedMzMarkerDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private Label label1;
        private ColorComboBox m_comboBoxColor;
        private Label label2;
        private CheckBox m_checkBoxFill;
        private ComboBox m_comboBoxSize;
        private Button m_buttonOk;
        private Button m_buttonCancel;
    }
}
