// Stand-in for BarcodeStandard's Barcode: ZXing.Net encodes the symbol and SkiaSharp draws it.
using SkiaSharp;
using ZXing;
using ZXing.Common;

namespace BarcodeStandard
{
    public enum Type
    {
        Code128
    }

    public class Barcode : IDisposable
    {
        /// <summary>
        /// Draws data as a barcode of the given type, width x height pixels, bars in foreColor on
        /// backColor. Throws when the symbol does not fit in the width.
        /// </summary>
        public SKImage Encode(Type type, string data, SKColor foreColor, SKColor backColor, int width, int height)
        {
            var hints = new EncodingOptions { Width = width, Height = height }.Hints;
            BitMatrix matrix = new MultiFormatWriter().encode(data, ToFormat(type), width, height, hints);
            if (matrix.Width > width)
            {
                throw new ArgumentException($"A width of {width} pixels is too small for the barcode of '{data}'.");
            }

            using (var bitmap = new SKBitmap(width, height))
            using (var canvas = new SKCanvas(bitmap))
            using (var paint = new SKPaint { Color = foreColor, IsAntialias = false })
            {
                canvas.Clear(backColor);
                for (int x = 0; x < matrix.Width; x++)
                {
                    if (matrix[x, 0])
                    {
                        canvas.DrawRect(x, 0, 1, height, paint);
                    }
                }

                return SKImage.FromBitmap(bitmap);
            }
        }

        private static BarcodeFormat ToFormat(Type type) => type switch
        {
            Type.Code128 => BarcodeFormat.CODE_128,
            _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
        };

        public void Dispose()
        {
        }
    }
}
