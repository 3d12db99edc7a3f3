/*
 * Produces the Stripe RequestOptions used for Stripe API calls.
 */
using Stripe;

namespace DeviceIntegrator.Devices.TransactionTerminal.Stripe;

public interface IStripeConfigurationService
{
    RequestOptions ConfigureStripe();
}
