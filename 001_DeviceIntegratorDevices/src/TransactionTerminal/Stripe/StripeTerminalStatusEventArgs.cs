/*
 * Stripe status event arguments that pass the fixed terminal name "Stripe", the payment key and
 * the Stripe payment id to the base class.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Stripe;

public class StripeTerminalStatusEventArgs : TerminalStatusEventArgs
{
    public StripeTerminalStatusEventArgs(string paymentKey, string stripePaymentId) : base("Stripe", paymentKey, stripePaymentId)
    {
    }
}
