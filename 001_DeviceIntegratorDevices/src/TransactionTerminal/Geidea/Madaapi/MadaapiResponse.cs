/*
 * Pairs a client call's result code with optional output buffers: transactions supply buffers,
 * while the two checks leave them null.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Madaapi;

public sealed class MadaapiResponse
{
    public MadaapiResponse(MadaapiResult result, MadaapiOutputBuffers? outputBuffers = default)
    {
        Result = result;
        OutputBuffers = outputBuffers;
    }

    public MadaapiResult Result { get; }
    public MadaapiOutputBuffers? OutputBuffers { get; }
}
