/*
 * Settings for the Gantner card reader, read through the configuration provider under
 * "CardReader.GatnerCardReader." for device kind CardReader; every entry is manual and has a
 * RenameDeviceKey. The address, frame bytes and locker segment carry "GAT.DirectConnect" names.
 * Silent mode and the Mifare online flag are booleans with the value text "false". Fid, SubFid and
 * FidKey are text, and ReaderTimeout is an integer.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.CardReader.Gantner;

[Settings("CardReader.GatnerCardReader.", ConfigurationSource.ConfigurationProvider, DeviceKind.CardReader)]
public interface IGantnerCardReaderSettings
{
    [RenameDeviceKey("GAT.DirectConnect address (ip:port)")]
    [DeviceKey("127.0.0.1:8238", ConfigValueType.Text, IsManualSetting = true, DisplayName = "GAT.DirectConnect address (ip:port)")]
    string DirectConnectIpAndPort { get; }

    /// <summary>
    /// This byte is read from the text "02", and the end frame from "03". Both share their renamed
    /// keys with the net writer settings.
    /// </summary>
    [RenameDeviceKey("GAT.DirectConnect start frame")]
    [DeviceKey("02", ConfigValueType.Text, IsManualSetting = true, DisplayName = "GAT.DirectConnect start frame")]
    byte StartFrame { get; }

    [RenameDeviceKey("GAT.DirectConnect end frame")]
    [DeviceKey("03", ConfigValueType.Text, IsManualSetting = true, DisplayName = "GAT.DirectConnect end frame")]
    byte EndFrame { get; }

    [RenameDeviceKey("GAT.DirectConnect locker segment")]
    [DeviceKey("", ConfigValueType.Text, IsManualSetting = true, DisplayName = "GAT.DirectConnect locker segment")]
    string LockerSegment { get; }

    [RenameDeviceKey("GAT silent mode")]
    [DeviceKey("false", ConfigValueType.Boolean, IsManualSetting = true, DisplayName = "GAT silent mode")]
    bool IsInSilentMode { get; }

    [RenameDeviceKey("isGantnerMifareOnlineSystem")]
    [DeviceKey("false", ConfigValueType.Boolean, IsManualSetting = true, DisplayName = "isGantnerMifareOnlineSystem")]
    bool IsGantnerMifareOnlineSystem { get; }

    /// <summary>
    /// Its renamed key "CARD reader FID" is also used by the access server reader's address
    /// setting.
    /// </summary>
    [RenameDeviceKey("CARD reader FID")]
    [DeviceKey("", ConfigValueType.Text, IsManualSetting = true, DisplayName = "CARD reader FID")]
    string Fid { get; }

    [RenameDeviceKey("CARD reader FID_SUB")]
    [DeviceKey("00", ConfigValueType.Text, IsManualSetting = true, DisplayName = "CARD reader FID_SUB")]
    string SubFid { get; }

    [RenameDeviceKey("CARD reader FID_KEY")]
    [DeviceKey("", ConfigValueType.Text, IsManualSetting = true, DisplayName = "CARD reader FID_KEY")]
    string FidKey { get; }

    /// <summary>
    /// Declared with the value text "1000".
    /// </summary>
    [RenameDeviceKey("CARD reader timeout")]
    [DeviceKey("1000", ConfigValueType.Integer, IsManualSetting = true, DisplayName = "CARD reader timeout")]
    int ReaderTimeout { get; }
}
