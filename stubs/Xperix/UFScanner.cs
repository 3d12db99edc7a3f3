// Stand-in for the Xperix (Suprema BioMini) scanner SDK: no scanner is ever attached.
using System.ComponentModel;

namespace Xperix
{
    public enum UFS_STATUS
    {
        UFS_OK = 0,
        UFS_ERROR = -1
    }

    /// <summary>Finds the attached scanners; callbacks are marshalled through the given object.</summary>
    public class UFScannerManager
    {
        private readonly ISynchronizeInvoke _synchronizingObject;

        public UFScannerManager(ISynchronizeInvoke synchronizingObject)
        {
            _synchronizingObject = synchronizingObject;
        }

        /// <summary>Stays empty: no scanner is attached.</summary>
        public List<UFScanner> Scanners { get; } = new List<UFScanner>();

        public UFS_STATUS Init()
        {
            Scanners.Clear();
            return UFS_STATUS.UFS_OK;
        }

        public UFS_STATUS Uninit()
        {
            Scanners.Clear();
            return UFS_STATUS.UFS_OK;
        }
    }

    /// <summary>One scanner. None is ever found here, so every device call fails.</summary>
    public class UFScanner
    {
        internal UFScanner()
        {
        }

        public int Timeout { get; set; }
        public int TemplateSize { get; set; }
        public bool DetectCore { get; set; }
        public int nTemplateType { get; set; }

        public UFS_STATUS CaptureSingleImage() => UFS_STATUS.UFS_ERROR;

        public UFS_STATUS ClearCaptureImageBuffer() => UFS_STATUS.UFS_ERROR;

        public UFS_STATUS ExtractEx(int nBufferSize, byte[] template, out int templateSize, out int enrollQuality)
        {
            templateSize = 0;
            enrollQuality = 0;
            return UFS_STATUS.UFS_ERROR;
        }

        public static UFS_STATUS GetErrorString(UFS_STATUS res, out string errorString)
        {
            errorString = res.ToString();
            return UFS_STATUS.UFS_OK;
        }
    }
}
