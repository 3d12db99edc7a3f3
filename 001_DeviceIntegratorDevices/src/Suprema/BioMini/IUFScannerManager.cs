/*
 * Returns scanners by index, defaulting to index 0 and a template size limit of 1024.
 */
namespace DeviceIntegrator.Devices.Suprema.BioMini
{
    public interface IUFScannerManager
    {
        public int ScannersCount { get; }
        void Init();
        void UnInit();
        IUFScanner GetScanner(int index = 0, int maxTemplateSize = 1024);
    }
}
