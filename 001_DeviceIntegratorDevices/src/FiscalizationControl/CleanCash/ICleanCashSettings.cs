/*
 * CleanCash settings under IFiscalizationControl.CleanCash.: station and organisation ids,
 * training mode and the serial link. Every value is exposed as text except TestMode.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.FiscalizationControl.CleanCash;

[Settings("IFiscalizationControl.CleanCash.", kind: DeviceKind.FiscalizationControl)]
public interface ICleanCashSettings
{
    [DeviceKey(defaultValue: "0", ConfigValueType.Text, DisplayName = "Station ID")]
    public string PosId { get; }

    [DeviceKey(defaultValue: "0", ConfigValueType.Text, DisplayName = "Organisation ID")]
    public string OrganizationId { get; }

    [DeviceKey(defaultValue: "false", ConfigValueType.Boolean, DisplayName = "Training mode")]
    public bool TestMode { get; }

    /// <summary>
    /// This is typed as Integer in configuration but exposed as a string, so a consumer that needs
    /// a number parses it; the baud rate works the same way.
    /// </summary>
    [KeyName("COM.Port")]
    [DeviceKey(defaultValue: "0", ConfigValueType.Integer)]
    public string ComPort { get; }

    [KeyName("COM.BaudRate")]
    [DeviceKey(defaultValue: "9600", ConfigValueType.Integer)]
    public string ComBaudRate { get; }

    /// <summary>
    /// The default "None" names a CleanCashFlow member and is read through
    /// ConfigValueType.CleanCashFlow.
    /// </summary>
    [KeyName("COM.Flow")]
    [DeviceKey(defaultValue: "None", ConfigValueType.CleanCashFlow)]
    public string ComFlow { get; }
}
