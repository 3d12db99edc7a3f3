/*
 * Declares six settings for a payment terminal integration: a service url, an API key, a device
 * model, a terminal serial number, a flag for unreferenced refunds and a currency. All of them
 * except ApiKey are marked IsManualSetting = true. Every default is empty text except the Boolean
 * one, whose default is the string "false". Unlike the other settings interfaces here, none of
 * these properties carries a RenameDeviceKey name, and each has a display name describing it.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using System;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen
{
    [Settings("Terminal.Adyen.", default, DeviceKind.TransactionTerminal)]
    public interface IAdyenSettings
    {
        [DeviceKey(defaultValue: "", DeviceConfig.ConfigValueType.Text, DisplayName = "Terminal service url", IsManualSetting = true)]
        public string BaseUrl { get; }

        [DeviceKey(defaultValue: "", DeviceConfig.ConfigValueType.Text, DisplayName = "Secret key for API", IsManualSetting = false)]
        public string ApiKey { get; }

        [DeviceKey(defaultValue: "", DeviceConfig.ConfigValueType.Text, DisplayName = "Device model", IsManualSetting = true)]
        public string DeviceModel { get; }

        [DeviceKey(defaultValue: "", DeviceConfig.ConfigValueType.Text, DisplayName = "Serial number of the terminal", IsManualSetting = true)]
        public string SerialNumber { get; }

        [DeviceKey(defaultValue: "false", DeviceConfig.ConfigValueType.Boolean, DisplayName = "Defines if API integration using unreferenced type of refund", IsManualSetting = true)]
        public bool IsUsingUnreferencedRefund { get; }

        [DeviceKey(defaultValue: "", DeviceConfig.ConfigValueType.Text, DisplayName = "Defines used currency for API integration", IsManualSetting = true)]
        public string Currency { get; }
    }
}
