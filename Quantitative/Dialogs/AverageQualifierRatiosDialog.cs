using System;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs {
	/// <summary>
	/// This dialog box is used to select data rows.
	/// </summary>
	public class AverageQualifierRatiosDialog : SelectDataRowsDialog {
		/// <summary>
		/// Constructor.
		/// </summary>
		public AverageQualifierRatiosDialog() {
			InitializeComponent();
		}
		/// <summary>
		/// Value indicating whether to include calibrant samples.
		/// </summary>
		public bool CalsChecked {
			get { return m_checkBoxCals.Checked; }
			set { m_checkBoxCals.Checked = value; }
		}
		/// <summary>
		/// Value indicating whether to include QC samples.
		/// </summary>
		public bool QCsChecked {
			get { return m_checkBoxQCs.Checked; }
			set { m_checkBoxQCs.Checked = value; }
		}
		/// <summary>
		/// Sets the buttons, also checking the sample type options.
		/// </summary>
		protected override void SetButtons() {
			// The base rules run first. This override can only disable OK, never enable it, so OK
			// also needs at least one sample type checked.
			base.SetButtons();
			if ( !m_checkBoxCals.Checked && !m_checkBoxQCs.Checked ) {
				// If neither box is checked, don't allow OK.
				OkButton.Enabled = false;
			}
		}
		#region Event Handlers
		private void OnCheckedChanged( object sender, EventArgs e ) {
			// Both check boxes share this handler, so toggling either one re-evaluates the OK
			// button.
			SetButtons();
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Initializes the controls of the dialog.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( AverageQualifierRatiosDialog ) );
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.m_checkBoxCals = new System.Windows.Forms.CheckBox();
			this.m_checkBoxQCs = new System.Windows.Forms.CheckBox();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_panelGrid
			// 
			resources.ApplyResources( this.m_panelGrid, "m_panelGrid" );
			// 
			// groupBox1
			// 
			resources.ApplyResources( this.groupBox1, "groupBox1" );
			this.groupBox1.Controls.Add( this.m_checkBoxCals );
			this.groupBox1.Controls.Add( this.m_checkBoxQCs );
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// m_checkBoxCals
			// 
			resources.ApplyResources( this.m_checkBoxCals, "m_checkBoxCals" );
			this.m_checkBoxCals.Checked = true;
			this.m_checkBoxCals.CheckState = System.Windows.Forms.CheckState.Checked;
			this.m_checkBoxCals.Name = "m_checkBoxCals";
			this.m_checkBoxCals.UseVisualStyleBackColor = true;
			this.m_checkBoxCals.CheckedChanged += new EventHandler( this.OnCheckedChanged );
			// 
			// m_checkBoxQCs
			// 
			resources.ApplyResources( this.m_checkBoxQCs, "m_checkBoxQCs" );
			this.m_checkBoxQCs.Checked = true;
			this.m_checkBoxQCs.CheckState = System.Windows.Forms.CheckState.Checked;
			this.m_checkBoxQCs.Name = "m_checkBoxQCs";
			this.m_checkBoxQCs.UseVisualStyleBackColor = true;
			this.m_checkBoxQCs.CheckedChanged += new EventHandler( this.OnCheckedChanged );
			// 
			// AverageQualifierRatiosDialog
			// 
			resources.ApplyResources( this, "$this" );
			this.Controls.Add( this.groupBox1 );
			this.Name = "AverageQualifierRatiosDialog";
			this.Controls.SetChildIndex( this.groupBox1, 0 );
			this.Controls.SetChildIndex( this.m_panelGrid, 0 );
			this.groupBox1.ResumeLayout( false );
			this.groupBox1.PerformLayout();
			this.ResumeLayout( false );
			this.PerformLayout();
		}

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox m_checkBoxCals;
        private System.Windows.Forms.CheckBox m_checkBoxQCs;
	}
}
