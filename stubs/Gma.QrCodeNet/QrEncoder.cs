// Stand-in for the Gma.QrCodeNet QR code library (not served): encoding is handed on to QRCoder,
// so the QR matrix is real.
using System;
using QRCoder;
using QRCoder.Exceptions;

namespace Gma.QrCodeNet.Encoding
{
    public enum ErrorCorrectionLevel
    {
        L
    }

    /// <summary>The symbol's modules, without a quiet zone; true is dark.</summary>
    public class BitMatrix
    {
        internal BitMatrix(bool[,] modules)
        {
            Modules = modules;
        }

        internal bool[,] Modules { get; }

        internal int Width => Modules.GetLength(0);
    }

    public class QrCode
    {
        internal QrCode(BitMatrix matrix)
        {
            Matrix = matrix;
        }

        public BitMatrix Matrix { get; }
    }

    public class QrEncoder
    {
        /// <summary>QRCoder's module matrix has a quiet zone of four modules on each side.</summary>
        private const int QrCoderQuietZone = 4;

        private readonly ErrorCorrectionLevel _level;

        public QrEncoder(ErrorCorrectionLevel level)
        {
            _level = level;
        }

        /// <summary>False when the text is missing or too long for a QR symbol.</summary>
        public bool TryEncode(string content, out QrCode qrCode)
        {
            qrCode = null;
            if (content == null)
                return false;

            try
            {
                using var generator = new QRCodeGenerator();
                using var data = generator.CreateQrCode(content, Enum.Parse<QRCodeGenerator.ECCLevel>(_level.ToString()));
                var width = data.ModuleMatrix.Count - 2 * QrCoderQuietZone;
                var modules = new bool[width, width];
                for (var row = 0; row < width; row++)
                for (var column = 0; column < width; column++)
                    modules[column, row] = data.ModuleMatrix[row + QrCoderQuietZone][column + QrCoderQuietZone];

                qrCode = new QrCode(new BitMatrix(modules));
                return true;
            }
            catch (DataTooLongException)
            {
                return false;
            }
        }
    }
}
