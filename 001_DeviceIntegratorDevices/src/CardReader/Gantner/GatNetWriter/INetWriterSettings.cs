/*
 * Settings for the GAT net writer, read through the configuration provider under "GAT." for device
 * kind CardReader, with every entry marked manual. IpAddress, StartFrame and EndFrame use the same
 * renamed keys as the DirectConnect entries of the Gantner card reader settings. StartFrame and
 * EndFrame are bytes whose value texts are "02" and "03".
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter;

[Settings("GAT.", ConfigurationSource.ConfigurationProvider, DeviceKind.CardReader)]
public interface INetWriterSettings
{
    [RenameDeviceKey("GAT.DirectConnect address (ip:port)")]
    [DeviceKey("127.0.0.1:8238", ConfigValueType.Text, IsManualSetting = true, DisplayName = "DirectConnect address (ip:port)")]
    string IpAddress { get; }

    [RenameDeviceKey("GAT.DirectConnect start frame")]
    [DeviceKey("02", ConfigValueType.Text, IsManualSetting = true, DisplayName = "DirectConnect start frame")]
    byte StartFrame { get; }

    [RenameDeviceKey("GAT.DirectConnect end frame")]
    [DeviceKey("03", ConfigValueType.Text, IsManualSetting = true, DisplayName = "DirectConnect start frame")]
    byte EndFrame { get; }

    /// <summary>
    /// This is separate from IpAddress. The net writer host is text, blank as declared, and its
    /// port is held in NetWriterPort.
    /// </summary>
    [DeviceKey("", ConfigValueType.Text, IsManualSetting = true, DisplayName = "Net writer ip")]
    string NetWriterIp { get; }

    [DeviceKey("8000", ConfigValueType.Integer, IsManualSetting = true, DisplayName = "Net writer port")]
    int NetWriterPort { get; }

    [DeviceKey("false", ConfigValueType.Boolean, IsManualSetting = true, DisplayName = "Silent mode")]
    bool SilentMode { get; }

    [DeviceKey("false", ConfigValueType.Boolean, IsManualSetting = true, DisplayName = "Card number is encoded reversal")]
    bool IsHexReversal { get; }

    [DeviceKey("false", ConfigValueType.Boolean, IsManualSetting = true, DisplayName = "Is Relaxx present")]
    bool IsOnline { get; }
}
