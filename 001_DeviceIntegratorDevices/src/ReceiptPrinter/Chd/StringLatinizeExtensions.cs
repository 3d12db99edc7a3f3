using System.Globalization;
using System.Linq;
using System.Text;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Chd
{
    public static class StringLatinizeExtensions
    {
        /// <summary>
        /// Letters with diacritics become their plain Latin letter (for example "Ķīmija" gives
        /// "Kimija"), so that item names suit the printer's character set.
        /// </summary>
        public static string Latinize(this string text)
        {
            var letters = text.Normalize(NormalizationForm.FormD)
                .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                .Select(c => c switch { 'ł' => 'l', 'Ł' => 'L', 'đ' => 'd', 'Đ' => 'D', 'ø' => 'o', 'Ø' => 'O', _ => c });
            return new string(letters.ToArray()).Normalize(NormalizationForm.FormC);
        }
    }
}
