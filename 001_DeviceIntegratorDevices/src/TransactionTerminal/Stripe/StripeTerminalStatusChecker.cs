/*
 * Reports whether the configured Stripe reader is online by fetching it through the Stripe API,
 * using options from the configuration service. Any exception, whether from invalid settings or
 * from the API call, is logged and turned into false, so callers never see an exception from this
 * check.
 */
using System;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;
using Stripe.Terminal;

namespace DeviceIntegrator.Devices.TransactionTerminal.Stripe;

[Dependency]
public class StripeTerminalStatusChecker : IStripeTerminalStatusChecker
{
    private readonly IStripeSettings _stripeSettings;
    private readonly IStripeConfigurationService _configurationService;
    
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

    public StripeTerminalStatusChecker(IStripeSettings stripeSettings, IStripeConfigurationService configurationService)
    {
        _stripeSettings = stripeSettings;
        _configurationService = configurationService;
    }

    public bool IsTerminalConnected()
    {
        try
        {
            // ConfigureStripe also validates the settings, so a missing value throws here and the
            // method ends up returning false.
            var requestOptions = _configurationService.ConfigureStripe();
            var service = new ReaderService();
            var reader = service.Get(_stripeSettings.ReaderId, null, requestOptions);
            Logger.Info("Stripe terminal status: {status}", reader.Status);
            // Only the exact status string "online" counts as connected; any other status,
            // including null, gives false.
            return reader.Status == "online";
        }
        catch (Exception exception)
        {
            Logger.Error(exception, "Stripe terminal not connected");
            return false;
        }
    }
}
