/*
 * Routes a raw response to the first registered message deserializer whose command code matches
 * the character at offset 5.
 */
using DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Responses;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization;

[Dependency]
public sealed class PCEftposDeserializer : IPCEftposDeserializer
{
    /// <summary>
    /// Offset 5 is the command code: the start flag sits at 0 and the 4-character length at 1 to 4.
    /// </summary>
    private const int COMMAND_CODE_POSITION = 5;

    private readonly IEnumerable<IMessageDeserializer> _deserializers;

    public PCEftposDeserializer(IEnumerable<IMessageDeserializer> deserializers)
    {
        _deserializers = deserializers;
    }

    public T Deserialize<T>(string input) where T : ResponseBase => (T)Deserialize(input);

    public ResponseBase Deserialize(string input)
    {
        char commandName = input[COMMAND_CODE_POSITION];
        // Returns null when no deserializer matches; input shorter than 6 characters throws on the
        // index.
        return _deserializers.FirstOrDefault(x => x.CanDeserialize(commandName, input))?.Deserialize(input);
    }
}
