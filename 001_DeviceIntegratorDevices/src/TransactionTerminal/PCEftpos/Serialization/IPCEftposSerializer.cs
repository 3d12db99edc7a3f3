/*
 * Turns any RequestBase-derived request model into its string form.
 */
using DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Request;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization;

public interface IPCEftposSerializer
{
    string Serialize<T>(T model)
        where T : RequestBase;
}
