/*
 * Purchase result filled in by the transaction parser. Receipt has a private setter and is
 * attached afterwards through SetReceipt, using the reply to a separate get-receipt command.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication;

public class MonerisTransactionResponse : MonerisUxResponse
{
    public string TransactionNumber { get; set; }
    public string MaskedPan { get; set; }
    public string CardName { get; set; }
    public decimal Amount { get; set; }
    public string StatusCode { get; set; }
    public string StatusDescription { get; set; }
    public string Receipt { get;private set; }

    public void SetReceipt(string receipt)
    {
        Receipt = receipt;
    }
}
