/*
 * Classifies a received byte frame as empty, ack or nack, and decomposes it into any
 * DecomposedResponse subtype wrapped in a Result.
 */
using DeviceIntegrator.Infrastructure.BaseTypes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn.Frames
{
    public interface IFrameDecomposer
    {
        bool IsEmpty(byte[] frame);
        bool IsAck(byte[] frame);
        bool IsNack(byte[] frame);

        Result<TDecomposedResponse> Decompose<TDecomposedResponse>(byte[] frame) where TDecomposedResponse : DecomposedResponse;
    }
}
