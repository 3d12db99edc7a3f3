/*
 * LED colours with explicit values, Red as 0 and Green as 1.
 */
namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Requests;

public enum LedColor
{
    Red = 0,
    Green = 1
}
