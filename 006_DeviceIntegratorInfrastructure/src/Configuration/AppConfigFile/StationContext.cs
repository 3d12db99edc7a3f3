/*
 * Station settings read from and written to JSON: endpoint ID, host, port and flags, plus a
 * read-only version taken from the running program.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;

namespace DeviceIntegrator.Infrastructure.Configuration.AppConfigFile
{
    [Serializable]
    public sealed class StationContext
    {
        public Guid EndpointId { get; set; }

        public string ClubNumber { get; set; }

        public string Company { get; set; }

        public string Host { get; set; }

        public string Port { get; set; }

        public bool IgnoreSsl { get; set; }

        public bool Kiosk { get; set; }

        public string Version
        {
            get
            {
                try
                {
                    // GetEntryAssembly can return null in some hosts; the catch turns that or any
                    // other failure into version 1.0.0.0.
                    return Assembly.GetEntryAssembly().GetName().Version.ToString();
                }
                catch
                {
                    return new Version(1, 0, 0, 0).ToString();
                }
            }
        }

        /// <summary>
        /// Excluded from JSON; a station counts as new when Host is blank or whitespace, or when
        /// EndpointId is Guid.Empty.
        /// </summary>
        [JsonIgnore]
        public bool IsNewStation
        {
            get
            {
                if (string.IsNullOrWhiteSpace(this.Host))
                    return true;

                return EndpointId.Equals(Guid.Empty);
            }
        }

        /// <summary>
        /// Strings start empty rather than null and EndpointId is freshly random, so a new context
        /// still counts as new through its empty Host.
        /// </summary>
        public static StationContext CreateNew()
        {
            return new StationContext
            {
                EndpointId = Guid.NewGuid(),
                ClubNumber = string.Empty,
                Company = string.Empty,
                Host = string.Empty,
                Port = "5556",
                IgnoreSsl = false,
                Kiosk = false,
            };
        }
    }
}
