// Stand-in for the MS data core's assembly patch number attribute.
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// The patch number of an assembly.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class PatchNumberAttribute : Attribute
    {
        private readonly string m_patchNumber;

        public PatchNumberAttribute(string patchNumber)
        {
            m_patchNumber = patchNumber;
        }

        public string PatchNumber
        {
            get { return m_patchNumber; }
        }
    }
}
