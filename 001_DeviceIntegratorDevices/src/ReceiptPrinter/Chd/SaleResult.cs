/*
 * Mutable data holder for result and error codes with their messages, last and current receipt
 * numbers, and a decimal subtotal; it has no behaviour of its own.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.Chd;

public class SaleResult
{

    public SaleResult()
    {
    }

    public int ResultCode { get; set; }

    public string ResultMessage { get; set; }

    public string Message { get; set; }

    public string LastReceiptNumber { get; set; }

    public string CurrentReceiptNumber { get; set; }

    public decimal Subtotal { get; set; }

    public int ErrorCode { get; set; }

    public string ErrorMessage { get; set; }
}
