/*
 * Turns ReceiptInfo.Number into a digits-only string: null becomes empty, a configured prefix is
 * removed by its length, and any other non-digit characters are dropped.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;
using System.Linq;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter
{
    [Dependency]
    public sealed class ReceiptCashManagerNumberParser : IReceiptCashManagerNumberParser
    {
        private readonly IEpsonPrinterSettings _settings;

        public ReceiptCashManagerNumberParser(IEpsonPrinterSettings settings)
        {
            _settings = settings;
        }

        public string Parse(ReceiptInfo receipt)
        {
            ContractValidation.IsNotNull(receipt, $@"Receipt data is not provided.");

            var result = receipt.Number ?? string.Empty;
            if (!string.IsNullOrWhiteSpace(result)
                && !string.IsNullOrWhiteSpace(_settings.ReceiptNumberPrefix)
                )
            {
                // Removes as many leading characters as the prefix has without checking that they
                // match, e.g. prefix "R-" turns "R-0042" into "0042"; a number shorter than the
                // prefix makes Substring throw.
                result = result.Substring(_settings.ReceiptNumberPrefix.Length, result.Length - _settings.ReceiptNumberPrefix.Length);
            }

            // Keeps digits only, so "00-42" becomes "0042"; the Select returns each character
            // unchanged.
            result = string.Join(string.Empty, result.Where(char.IsDigit).Select(x => x));

            return result;
        }
    }
}
