/*
 * Declares an empty abstract class that has no members or behaviour.
 */
namespace DeviceIntegrator.Devices
{
    public abstract class AssemblyMarker
    {
    }
}
