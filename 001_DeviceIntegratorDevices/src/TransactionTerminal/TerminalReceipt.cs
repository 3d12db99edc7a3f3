/*
 * Wraps a terminal receipt as a single settable string.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal
{
    public class TerminalReceipt
    {
        public string ReceiptAsString { get; set; }
    }
}
