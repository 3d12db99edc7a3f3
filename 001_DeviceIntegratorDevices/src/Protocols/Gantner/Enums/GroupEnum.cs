/*
 * Sorts Gantner commands and events by functional area, such as card readers, access,
 * configuration and general use.
 */
namespace DeviceIntegrator.Devices.Protocols.Gantner.Enums;

public enum GroupEnum
{
    FunlineCommands,
    FunlineEvents,
    CardReaderCommands,
    CardReaderEvents,
    NetWriterCommands,
    NetWriterEvents,
    AccessCommands,
    AccessEvents,
    MobileEvents,
    ConfigurationCommands,
    ConfigurationEvents,
    GeneralCommands
}
