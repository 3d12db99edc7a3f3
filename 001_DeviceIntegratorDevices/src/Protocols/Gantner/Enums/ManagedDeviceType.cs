/*
 * Lists the Gantner device models. CreateCommandFromJson accepts one of them as an optional
 * argument when it parses raw data.
 */
namespace DeviceIntegrator.Devices.Protocols.Gantner.Enums;

public enum ManagedDeviceType
{
    GATAccess,
    GATCash,
    GATCentral,
    GATInfo,
    GATReturn,
    GATTime,
    GATVendo,
    GATecoTime,
    GATWriter5200,
    GATWriter5250,
    GATWriter5300,
    GATWriter5310,
    GATWriter6000F,
    GATWriter6000ISO,
    GATWriter5350,
    GATNetWriter,
    GATMobile,
    GATVending6150,
    GATVending6100
}
