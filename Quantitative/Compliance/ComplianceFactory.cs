using System;
using System.Configuration;
using System.Diagnostics;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Compliance
{
    /// <summary>
    /// Finds the compliance service. The exe's configuration names it by the appSettings key
    /// <c>ComplianceType</c>, an assembly-qualified type name implementing <see cref="ICompliance"/>
    /// with a public parameterless constructor. Without that key, or when the type does not load,
    /// compliance is not installed.
    /// </summary>
    public static class ComplianceFactory
    {
        /// <summary>
        /// The appSettings key that names the compliance service type.
        /// </summary>
        public const string TypeSettingKey = "ComplianceType";

        private static readonly object s_sync = new object();
        private static bool s_loaded;
        private static ICompliance s_instance;

        /// <summary>
        /// Gets whether a compliance service is configured and loads.
        /// </summary>
        public static bool IsInstalled
        {
            get { return null != Instance; }
        }

        /// <summary>
        /// Gets the one compliance service of this application domain, or null when none is
        /// installed. It is created on first use.
        /// </summary>
        public static ICompliance Instance
        {
            get
            {
                lock (s_sync)
                {
                    if (!s_loaded)
                    {
                        s_loaded = true;
                        s_instance = Load(ConfigurationManager.AppSettings[TypeSettingKey]);
                    }
                    return s_instance;
                }
            }
        }

        private static ICompliance Load(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }
            try
            {
                Type type = Type.GetType(typeName, true);
                return (ICompliance)Activator.CreateInstance(type);
            }
            catch (Exception ex)
            {
                // A configured service that does not load leaves compliance not installed.
                Trace.WriteLine("Compliance service " + typeName + " not loaded: " + ex.Message, "[ERROR] ComplianceFactory");
                return null;
            }
        }
    }
}
