using System;
using Agilent.MassSpectrometry.ErrorReporting;
using Agilent.MassSpectrometry.Utilities;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Threading;


namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
    /// <summary>
    /// Defines UnhandledExceptionHandler.
    /// </summary>
    public sealed class UnhandledExceptionHandler
    {
        private static UnhandledExceptionHandler s_instance;

        private bool m_enableErrorReporting;
        private string m_appName;
        private string m_titleAppName;
        private string m_emailAddress;
        private bool m_dumpLogOnNormalExit;
        private bool m_windowsApplication;          // true if windows application, false if console application

        private bool m_abnormalExit;

        /// <summary>
        /// Sets up unhandled exception processing. This should be called only once when the 
        /// application is first started.
        /// </summary>
        /// <param name="enableErrorReporting">indicates if error reporting should be enabled</param>
        /// <param name="appName">The name of the application for error reporting purposes.</param>
        /// <param name="emailAddress">The email address to send error messages.</param>
        /// <param name="dumpLogOnNormalExit">Dump log on normal exit.</param>
        /// <param name="windowsApplication">If this is a windows application.</param>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode | SecurityPermissionFlag.ControlAppDomain)]
        public static void Setup(bool enableErrorReporting, string appName, string emailAddress, bool dumpLogOnNormalExit, bool windowsApplication)
        {
            s_instance = new UnhandledExceptionHandler(enableErrorReporting, appName, appName, emailAddress, dumpLogOnNormalExit, windowsApplication);
        }

        /// <summary>
        /// Sets up unhandled exception processing. This should be called only once when the 
        /// application is first started.
        /// </summary>
        /// <param name="enableErrorReporting">indicates if error reporting should be enabled</param>
        /// <param name="appName">The name of the application for error reporting purposes.</param>
        /// <param name="titleAppName">The name of the application in the title of the error window</param>
        /// <param name="emailAddress">The email address to send error messages.</param>
        /// <param name="dumpLogOnNormalExit">Dump log on normal exit.</param>
        /// <param name="windowsApplication">If this is a windows application.</param>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode | SecurityPermissionFlag.ControlAppDomain)]
        public static void Setup(bool enableErrorReporting, string appName, string titleAppName, string emailAddress, bool dumpLogOnNormalExit, bool windowsApplication)
        {
            s_instance = new UnhandledExceptionHandler(enableErrorReporting, appName, titleAppName, emailAddress, dumpLogOnNormalExit, windowsApplication);
        }

        /// <summary>
        /// Cleans up unhandled exception processing. This should be called only once just before the
        /// application is exited.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode | SecurityPermissionFlag.ControlAppDomain)]
        public static void Cleanup()
        {
            // This throws NullReferenceException if Setup was never called.
            s_instance.Dispose();
        }


        /// <summary>
        /// This method should be called when a command line application encounters an unhandled exception.
        /// </summary>
        /// <param name="e">The exception</param>
        public static void HandleConsoleException(Exception e)
        {
            if (s_instance != null)
            {
                s_instance.HandleException(e);
            }
        }

        private UnhandledExceptionHandler(bool enableErrorReporting, string appName, string titleAppName, string emailAddress, 
            bool dumpLogOnNormalExit, bool windowsApplication)
        {
            m_enableErrorReporting = enableErrorReporting;
            m_appName = appName;
            m_titleAppName = titleAppName;
            m_emailAddress = emailAddress;
            m_dumpLogOnNormalExit = dumpLogOnNormalExit;
            m_windowsApplication = windowsApplication;

            if (m_windowsApplication)
            {
                // Console applications get no hooks; they must route their exceptions through
                // HandleConsoleException.
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);
                Application.ThreadException += new ThreadExceptionEventHandler(OnThreadException);
            }
        }

        // finalizer
        ~UnhandledExceptionHandler()
        {}


        private void Dispose()
        {
            if (m_windowsApplication)
            {
                // A new delegate for the same instance method and target compares equal, so this
                // removes the handler added in the constructor.
                AppDomain.CurrentDomain.UnhandledException -= new UnhandledExceptionEventHandler(OnUnhandledException);
                Application.ThreadException -= new ThreadExceptionEventHandler(OnThreadException);
            }

            // The log is dumped here only on a normal exit. After a crash it was already dumped in
            // HandleException, so writing it again is avoided.
            if (MemoryTraceListener.IsActive() && !m_abnormalExit && m_dumpLogOnNormalExit)
            {
                MemoryTraceListener.DumpCompressedLog();
            }
        }

        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // A ThreadAbortException is ignored unless it is terminating the process. Any other
            // exception, or a terminating one, is handled.
            if (e.IsTerminating || !(e.ExceptionObject is ThreadAbortException))
            {
                HandleException((Exception)e.ExceptionObject);
            }
        }

        private void OnThreadException(object sender, ThreadExceptionEventArgs e)
        {
            HandleException(e.Exception);
        }

        private void HandleException(System.Exception e)
        {
            // This must be set before Cleanup runs so that Dispose does not dump the log a second
            // time.
            m_abnormalExit = true;

            // dump the logs
            if (MemoryTraceListener.IsActive())
            {
                // The log is dumped before the report is built so that
                // LastWrittenCompressedLogFile names this crash's log when it is attached.
                MemoryTraceListener.DumpCompressedLog();
            }

            if (m_enableErrorReporting)
            {
                if (m_windowsApplication)
                {
                    // Disable all open forms before showing error page so user can't interact with the UI
                    foreach (Form openForm in Application.OpenForms)
                    {
                        try
                        {
                            openForm.Enabled = false;
                        }
                        catch { }
                    }
                }

                // Show error page.
                string userInfo = m_appName + ":" + m_emailAddress;
                ErrorReporter er = new ErrorReporter(userInfo, m_titleAppName, e);
                if (MemoryTraceListener.IsActive())
                {
                    er.AddAttachment(MemoryTraceListener.LastWrittenCompressedLogFile);
                }
                Form form = new ErrorReporterForm(er);
                form.TopMost = true;
                form.ShowDialog();
            }

            if (m_windowsApplication)
            {
                // terminate the process
                Application.Exit();
            }
        }
    }
}
