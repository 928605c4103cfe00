/*
 * Turns a configured action string into a grid column behaviour, which is always a URL action.
 * UrlColumnAction keeps the text after a leading "URL" and colon as a format template. Register
 * makes the column show links and routes link clicks to PerformAction. PerformAction puts the
 * clicked cell text into the template and opens the result through the shell.
 */
using System;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.FormattedLinkLabel;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;
using System.Diagnostics;
using System.Security.Permissions;
using System.ComponentModel;
using System.Globalization;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Grid
{
    public abstract class ColumnAction
    {
        /// <summary>
        /// Only strings whose first characters are "URL" are parsed; null, empty or any other text
        /// falls back to the default template.
        /// </summary>
        public static ColumnAction ParseAction( string action )
        {
            // exp.:  "URL: http://webbook.nist.gov/cgi/cbook.cgi?ID={0}"
            if( !String.IsNullOrEmpty( action ) && action.IndexOf( "URL" ) == 0 )
            {
                return new UrlColumnAction( action );
            }
            return new UrlColumnAction( "http://webbook.nist.gov/cgi/cbook.cgi?ID={0}" );
        }

        public abstract void PerformAction( string cellValue, Control parent );

        internal abstract void Register( UltraGridColumn column );
    }

    public sealed class UrlColumnAction : ColumnAction
    {
        private const string CatError = "[ERROR] UrlColumnAction"; 
        string m_url;

        internal UrlColumnAction( string action )
        {
            if( action.IndexOf( "URL" ) == 0 )
                action = action.Substring( 3 );
            if( action.IndexOf( ":" ) == 0 )
                action = action.Substring( 1 );
            
            m_url = action;
        }

        internal override void Register( UltraGridColumn column )
        {
            column.Style = ColumnStyle.URL; 
            FormattedLinkEditor e = column.Editor as FormattedLinkEditor;

            // If the editor is not a FormattedLinkEditor, the column is still styled as URL but
            // clicks never reach PerformAction.
            if( e == null )
                return;

            e.LinkClicked += new Infragistics.Win.FormattedLinkLabel.LinkClickedEventHandler( OnLinkClicked );
        }

        private void OnLinkClicked( object sender, Infragistics.Win.FormattedLinkLabel.LinkClickedEventArgs e )
        {
            UltraGridCell cell = e.Context as UltraGridCell;
            // When the click context is not a cell, error messages are shown with a null parent.
            Control parent = (cell != null) ? cell.Band.Layout.Grid : null;
            PerformAction( e.LinkText, parent );
            e.AddToVisitedLinks = true;
            // Setting OpenLink to false stops the editor from opening the link itself, so only
            // PerformAction launches it, while the link is still marked as visited.
            e.OpenLink = false;
        }

        public override void PerformAction( string cellValue, Control parent )
        {
            SecurityPermission perm = new SecurityPermission( PermissionState.Unrestricted );
            // If the demand fails, the exception is thrown before the try block and is not caught
            // here.
            perm.Demand();

            string url = String.Format( CultureInfo.InvariantCulture, m_url, cellValue );

            try
            {
                // start process in external window
                Process p = new Process();
                ProcessStartInfo startInfo = p.StartInfo;
                // Shell execution opens the URL in the system's default handler; the process is
                // disposed straight after starting, without waiting.
                startInfo.UseShellExecute = true;
                startInfo.FileName = url;
                p.Start();
                p.Dispose();
            }
            catch( InvalidOperationException ioe )
            {
                Trace.WriteLineIf( ts.TraceError, ioe, CatError );
                UIUtils.Utilities.ShowExceptionMessage( parent, ioe );
            }
            catch( Win32Exception e32 )
            {
                Trace.WriteLineIf( ts.TraceError, e32, CatError );
                UIUtils.Utilities.ShowExceptionMessage( parent, e32 );
            }
            catch( Exception e )
            {
                Trace.WriteLineIf( ts.TraceError, e, CatError );
                UIUtils.Utilities.ShowExceptionMessage( parent, e );
            }
        }
    }
}
