/*
 * Produces 30-character references: a new GUID's 32 hex digits with the hyphens removed, cut to
 * the first 30.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages;

[Dependency]
public sealed class TransactionReferenceGenerator : ITransactionReferenceGenerator
{
    private readonly int MAX_LENGHT = 30;
    
    public string Generate() => Guid.NewGuid().ToString().Replace("-", "").Substring(0, MAX_LENGHT);
}
