namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantTargets
{
    /// <summary>One finding of the method validation: its kind, its text and the column it concerns.</summary>
    public class MethodValidationMessage
    {
        public MethodValidationMessage(ValidationMessageType messageType, string message, string columnName)
        {
            MessageType = messageType;
            Message = message;
            ColumnName = columnName;
        }

        public ValidationMessageType MessageType { get; private set; }

        public string Message { get; private set; }

        /// <summary>The Batch or TargetCompound column whose value is at fault.</summary>
        public string ColumnName { get; private set; }
    }
}
