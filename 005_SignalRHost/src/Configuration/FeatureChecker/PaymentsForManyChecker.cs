/*
 * Reports the Multipay feature by using reflection to check whether TransactionTerminalHub has a
 * public method named MultiPay, doing the lookup on every call.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.FeatureFind;

namespace SignalRHost.Configuration.FeatureChecker;

[Dependency]
public sealed class PaymentsForManyChecker : IFeatureChecker
{
    public (Feature Feature, bool Exists) CheckFeature()
    {
        var type = typeof(SignalRHost.TransactionTerminal.TransactionTerminalHub);
        var multiPayExists = type.GetMethod(nameof(SignalRHost.TransactionTerminal.TransactionTerminalHub.MultiPay)) != null;

        return (Feature.Multipay, multiPayExists);
    }
}
