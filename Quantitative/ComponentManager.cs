using System;
using System.Configuration;
using System.Diagnostics;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Finds the component that implements a script or custom-expression interface. The
    /// application settings (appSettings) name it: the key is the interface name, for example
    /// "IScriptableCompound", the value an assembly-qualified type name.
    /// </summary>
    public static class ComponentManager
    {
        /// <summary>
        /// A new instance of the type named for the interface, or null when none is named or the
        /// named type cannot be loaded or does not implement the interface.
        /// </summary>
        public static object GetInterface(Type interfaceType)
        {
            string typeName = ConfigurationManager.AppSettings[interfaceType.Name];
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }
            try
            {
                Type type = Type.GetType(typeName, true);
                if (interfaceType.IsAssignableFrom(type))
                {
                    return Activator.CreateInstance(type);
                }
                Trace.WriteLine(typeName + " does not implement " + interfaceType.Name, "[WARNING] ComponentManager");
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Cannot load " + typeName + ": " + ex.Message, "[WARNING] ComponentManager");
            }
            return null;
        }
    }
}
