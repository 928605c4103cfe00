using System;
using System.Windows.Forms;
using System.ComponentModel;


namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
	/// <summary>
	/// Ties a control or common dialog to a help ID and shows the
	/// corresponding help when help is requested.
	/// </summary>
	public sealed class ControlHelpMap : IDisposable
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ControlHelpMap"/> class.
		/// </summary>
		/// <param name="control">
		/// <see cref="Control"/> object to tie to a specified help ID.
		/// </param>
		/// <param name="helpId">
		/// The help ID.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// Thrown if a <b>null</b> <see cref="Control"/> is supplied.
		/// </exception>
		public ControlHelpMap(Control control, int helpId)
		{
			if (control == null) throw new ArgumentNullException("control");

			// Keep a reference to the control
			// and register for help events.
			m_control = control;
            m_helpId = helpId;
			// The handler delegate keeps this object reachable from the control until Dispose
			// removes it.
			m_control.HelpRequested += new HelpEventHandler(OnHelpRequested);

			// If the supplied control is a form, intercept
			// the help button click event so that we
			// can pass it along to the help handler.
			Form form = m_control as Form;
			if (form != null)
			{
				// Turns on the caption help button. Windows Forms shows it only when the form has
				// neither a minimize nor a maximize box.
				form.HelpButton = true;
				form.HelpButtonClicked += new CancelEventHandler(OnHelpButtonClicked);
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ControlHelpMap"/> class.
		/// </summary>
		/// <param name="dialog">
		/// <see cref="CommonDialog"/> object to tie to a specified help ID.
		/// </param>
		/// <param name="helpId">
		/// The help ID.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// Thrown if a <b>null</b> <see cref="CommonDialog"/> is supplied.
		/// </exception>
		public ControlHelpMap(CommonDialog dialog, int helpId)
		{
			if (dialog == null) throw new ArgumentNullException("dialog");

			// Keep a reference to the dialog
			// and register for help events.
			m_commonDialog = dialog;            
			m_helpId = helpId;
			m_commonDialog.HelpRequest += new EventHandler(OnCommonDialogHelpRequest);
		}

		/// <summary>
		/// [Destructor] Finalizes the <see cref="ControlHelpMap"/> object.
		/// </summary>
		~ControlHelpMap()
		{
		}
		#endregion Constructors

		#region IDisposable Members

		/// <summary>
		/// Releases all resources used by the <b>ControlHelpMap</b>.
		/// </summary>
		public void Dispose()
		{
			// Release the reference to the Control, unregistering all
			// event handlers.
			if (m_control != null)
			{
				Form form = m_control as Form;
				if (form != null)
				{
					// Removing a new delegate instance works because delegates compare equal when
					// they share the same target and method.
					form.HelpButtonClicked -= new CancelEventHandler(OnHelpButtonClicked);
				}

				m_control.HelpRequested -= new HelpEventHandler(OnHelpRequested);
                // Don't ever release control, because we don't own.
				m_control = null;
			}

            // Release the reference to the Common Dialog, unregistering
            // all event handlers.
            if (m_commonDialog != null)
            {
                m_commonDialog.HelpRequest -= new EventHandler(OnCommonDialogHelpRequest);
                // Don't ever release control, because we don't own.
                m_commonDialog = null;
            }

			// The finalizer is empty, so suppressing it only spares the object a finalization
			// pass.
			GC.SuppressFinalize(this);
		}

		#endregion IDisposable Members


		#region Properties

		/// <summary>
		/// Gets the help ID.
		/// </summary>
		public int HelpId
		{
			get { return m_helpId; }
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Handles the <see cref="Form.HelpButtonClicked"/> event for the
		/// form that is this object's <see cref="Control"/>.
		/// </summary>
		/// <param name="sender">
		/// The <see cref="Form"/> raising the event.
		/// </param>
		/// <param name="e">
		/// <see cref="CancelEventArgs"/> object containing event data.
		/// </param>
		private void OnHelpButtonClicked(object sender, CancelEventArgs e)
		{
			ShowHelp(m_control);

			// Cancelling stops the form from entering its default context-help mode, where the
			// cursor waits for a click on a control.
			e.Cancel = true;
		}

		/// <summary>
		/// Handles the <see cref="Control.HelpRequested"/> event for a
		/// control with this class's control help map attached.
		/// </summary>
		/// <param name="sender">
		/// The <see cref="Control"/> raising the event.
		/// </param>
		/// <param name="e">
		/// <see cref="HelpEventArgs"/> object containing event data.
		/// </param>
		private void OnHelpRequested(object sender, HelpEventArgs e)
		{
			ShowHelp(m_control);
		}

        /// <summary>
        /// Handles the <see cref="CommonDialog.HelpRequest"/> event for a
        /// common dialog with this class's control help map attached.
        /// </summary>
        /// <param name="sender">
        /// The <see cref="CommonDialog"/> raising the event.
        /// </param>
        /// <param name="e">
        /// <see cref="EventArgs"/> object containing event data.
        /// </param>
        private void OnCommonDialogHelpRequest(object sender, EventArgs e)
        {
            // A common dialog is not a Control, so help is shown with no owner control.
            ShowHelp(null);
        }

		/// <summary>
		/// The contents are shown first and then the topic for the stored help ID, both with the
		/// same owner. The owner may be null.
		/// </summary>
		private void ShowHelp(Control control)
		{
            Utilities.ShowHelpContents(control);
			Utilities.ShowHelpTopic(control, m_helpId);
		}
		#endregion Private Methods

		#region Fields

		/// <summary>
		/// <see cref="Control"/> used in the control help map.
		/// </summary>
		private Control		    m_control;

        /// <summary>
        /// <see cref="CommonDialog"/> used in the control help map.
        /// </summary>
        private CommonDialog    m_commonDialog;

	    /// <summary>
	    /// Help ID associated with the <see cref="Control"/>.
	    /// </summary>
	    private int				m_helpId;    
    #endregion Fields
   
    }
}
