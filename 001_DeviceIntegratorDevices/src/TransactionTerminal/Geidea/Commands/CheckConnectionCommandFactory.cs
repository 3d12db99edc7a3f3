/*
 * Returns the fixed command text that both terminal wrappers send for a connection check.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Commands;

[Dependency]
public sealed class CheckConnectionCommandFactory : ICheckConnectionCommandFactory
{
    public string Create()
    {
        return "04!";
    }
}
