/*
 * Describes the calling software in a login request: a fixed manufacturer, an application name and
 * an empty certification code, plus a version read at construction.
 */
using System.Diagnostics;
using System.Reflection;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Common
{
    public class SaleSoftware
    {
        [JsonProperty("ManufacturerID")]
        public string ManufacturerId { get; } = "VelvoLix";
        public string ApplicationName { get; } = "DeviceIntegrator";
        public string CertificationCode { get; } = string.Empty;

        public SaleSoftware()
        {
            // Reads the ProductVersion from the file version resource of the running assembly's
            // file, once per instance.
            var version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            SoftwareVersion = version.ProductVersion;
        }
        
        public string SoftwareVersion { get; }
    }
}
