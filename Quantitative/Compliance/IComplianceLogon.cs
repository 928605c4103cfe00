namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Compliance
{
    /// <summary>
    /// Validates a user of the compliance service.
    /// </summary>
    public interface IComplianceLogon
    {
        /// <summary>
        /// Validates a user name and password. Returns when they are accepted; throws
        /// <see cref="System.ComponentModel.Win32Exception"/> or <see cref="AuditTrailException"/>
        /// when they are refused.
        /// </summary>
        void Validate(string user, string password);
    }
}
