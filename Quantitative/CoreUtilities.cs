using System;
using System.Configuration;
using System.IO;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Program-wide settings the parts share.
    /// </summary>
    public static class CoreUtilities
    {
        /// <summary>The appSettings key that names the customer home folder.</summary>
        public const string CustomerHomeSettingKey = "CustomerHome";

        /// <summary>
        /// Gets the customer home: the folder where the customer's batches, methods and libraries
        /// start, named by the appSettings key <c>CustomerHome</c> (a relative path is taken from
        /// the program's folder). Null when the key is not set.
        /// </summary>
        public static string GetCustomerHomePath()
        {
            string path = ConfigurationManager.AppSettings[CustomerHomeSettingKey];
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path));
        }
    }
}
