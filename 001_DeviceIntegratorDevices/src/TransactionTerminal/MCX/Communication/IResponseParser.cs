/*
 * Splits raw response bytes into a sequence of tokens.
 */
using System.Collections.Generic;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication
{
    public interface IResponseParser
    {
        IEnumerable<Token> Parse(byte[] bytes);
    }
}
