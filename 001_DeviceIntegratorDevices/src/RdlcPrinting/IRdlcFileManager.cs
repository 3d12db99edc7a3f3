/*
 * Resolves a report definition file name to its full path.
 */
namespace DeviceIntegrator.Devices.RdlcPrinting;

public interface IRdlcFileManager
{
    string GetRdlcFileFullPath(string fileName);
}
