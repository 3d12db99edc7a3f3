/*
 * Passes the signature confirmation decision as a boolean.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ActionHandlers
{
    public interface IDoSendSignatureConfirmationHandler
    {
        void Handle(bool isConfirmed);
    }
}
