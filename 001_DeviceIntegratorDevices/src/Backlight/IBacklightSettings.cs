/*
 * Declares two read-only settings interfaces for the backlight device kind: one holds the selected
 * backlight, and the other holds serial values under the longer "Backlight.F1SelToolBacklight."
 * prefix.
 */
using System;
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.Backlight
{
    [Settings("Backlight.", ConfigurationSource.ConfigurationProvider, DeviceKind.Backlight)]
    public interface IBacklightSettings
    {
        [RenameDeviceKey("IBacklight")]
        [DeviceKey(defaultValue: "", ConfigValueType.Text, IsManualSetting = false)]
        string SelectedBacklight { get; }
    }

    [Settings("Backlight.F1SelToolBacklight.", ConfigurationSource.ConfigurationProvider, DeviceKind.Backlight)]
    public interface IF1SelToolBacklightSettings
    {
        /// <summary>
        /// Defaults are the strings "9600" and "1", typed as Integer; unlike the selector above,
        /// neither key is renamed or flagged for manual entry.
        /// </summary>
        [DeviceKey(defaultValue: "9600", ConfigValueType.Integer, DisplayName = "Baud rate")]
        int BaudRate { get; }

        [DeviceKey(defaultValue: "1", ConfigValueType.Integer, DisplayName = "Port number")]
        int PortNumber { get; }
    }
}
