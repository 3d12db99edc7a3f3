using DeviceIntegrator.Infrastructure.BaseTypes.Monads;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.DirectConnect;

[Dependency]
public sealed class JsonBytesSerializer : IJsonBytesSerializer
{
    private const string NEW_LINE_REPLACEMENT = "";

    public IOptional<byte[]> Serialize(object @object, byte startOfFrame, byte endOfFrame)
    {
        string serialized = JsonConvert.SerializeObject(@object);

        // An empty string yields None, which Send logs as nothing to send.
        if (serialized == string.Empty) return Optional<byte[]>.None();

        //Gantner does not rely on \n and \r from transport layer, that why they are removed
        //Also it is removed to keep compatibility with direct connect so later direct connect can be replaced with this solution easily.
        serialized = serialized.Replace(Environment.NewLine, NEW_LINE_REPLACEMENT);

        // The frame is the start byte, then the UTF-8 JSON, then the end byte. For example,
        // {"A":1} becomes 1 + 7 + 1 = 9 bytes.
        var dataBytes = new List<byte> { startOfFrame };
        dataBytes.AddRange(Encoding.UTF8.GetBytes(serialized));
        dataBytes.Add(endOfFrame);

        return Optional<byte[]>.Some(dataBytes.ToArray());
    }
}
