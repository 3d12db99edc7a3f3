/*
 * Returns the fixed command text that both terminal wrappers send for a status check.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Commands;

[Dependency]
public sealed class CheckStatusCommandFactory : ICheckStatusCommandFactory
{
    public string Create()
    {
        return "14!";
    }
}
