/*
 * Reuses DoTransactionResponse's tag parsing unchanged, so last-transaction replies fill the same
 * OutputTransactionData fields.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Response
{
    public class GetLastTransactionResponse : DoTransactionResponse
    {
        
    }
}
