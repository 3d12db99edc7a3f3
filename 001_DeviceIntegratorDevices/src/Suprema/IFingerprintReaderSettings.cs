/*
 * Declares one nullable text setting that defaults to an empty string, is not marked manual, and
 * is shown as "Selected Fingerprint Reader"; it also carries a second key name through
 * RenameDeviceKey.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.TcpIp;
using System;

namespace DeviceIntegrator.Devices.Suprema
{
    [Settings("FingerprintReader.", default, DeviceKind.FingerprintReader)]
    public interface IFingerprintReaderSettings
    {
        [DeviceKey(defaultValue: "", DeviceConfig.ConfigValueType.Text, IsManualSetting = false, DisplayName = "Selected Fingerprint Reader")]
        [RenameDeviceKey("IFingerprintReader")]
        public string? SelectedFingerprintReader { get; }
    }
}
