
/*
 * Maps an Espago request to an EspagoPaymentResponse through one method.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Espago
{
    public interface IEspagoHttpService
    {
        EspagoPaymentResponse GeneratePaymentUrl(IEspagoRequest request);
    }
}
