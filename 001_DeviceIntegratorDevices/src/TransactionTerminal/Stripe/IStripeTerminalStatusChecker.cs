/*
 * Reports whether the Stripe terminal is currently connected.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Stripe;

public interface IStripeTerminalStatusChecker
{
    bool IsTerminalConnected();
}
