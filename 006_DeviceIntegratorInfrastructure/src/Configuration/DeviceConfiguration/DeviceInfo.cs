/*
 * Carries one selected device's type key, chosen name and log file, as built by
 * SelectedDevicesSettingsExtensions.GetAll.
 */
using Quaratro.Common.Logs;
using System;

namespace DeviceIntegrator.Infrastructure.Configuration.DeviceConfiguration
{
    public class DeviceInfo
    {
        public string Type { get; set; }
        public string Name { get; set; }
        public LogFile LogFile { get; set; }
    }
}
