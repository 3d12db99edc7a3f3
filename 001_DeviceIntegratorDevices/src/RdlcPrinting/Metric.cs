/*
 * Chooses the measurement unit: inches or centimetres.
 */
namespace DeviceIntegrator.Devices.RdlcPrinting;

public enum Metric
{
    Inch,
    Cm
}
