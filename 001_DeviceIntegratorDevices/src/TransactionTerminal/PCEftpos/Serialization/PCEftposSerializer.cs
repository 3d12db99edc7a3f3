/*
 * Produces the wire text for a request. It checks that the request type has a message code
 * attribute and then returns the request's own ToString output.
 */
using DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Request;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.Validation;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization;

[Dependency]
public sealed class PCEftposSerializer : IPCEftposSerializer
{
    public string Serialize<T>(T model) where T : RequestBase
    {
        // Inspects the static type T, not the runtime type of model.
        ContractValidation.Validate(() => typeof(T).HasCustomAttribute<PCEftposMessageAttribute>(),
            $"Message to not have required {nameof(PCEftposMessageAttribute)}");

        return model.ToString();
    }
}
