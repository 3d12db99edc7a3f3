/*
 * Pairs a CanDeserialize check on a command character and input with parsing the input into a
 * ResponseBase.
 */
using DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Responses;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization;

public interface IMessageDeserializer
{
    bool CanDeserialize(char commandName, string input);
    ResponseBase Deserialize(string input);
}
