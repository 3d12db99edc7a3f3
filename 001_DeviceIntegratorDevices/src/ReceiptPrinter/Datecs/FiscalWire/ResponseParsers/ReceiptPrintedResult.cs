/*
 * Holds the parsed receipt number and print time; the receipt number must contain digits only.
 */
using DeviceIntegrator.Infrastructure.Validation;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire.ResponseParsers
{
    public class ReceiptPrintedResult
    {
        public string ReceiptNumber { get; }
        public DateTime PrintTime { get; }
        
        public ReceiptPrintedResult(string receiptNumber, DateTime printTime)
        {
            // A number with leading or trailing spaces would fail here, which is why the parser
            // trims the value before calling this constructor.
            ContractValidation.Strings.IsDigitOnly(receiptNumber, $"Receipt number should contain digits only (value: {receiptNumber})");
            this.ReceiptNumber = receiptNumber;
            this.PrintTime = printTime;
        }

    }
}
