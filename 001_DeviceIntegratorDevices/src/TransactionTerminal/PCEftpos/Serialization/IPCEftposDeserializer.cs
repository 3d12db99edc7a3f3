/*
 * Parses input into responses, either as a requested ResponseBase subtype or as a nullable
 * ResponseBase.
 */
using DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Responses;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization;

public interface IPCEftposDeserializer
{
    T Deserialize<T>(string input)
        where T : ResponseBase;

    ResponseBase? Deserialize(string input);
}
