/*
 * A receipt printing option that reports whether it applies and, when used, returns the receipt
 * result.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Strategies
{
    public interface IPrintReceiptStrategy
    {
        public bool CanBeUsed { get; }
        public ReceiptResultDto Use(UsePrintReceiptStrategyDto useStrategyDto);
    }
}
