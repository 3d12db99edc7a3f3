/*
 * Checks the two-hex-digit checksum at the end of a printer reply, which ends up as true or false.
 * Every reply passes without a check when the settings' IsElzab flag is set.
 */
using System;
using System.Text;

namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal
{
    public class PosnetControlSum
    {
        private readonly IPosnetThermalPrinterSettings _posnetThermalPrinterSettings;

        public PosnetControlSum(IPosnetThermalPrinterSettings posnetThermalPrinterSettings)
        {
            _posnetThermalPrinterSettings = posnetThermalPrinterSettings;
        }


        public bool CheckControlSum(string str)
        {
            if (_posnetThermalPrinterSettings.IsElzab)
                return true;

            var content = str.Substring(2, str.Length - 4);
            var bytes = Encoding.Unicode.GetBytes(content);
            // Characters outside ASCII become '?' before XOR-ing, and the comparison against the
            // uppercase "X2" result is exact, so a lowercase suffix fails.
            var array = Encoding.Convert(Encoding.Unicode, Encoding.ASCII, bytes);
            byte bcc = 255;
            foreach (var num in array)
            {
                bcc ^= num;
            }

            var bcc2 = bcc.ToString("X2");

            var result = str.Substring(str.Length - 2, 2) == bcc2;
            return result;
        }
    }
}
