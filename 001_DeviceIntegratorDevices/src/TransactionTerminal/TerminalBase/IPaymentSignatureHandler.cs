/*
 * Accepts or declines the signature step of a payment.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.TerminalBase;

public interface IPaymentSignatureHandler
{
    void Accept();
    void Decline();
}
