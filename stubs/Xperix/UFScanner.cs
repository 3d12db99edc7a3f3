// Stand-in for the Xperix (Suprema BioMini) scanner SDK. No scanner is attached, unless the environment
// variable XPERIX_STANDIN_IMAGE names a grayscale image file (binary PGM "P5", or raw 8-bit pixels): then
// Init finds one scanner whose capture is that image and whose template is computed from its pixels.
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

        /// <summary>Empty, or the one scanner XPERIX_STANDIN_IMAGE attaches.</summary>
        public List<UFScanner> Scanners { get; } = new List<UFScanner>();

        public UFS_STATUS Init()
        {
            Scanners.Clear();
            var imagePath = Environment.GetEnvironmentVariable("XPERIX_STANDIN_IMAGE");
            if (!string.IsNullOrEmpty(imagePath))
            {
                Scanners.Add(new UFScanner(imagePath));
            }
            return UFS_STATUS.UFS_OK;
        }

        public UFS_STATUS Uninit()
        {
            Scanners.Clear();
            return UFS_STATUS.UFS_OK;
        }
    }

    /// <summary>One scanner whose finger is the image file it was attached with.</summary>
    public class UFScanner
    {
        /// <summary>The template holds the mean and the spread of each of this many strips of the image.</summary>
        private const int Strips = 192;

        private readonly string _imagePath;
        private byte[] _image;

        internal UFScanner(string imagePath)
        {
            _imagePath = imagePath;
        }

        public int Timeout { get; set; }
        public int TemplateSize { get; set; }
        public bool DetectCore { get; set; }
        public int nTemplateType { get; set; }

        /// <summary>Reads the image's pixels; fails when the file cannot be read.</summary>
        public UFS_STATUS CaptureSingleImage()
        {
            try
            {
                _image = ReadPixels(File.ReadAllBytes(_imagePath));
                return _image.Length >= Strips ? UFS_STATUS.UFS_OK : UFS_STATUS.UFS_ERROR;
            }
            catch (IOException)
            {
                return UFS_STATUS.UFS_ERROR;
            }
        }

        public UFS_STATUS ClearCaptureImageBuffer()
        {
            _image = null;
            return UFS_STATUS.UFS_OK;
        }

        /// <summary>
        /// The template is the mean and the standard deviation of each strip (2 bytes per strip); the
        /// quality is the image's overall contrast, its standard deviation scaled to 0..100.
        /// Fails with nothing captured or a buffer too small.
        /// </summary>
        public UFS_STATUS ExtractEx(int nBufferSize, byte[] template, out int templateSize, out int enrollQuality)
        {
            templateSize = 0;
            enrollQuality = 0;
            if (_image == null || nBufferSize < Strips * 2 || template.Length < Strips * 2)
            {
                return UFS_STATUS.UFS_ERROR;
            }

            var stripLength = _image.Length / Strips;
            for (var s = 0; s < Strips; s++)
            {
                var (mean, deviation) = MeanAndDeviation(_image, s * stripLength, stripLength);
                template[2 * s] = (byte)mean;
                template[2 * s + 1] = (byte)Math.Min(255, deviation * 2);
            }

            templateSize = Strips * 2;
            enrollQuality = (int)Math.Min(100, MeanAndDeviation(_image, 0, _image.Length).Deviation * 100 / 64);
            return UFS_STATUS.UFS_OK;
        }

        public static UFS_STATUS GetErrorString(UFS_STATUS res, out string errorString)
        {
            errorString = res.ToString();
            return UFS_STATUS.UFS_OK;
        }

        private static (double Mean, double Deviation) MeanAndDeviation(byte[] pixels, int start, int length)
        {
            double sum = 0, squares = 0;
            for (var i = start; i < start + length; i++)
            {
                sum += pixels[i];
                squares += pixels[i] * pixels[i];
            }
            var mean = sum / length;
            return (mean, Math.Sqrt(Math.Max(0, squares / length - mean * mean)));
        }

        /// <summary>A binary PGM's pixels follow its header (magic, width, height, max value); other files are raw pixels.</summary>
        private static byte[] ReadPixels(byte[] file)
        {
            if (file.Length < 2 || file[0] != 'P' || file[1] != '5')
            {
                return file;
            }

            var position = 2;
            for (var field = 0; field < 3; field++)
            {
                while (position < file.Length && (char.IsWhiteSpace((char)file[position]) || file[position] == '#'))
                {
                    if (file[position] == '#')
                    {
                        while (position < file.Length && file[position] != '\n') position++;
                    }
                    else position++;
                }
                while (position < file.Length && char.IsDigit((char)file[position])) position++;
            }

            return file[Math.Min(file.Length, position + 1)..];
        }
    }
}
