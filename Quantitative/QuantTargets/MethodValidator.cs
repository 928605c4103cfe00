/*
 * Checks one batch before processing. It visits each sample row with the given BatchID and every
 * compound row under that sample, and records an error for each required value that is absent or
 * is not a known enum name. The errors come back as an array, which is empty when nothing is
 * wrong. Require and RequireName do the tests and both pass their text to Add, which drops any
 * message whose exact text is already listed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantTargets
{
    /// <summary>
    /// Checks a batch's samples and method for the values analysis cannot do without: a known
    /// sample type, and for each compound a name, m/z, retention time, compound type, the
    /// quantitate-by-height switch and, for non-ISTD compounds, known curve fit settings.
    /// </summary>
    public static class MethodValidator
    {
        public static MethodValidationMessage[] ValidateMethod(QuantitationDataSet dataSet, short batchId)
        {
            List<MethodValidationMessage> messages = new List<MethodValidationMessage>();
            // The filter compares BatchID with the number's text. For a batch with no rows the
            // loop does not run and an empty array comes back.
            foreach (QuantitationDataSet.BatchRow sampleRow in dataSet.Batch.Select("BatchID=" + batchId))
            {
                // Enum.IsDefined with a string matches member names exactly, case included, so
                // text that differs only in case counts as unknown.
                if (sampleRow.IsSampleTypeNull() || !Enum.IsDefined(typeof(SampleType), sampleRow.SampleType))
                {
                    Add(messages, "SampleType", "Sample {0}: the sample type is missing or unknown.",
                        sampleRow.IsSampleNameNull() ? sampleRow.SampleID.ToString(CultureInfo.InvariantCulture) : sampleRow.SampleName);
                }
                foreach (QuantitationDataSet.TargetCompoundRow cpd in sampleRow.GetTargetCompoundRows())
                {
                    // The same name text is used in every sample, so one compound fault repeated
                    // in ten samples yields a single message after Add's duplicate check.
                    string name = cpd.IsCompoundNameNull() ? cpd.CompoundID.ToString(CultureInfo.InvariantCulture) : cpd.CompoundName;
                    Require(messages, cpd, "CompoundName", name);
                    Require(messages, cpd, "MZ", name);
                    Require(messages, cpd, "RetentionTime", name);
                    Require(messages, cpd, "QuantitateByHeight", name);
                    RequireName(messages, cpd, "CompoundType", typeof(CompoundType), name);
                    // A null ISTDFlag counts as not ISTD, so the curve fit columns are then
                    // required.
                    if (cpd.IsISTDFlagNull() || !cpd.ISTDFlag)
                    {
                        RequireName(messages, cpd, "CurveFit", typeof(CurveFitType), name);
                        RequireName(messages, cpd, "CurveFitOrigin", typeof(CurveFitOrigin), name);
                        RequireName(messages, cpd, "CurveFitWeight", typeof(CurveFitWeighting), name);
                    }
                }
            }
            return messages.ToArray();
        }

        private static void Require(List<MethodValidationMessage> messages, DataRow row, string column, string name)
        {
            // A cell the grid emptied holds a blank string.
            if (row.IsNull(column) || (row[column] is string text && text.Trim().Length == 0))
            {
                Add(messages, column, "Compound {0}: {1} is missing.", name, column);
            }
        }

        private static void RequireName(List<MethodValidationMessage> messages, DataRow row, string column, Type enumType, string name)
        {
            // The cast needs the cell to hold a string, which is true for CompoundType and the
            // three CurveFit columns this is called with.
            if (row.IsNull(column) || !Enum.IsDefined(enumType, (string)row[column]))
            {
                Add(messages, column, "Compound {0}: {1} is missing or not one of {2}.", name, column,
                    string.Join(", ", Enum.GetNames(enumType)));
            }
        }

        /// <summary>A finding repeated in every sample is reported once.</summary>
        private static void Add(List<MethodValidationMessage> messages, string column, string format, params object[] args)
        {
            string text = string.Format(CultureInfo.CurrentCulture, format, args);
            // Messages about different compounds or columns differ in text and are all kept; the
            // search is linear in the list.
            if (!messages.Exists(m => m.Message == text))
            {
                messages.Add(new MethodValidationMessage(ValidationMessageType.Error, text, column));
            }
        }
    }
}
