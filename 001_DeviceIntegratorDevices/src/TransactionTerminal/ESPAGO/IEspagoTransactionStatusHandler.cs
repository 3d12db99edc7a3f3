
/*
 * Records a validity flag per transaction id and answers later queries for it.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Espago
{
    public interface IEspagoTransactionStatusHandler
    {
        void SetStatus(string transactionId, bool isValid);

        bool IsValid(string transactionId);
    }
}
