/*
 * Checks that the Stripe API key, connect account id, reader id and currency are all set and that
 * the currency converts to a culture, then sets the process-wide Stripe API key and returns
 * request options bound to the connect account. ConfigureStripe always validates before it writes
 * the key, so a failed check leaves the key as it was and throws. Callers run ConfigureStripe
 * before each Stripe request, so the static key is written again on every call.
 */
using System;
using System.Collections.Generic;
using DeviceIntegrator.Devices.Extensions;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using Stripe;

namespace DeviceIntegrator.Devices.TransactionTerminal.Stripe;

[Dependency]
public class StripeConfigurationService : IStripeConfigurationService
{
    private readonly IStripeSettings _stripeSettings;
    
    /// <summary>
    /// These names serve as dictionary keys and also as the setting name shown in the "not
    /// configured" exception message.
    /// </summary>
    private const string ApiKeyKey = "ApiKey";
    private const string AccountIdKey = "ConnectAccountId";
    private const string TerminalIdKey = "TerminalId";
    private const string CurrencyKey = "Currency";
    
    public StripeConfigurationService(IStripeSettings stripeSettings)
    {
        _stripeSettings = stripeSettings;
    }
    
    public RequestOptions ConfigureStripe()
    {
        var validatedData = ValidateStripeSettings();
        // StripeConfiguration.ApiKey is static, so it applies to every Stripe service in the
        // process and not only to requests that use the returned options.
        StripeConfiguration.ApiKey = validatedData[ApiKeyKey];
        return new RequestOptions
        {
            StripeAccount = validatedData[AccountIdKey]
        };
    }
    
    private Dictionary<string, string> ValidateStripeSettings()
    {
        // Reader id and currency are checked here although ConfigureStripe only reads the key and
        // account id, so a missing reader or currency still makes every configure call fail.
        var providedSettings = new Dictionary<string, string>
        {
            { ApiKeyKey, _stripeSettings.ApiKey },
            { AccountIdKey, _stripeSettings.ConnectAccountId },
            { TerminalIdKey, _stripeSettings.ReaderId },
            { CurrencyKey, _stripeSettings.Currency }
        };
        
        foreach (var providedSetting in providedSettings)
        {
            // Null and empty strings fail, but a value made only of whitespace passes this check.
            if (string.IsNullOrEmpty(providedSetting.Value))
            {
                throw new Exception($"Terminal value {providedSetting.Key} is not configured. Check configuration settings");
            }
        }

        var currency = providedSettings[CurrencyKey];
        // Only success matters here; the converted culture is discarded, and a currency that
        // cannot be converted throws.
        if (!currency.TryConvertToCultureInfo(out var _))
        {
            throw new Exception($"Currency value {currency} is not valid");
        }

        return providedSettings;
    }
}
