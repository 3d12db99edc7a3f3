/*
 * Encodes a string as a 300 x 50 Code 128 barcode, black on white, and returns the image as PNG
 * bytes; ZebraPrinter stores these in CardUser.Barcode.
 */
using BarcodeStandard;
using SkiaSharp;
using Type = BarcodeStandard.Type;

namespace DeviceIntegrator.Devices
{
    public static class Utils
    {
        public static byte[] GenerateBarcode(string userNumber)
        {
            using (Barcode barcode = new Barcode())
            {
                var barcodeImage = barcode.Encode(Type.Code128, userNumber, SKColors.Black, SKColors.White, 300, 50);

                using (SKData data = barcodeImage.Encode(SKEncodedImageFormat.Png, 100))
                {
                    return data.ToArray();
                }
            }
        }
    }
}
