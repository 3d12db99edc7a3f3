/*
 * Chooses whether a page is laid out upright or sideways.
 */
namespace DeviceIntegrator.Devices.RdlcPrinting;

public enum PageOrientation
{
    Portrait,
    Landscape
}
