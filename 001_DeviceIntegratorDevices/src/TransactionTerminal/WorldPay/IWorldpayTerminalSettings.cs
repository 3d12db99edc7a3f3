/*
 * Address and port of the Worldpay service, read under the "Terminal.Worldpay." prefix.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay;

[Settings("Terminal.Worldpay.", ConfigurationSource.ConfigurationProvider, DeviceKind.TransactionTerminal)]
public interface IWorldpayTerminalSettings
{
    [DeviceKey("127.0.0.1", DeviceConfig.ConfigValueType.IP, IsManualSetting = true,
        DisplayName = "Worldpay service address")]
    string ServiceIpAddress { get; }

    /// <summary>
    /// The port is Integer-typed, yet the value "10000" in its DeviceKey is given as a string.
    /// </summary>
    [DeviceKey("10000", DeviceConfig.ConfigValueType.Integer, IsManualSetting = true,
        DisplayName = "Worldpay service port")]
    int ServicePort { get; }
}
