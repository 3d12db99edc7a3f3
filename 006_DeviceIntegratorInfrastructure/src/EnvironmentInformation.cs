/*
 * Mutable data bag that EnvironmentInformationProvider fills and EnvironmentInformationSender
 * serializes to JSON. Nullable and string members stay null or empty when the matching probe
 * failed.
 */
namespace DeviceIntegrator.Infrastructure
{
    using System;

    public class EnvironmentInformation
    {
        public Guid EndpointId { get; set; }

        public string ApplicationPlatform { get; set; }

        public string OsEdition { get; set; }

        public string OsArchitecture { get; set; }

        public string ResolutionOfScreen { get; set; }

        public bool? IsAdmin { get; set; }

        public string MachineName { get; set; }

        /// <summary>
        /// Whole gigabytes, truncated by integer division.
        /// </summary>
        public long? RamQuantityGB { get; set; }

        public string CpuInformation { get; set; }

        public string DIVersion { get; set; }

        public DateTime? WindowsUpdateDate { get; set; }

        /// <summary>
        /// Seconds, rounded from the performance counter reading.
        /// </summary>
        public long? SystemUpTimeSec { get; set; }

        public bool? IsWindowsService { get; set; }

        public bool? IsLogOnAsLocalSystem { get; set; }

        public string StartupType { get; set; }
    }
}
