/*
 * Command result holding receipt text already reformatted by the receipt parser.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication;

public class MonerisReceiptResponse : MonerisUxResponse
{
    public string Receipt { get; set; }
}
