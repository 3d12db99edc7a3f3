/*
 * Tells whether the operating system is Windows 10.
 */
namespace DeviceIntegrator.Infrastructure
{
    public interface IOperatingSystemDetector
    {
        bool IsWindows10();
    }
}
