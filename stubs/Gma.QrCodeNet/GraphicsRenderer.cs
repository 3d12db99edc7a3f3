// Stand-in for the Gma.QrCodeNet QR code library (not served): the image is drawn by QRCoder's PNG
// writer from the encoded matrix, with the asked module size and quiet zone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using QRCoder;

namespace Gma.QrCodeNet.Encoding.Windows.Render
{
    public enum QuietZoneModules
    {
        Two = 2
    }

    public class FixedModuleSize
    {
        public FixedModuleSize(int moduleSize, QuietZoneModules quietZoneModules)
        {
            ModuleSize = moduleSize;
            QuietZoneModules = quietZoneModules;
        }

        internal int ModuleSize { get; }
        internal QuietZoneModules QuietZoneModules { get; }
    }

    public class GraphicsRenderer
    {
        private readonly FixedModuleSize _sizeMeasure;

        public GraphicsRenderer(FixedModuleSize sizeMeasure)
        {
            _sizeMeasure = sizeMeasure;
        }

        /// <summary>Writes the matrix as an image; PNG is the one format this stand-in draws.</summary>
        public void WriteToStream(BitMatrix matrix, ImageFormat format, Stream stream)
        {
            if (!format.Equals(ImageFormat.Png))
                throw new NotSupportedException($"Only PNG is rendered, not {format}.");

            var quietZone = (int)_sizeMeasure.QuietZoneModules;
            var width = matrix.Width;
            var side = width + 2 * quietZone;
            var rows = new List<BitArray>(side);
            for (var row = 0; row < side; row++)
            {
                var bits = new BitArray(side);
                for (var column = 0; column < side; column++)
                {
                    int x = column - quietZone, y = row - quietZone;
                    bits[column] = x >= 0 && y >= 0 && x < width && y < width && matrix.Modules[x, y];
                }
                rows.Add(bits);
            }

            using var data = new QRCodeData((width - 17) / 4, false);
            data.ModuleMatrix.Clear();
            data.ModuleMatrix.AddRange(rows);
            var png = new PngByteQRCode(data).GetGraphic(_sizeMeasure.ModuleSize, drawQuietZones: true);
            stream.Write(png, 0, png.Length);
        }
    }
}
