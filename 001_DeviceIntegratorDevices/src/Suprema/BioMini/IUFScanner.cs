/*
 * Each scanner call returns a UFS_STATUS code, and GetErrorString turns such a code into text
 * through its out parameter.
 */
using UFS_STATUS = Xperix.UFS_STATUS;

namespace DeviceIntegrator.Devices.Suprema.BioMini
{
    public interface IUFScanner
    {
        UFS_STATUS GetErrorString(UFS_STATUS res, out string errorString);

        UFS_STATUS CaptureSingleImage();
        UFS_STATUS ExtractEx(int nBufferSize, byte[] template, out int templateSize, out int enrollQuality);
        UFS_STATUS ClearCaptureImageBuffer();
    }
}
