namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Compliance
{
    /// <summary>
    /// The compliance service: keeps the audit trail of the open batch and takes the reason and
    /// user validation state of the next audited command.
    /// </summary>
    public interface ICompliance
    {
        /// <summary>
        /// Locks the audit trail against other writers and returns its entries. Comments edited in
        /// the returned data set are kept by <see cref="UnlockAuditTrail"/>.
        /// </summary>
        AuditTrailDataSet LockAuditTrail();

        /// <summary>
        /// Saves the data set returned by <see cref="LockAuditTrail"/> and releases the lock.
        /// </summary>
        void UnlockAuditTrail();

        /// <summary>
        /// Gets whether every new batch must have an audit trail.
        /// </summary>
        bool AlwaysAuditTrail { get; }

        /// <summary>
        /// Sets that the user validation ran and gave up after its allowed number of trials.
        /// </summary>
        bool UserValidationExecuted { set; }

        /// <summary>
        /// Sets the reason recorded with the next audited command.
        /// </summary>
        string CommandReason { set; }
    }
}
