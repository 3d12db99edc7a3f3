/*
 * Serializes an object to bytes using start and end frame bytes, wrapped in IOptional.
 */
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.DirectConnect;

public interface IJsonBytesSerializer
{
    IOptional<byte[]> Serialize(object @object, byte startOfFrame, byte endOfFrame);
}
