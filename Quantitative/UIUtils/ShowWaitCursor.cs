using System;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
	/// <summary>
	/// Provides support for working WaitCursors within a using block
	/// </summary>
	public sealed class ShowWaitCursor : IDisposable
	{
		private Cursor m_original;
		private Control m_control;

		/// <summary>
		/// Instantiate a new instance of ShowWaitCursor
		/// Display an hour glass and record the original one for restore later
		/// </summary>
		public ShowWaitCursor()
			: this( null )
		{
		}

		/// <summary>
		/// Instantiate a new instance of ShowWaitCursor
		/// Display an hour glass and record the original one for restore later
		/// </summary>
		public ShowWaitCursor( Control ctrl )
		{
			// The current cursor is saved so Dispose can restore it, not just reset to the
			// default.
			m_original = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;

			// the UseWaitCursor property on Control controls the WaitCursor for the control and its decendants
			// http://msdn.microsoft.com/en-us/library/system.windows.forms.control.usewaitcursor.aspx
			m_control = ctrl;
			// A null control gives only the global wait cursor.
			if ( m_control != null )
			{
				// set the control's UseWaitCursor to override autoenablewaitcursor
				m_control.UseWaitCursor = true;
			}

			// the static UseWaitCursor property on Application makes the cursor global for all Application Forms
			// http://msdn.microsoft.com/en-us/library/system.windows.forms.application.usewaitcursor.aspx
			Application.UseWaitCursor = true;
		}

		/// <summary>
		/// Clean up items that need disposal if they're not null
		/// </summary>
		public void Dispose()
		{
			// Dispose clears Application.UseWaitCursor outright, so nested instances end the wait
			// cursor when the inner one is disposed.
			if ( null != m_original )
			{
				Cursor.Current = m_original;
			}

			// Setting UseWaitCursor on a disposed control would throw, so it is skipped.
			if ( null != m_control && !m_control.IsDisposed )
			{
				m_control.UseWaitCursor = false;
			}

			Application.UseWaitCursor = false;

			// There is no finalizer, so this call has no effect beyond the usual pattern; Dispose
			// can be called again without error.
			GC.SuppressFinalize( this );
		}
	}
}
