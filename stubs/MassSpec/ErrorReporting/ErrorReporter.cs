// Stand-in for the outside error reporting library: an error report (who, title, exception and
// attached files) shown by ErrorReporterForm. Nothing is sent anywhere.
using System;
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.ErrorReporting
{
    /// <summary>
    /// An error report of an unhandled exception.
    /// </summary>
    public class ErrorReporter
    {
        private readonly List<string> m_attachments = new List<string>();

        /// <param name="userInfo">Application and contact, e.g. "App:address".</param>
        /// <param name="title">Application name for the report's title.</param>
        /// <param name="exception">The exception reported.</param>
        public ErrorReporter(string userInfo, string title, Exception exception)
        {
            UserInfo = userInfo;
            Title = title;
            Exception = exception;
        }

        internal string UserInfo { get; private set; }

        internal string Title { get; private set; }

        internal Exception Exception { get; private set; }

        internal IList<string> Attachments
        {
            get { return m_attachments; }
        }

        /// <summary>
        /// Adds a file to the report.
        /// </summary>
        public void AddAttachment(string path)
        {
            m_attachments.Add(path);
        }
    }
}
