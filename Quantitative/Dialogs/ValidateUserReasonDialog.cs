/*
 * Shows a modal prompt that can ask for a user name and password, a reason for an action, or both,
 * depending on which group boxes the caller enables. Pressing OK checks the credentials through
 * the assigned compliance object and counts failed attempts. Once MaxTrial failures are reached,
 * it marks validation as executed and closes with OK. After a successful check, or when credential
 * entry is disabled, it stores the reason on the compliance object if reason entry is enabled.
 * Compliance must be set before OK is pressed whenever either group is enabled.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Compliance;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs
{
	/// <summary>
	/// Summary description for ValidateUserReasonDialog.
	/// </summary>
	public class ValidateUserReasonDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox m_textBoxAction;
		private System.Windows.Forms.GroupBox m_groupBoxUser;
		private System.Windows.Forms.TextBox m_textBoxPassword;
		private System.Windows.Forms.TextBox m_textBoxUser;
		private System.Windows.Forms.GroupBox m_groupBoxReason;
		private System.Windows.Forms.TextBox m_textBoxReason;
		private System.Windows.Forms.Label m_labelReason;
		private System.Windows.Forms.Button m_buttonOk;
		private System.Windows.Forms.Button m_buttonCancel;

		private ICompliance m_compliance;
		private int m_maxTrial = 3;
		/// <summary>
		/// Failed validations since the dialog was created; it is never reset, so reusing one
		/// instance keeps counting.
		/// </summary>
		private int m_trial = 0;

		private UIUtils.ControlHelpMap m_help;

		private System.ComponentModel.IContainer components;

		public ValidateUserReasonDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//help
			m_help = new UIUtils.ControlHelpMap( this, 5145 );
		}

		public ICompliance Compliance
		{
			get
			{
				return m_compliance;
			}
			set
			{
				m_compliance = value;
			}
		}

		public int MaxTrial
		{
			get
			{
				return m_maxTrial;
			}
			set
			{
				m_maxTrial = value;
			}
		}

		public string ActionString
		{
			set
			{
				m_textBoxAction.Text = value;
			}

			get
			{
				return m_textBoxAction.Text;
			}
		}

		public bool ValidateUserEnabled
		{
			get
			{
				return m_groupBoxUser.Enabled; 
			}
			set
			{
				m_groupBoxUser.Enabled = value; 
			}
		}
		
		public bool ReasonEnabled
		{
			get
			{
				return m_groupBoxReason.Enabled; 
			}
			set
			{
				m_groupBoxReason.Enabled = value; 
			}
		}

		/// <summary>
		/// Selecting all text on entry lets typing replace the previous contents of the user,
		/// password or reason box.
		/// </summary>
		private void OnTextBoxEnter(object sender, System.EventArgs e)
		{
			TextBox textbox = sender as TextBox;
			textbox.SelectAll();
		}

		private void OnButtonOkClick(object sender, System.EventArgs e)
		{
			if( m_groupBoxUser.Enabled )
			{
				bool isUserValid = false;
				// Validate reports failure by throwing; only these two exception types are shown
				// to the user, and any other type propagates out of the click handler.
				try
				{
					((IComplianceLogon)m_compliance).Validate(m_textBoxUser.Text, m_textBoxPassword.Text);
					isUserValid = true;
				}
				catch( Win32Exception w32e )
				{
					UIUtils.Utilities.ShowExceptionMessage( this, w32e );
				}
				catch( AuditTrailException ate )
				{
					UIUtils.Utilities.ShowExceptionMessage( this, ate );
				}

				if( !isUserValid )
				{
					// With MaxTrial 3, the first two failures return and leave the dialog open for
					// another try; the third makes m_trial 3 and closes with OK without storing
					// the reason. A MaxTrial of 0 or less closes on the first failure.
					if( ++m_trial >= m_maxTrial )
					{
						m_compliance.UserValidationExecuted = true;
						DialogResult = DialogResult.OK;
					}
					return;
				}
			}

			// Reached only after a successful check or when the user group is disabled.
			if( m_groupBoxReason.Enabled )
			{
				m_compliance.CommandReason = m_textBoxReason.Text;
			}

			DialogResult = DialogResult.OK;
		}

		#region Windows form designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (m_help != null) )
			{
				m_help.Dispose();
				m_help = null;
			}
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Windows.Forms.Label m_labelAction;
			System.Windows.Forms.Label m_labelUserPassword;
			System.Windows.Forms.Label m_labelPassword;
			System.Windows.Forms.Label m_labelUser;
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValidateUserReasonDialog));
			this.m_textBoxAction = new System.Windows.Forms.TextBox();
			this.m_groupBoxUser = new System.Windows.Forms.GroupBox();
			this.m_textBoxPassword = new System.Windows.Forms.TextBox();
			this.m_textBoxUser = new System.Windows.Forms.TextBox();
			this.m_groupBoxReason = new System.Windows.Forms.GroupBox();
			this.m_textBoxReason = new System.Windows.Forms.TextBox();
			this.m_labelReason = new System.Windows.Forms.Label();
			this.m_buttonOk = new System.Windows.Forms.Button();
			this.m_buttonCancel = new System.Windows.Forms.Button();
			m_labelAction = new System.Windows.Forms.Label();
			m_labelUserPassword = new System.Windows.Forms.Label();
			m_labelPassword = new System.Windows.Forms.Label();
			m_labelUser = new System.Windows.Forms.Label();
			this.m_groupBoxUser.SuspendLayout();
			this.m_groupBoxReason.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_labelAction
			// 
			resources.ApplyResources(m_labelAction, "m_labelAction");
			m_labelAction.Name = "m_labelAction";
			// 
			// m_labelUserPassword
			// 
			resources.ApplyResources(m_labelUserPassword, "m_labelUserPassword");
			m_labelUserPassword.Name = "m_labelUserPassword";
			// 
			// m_labelPassword
			// 
			resources.ApplyResources(m_labelPassword, "m_labelPassword");
			m_labelPassword.Name = "m_labelPassword";
			// 
			// m_labelUser
			// 
			resources.ApplyResources(m_labelUser, "m_labelUser");
			m_labelUser.Name = "m_labelUser";
			// 
			// m_textBoxAction
			// 
			resources.ApplyResources(this.m_textBoxAction, "m_textBoxAction");
			this.m_textBoxAction.Name = "m_textBoxAction";
			this.m_textBoxAction.ReadOnly = true;
			// 
			// m_groupBoxUser
			// 
			resources.ApplyResources(this.m_groupBoxUser, "m_groupBoxUser");
			this.m_groupBoxUser.Controls.Add(m_labelUserPassword);
			this.m_groupBoxUser.Controls.Add(m_labelPassword);
			this.m_groupBoxUser.Controls.Add(this.m_textBoxPassword);
			this.m_groupBoxUser.Controls.Add(this.m_textBoxUser);
			this.m_groupBoxUser.Controls.Add(m_labelUser);
			this.m_groupBoxUser.Name = "m_groupBoxUser";
			this.m_groupBoxUser.TabStop = false;
			// 
			// m_textBoxPassword
			// 
			resources.ApplyResources(this.m_textBoxPassword, "m_textBoxPassword");
			this.m_textBoxPassword.Name = "m_textBoxPassword";
			this.m_textBoxPassword.Enter += new System.EventHandler(this.OnTextBoxEnter);
			// 
			// m_textBoxUser
			// 
			resources.ApplyResources(this.m_textBoxUser, "m_textBoxUser");
			this.m_textBoxUser.Name = "m_textBoxUser";
			this.m_textBoxUser.Enter += new System.EventHandler(this.OnTextBoxEnter);
			// 
			// m_groupBoxReason
			// 
			resources.ApplyResources(this.m_groupBoxReason, "m_groupBoxReason");
			this.m_groupBoxReason.Controls.Add(this.m_textBoxReason);
			this.m_groupBoxReason.Controls.Add(this.m_labelReason);
			this.m_groupBoxReason.Name = "m_groupBoxReason";
			this.m_groupBoxReason.TabStop = false;
			// 
			// m_textBoxReason
			// 
			this.m_textBoxReason.AcceptsReturn = true;
			resources.ApplyResources(this.m_textBoxReason, "m_textBoxReason");
			this.m_textBoxReason.Name = "m_textBoxReason";
			this.m_textBoxReason.Enter += new System.EventHandler(this.OnTextBoxEnter);
			// 
			// m_labelReason
			// 
			resources.ApplyResources(this.m_labelReason, "m_labelReason");
			this.m_labelReason.Name = "m_labelReason";
			// 
			// m_buttonOk
			// 
			resources.ApplyResources(this.m_buttonOk, "m_buttonOk");
			this.m_buttonOk.Name = "m_buttonOk";
			this.m_buttonOk.UseVisualStyleBackColor = true;
			this.m_buttonOk.Click += new System.EventHandler(this.OnButtonOkClick);
			// 
			// m_buttonCancel
			// 
			this.m_buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.m_buttonCancel, "m_buttonCancel");
			this.m_buttonCancel.Name = "m_buttonCancel";
			this.m_buttonCancel.UseVisualStyleBackColor = true;
			// 
			// ValidateUserReasonDialog
			// 
			this.AcceptButton = this.m_buttonOk;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.m_buttonCancel;
			this.Controls.Add(this.m_buttonCancel);
			this.Controls.Add(this.m_buttonOk);
			this.Controls.Add(this.m_groupBoxReason);
			this.Controls.Add(this.m_groupBoxUser);
			this.Controls.Add(this.m_textBoxAction);
			this.Controls.Add(m_labelAction);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ValidateUserReasonDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.m_groupBoxUser.ResumeLayout(false);
			this.m_groupBoxUser.PerformLayout();
			this.m_groupBoxReason.ResumeLayout(false);
			this.m_groupBoxReason.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
