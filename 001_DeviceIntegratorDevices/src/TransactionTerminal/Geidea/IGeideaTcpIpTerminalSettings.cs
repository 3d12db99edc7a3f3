/*
 * Holds the single PrintOnTerminal flag for the TCP/IP Geidea terminal under the
 * "Terminal.GeideaTcpIp." prefix. Like the COM settings' flag, it carries "true" in its DeviceKey
 * and is not manual.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea
{ 
    [Settings("Terminal.GeideaTcpIp.", ConfigurationSource.ConfigurationProvider, DeviceKind.TransactionTerminal)]
    public interface IGeideaTcpIpTerminalSettings
    {
        [DeviceKey("true", ConfigValueType.Boolean, IsManualSetting = false, DisplayName = "Print on terminal")]
        bool PrintOnTerminal { get; }
    }
}
