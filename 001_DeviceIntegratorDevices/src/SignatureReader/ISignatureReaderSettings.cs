/*
 * Declares two read-only settings for the signature reader; each gives its default as text, names
 * a value type and carries a second key name through RenameDeviceKey.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using System;

namespace DeviceIntegrator.Devices.SignatureReader
{
    [Settings("SignatureReader.", default, DeviceKind.SignatureReader)]
    public interface ISignatureReaderSettings
    {
        [DeviceKey(defaultValue: "", DeviceConfig.ConfigValueType.Text, IsManualSetting = false)]
        [RenameDeviceKey("ISignatureReader")]
        public string SelectedSignatureReader { get; }

        /// <summary>
        /// The Boolean setting still takes its default as the string "false", and unlike the
        /// selection key it is marked as a manual setting.
        /// </summary>
        [DeviceKey(defaultValue: "false", DeviceConfig.ConfigValueType.Boolean, IsManualSetting = true)]
        [RenameDeviceKey("UseExternalProcessForWacom")]
        public bool UseExternalProcessForWacom { get; }
    }
}
