/*
 * Parses a raw byte response into a typed Result of T.
 */
using DeviceIntegrator.Infrastructure.BaseTypes;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Command
{
    public interface IResponseParser<T>
    {
        Result<T> Parse(byte[] response);
    }
}
