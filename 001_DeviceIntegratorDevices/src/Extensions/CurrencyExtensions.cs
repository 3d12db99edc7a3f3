/*
 * Converts a decimal amount into whole minor units, using the currency decimal digits of a culture
 * resolved from the given name.
 */
using System;
using System.Globalization;

namespace DeviceIntegrator.Devices.Extensions
{
    public static class CurrencyExtensions
    {
        public static bool TryConvertToCultureInfo(this string currencySymbol, out CultureInfo culture)
        {
            try
            {
                culture = new CultureInfo(currencySymbol);
                return true;
            }
            catch (Exception)
            {
                // Any failure, including an unknown or null name, is caught, reported as false,
                // and leaves the invariant culture in place.
                culture = CultureInfo.InvariantCulture;
                return false;
            }
        }

        public static long CurrencyToLongByCulture(this decimal amount, string currencyCode)
        {
            // The success flag is ignored. A name that does not resolve uses the invariant
            // culture's two currency digits.
            TryConvertToCultureInfo(currencyCode, out var culture);
            var digits = culture.NumberFormat.CurrencyDecimalDigits;
            // The cast truncates toward zero. With 2 digits, 12.345 becomes 1234.5 and then 1234.
            return (long)(amount * (decimal)Math.Pow(10, digits));
        }
    }
}
