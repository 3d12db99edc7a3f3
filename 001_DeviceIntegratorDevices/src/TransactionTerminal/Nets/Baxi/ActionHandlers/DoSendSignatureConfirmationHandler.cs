/*
 * Sends the operator's yes or no on a signature check back to the Baxi terminal, wrapped in a
 * SignatureVerificationResponse.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper;
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.JsonMessages.SignatureVerification;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ActionHandlers
{
    [Dependency]
    public class DoSendSignatureConfirmationHandler : IDoSendSignatureConfirmationHandler
    {
        private readonly IBaxiClient _baxiClient;
        public DoSendSignatureConfirmationHandler(IBaxiClient baxiClient)
        {
            _baxiClient = baxiClient;
        }
        
        public void Handle(bool isConfirmed)
        {
            // Returns right after the call; any later result arrives through the client's events.
            _baxiClient.SendPinBypassSignatureConfirmation(new SignatureVerificationResponse(isConfirmed));
        }
    }
}
