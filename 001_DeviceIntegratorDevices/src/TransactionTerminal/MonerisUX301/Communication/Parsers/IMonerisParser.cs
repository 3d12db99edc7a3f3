/*
 * Parses a received byte list into a response object.
 */
using System.Collections.Generic;

namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication.Parsers
{
    public interface IMonerisParser
    {
        MonerisUxResponse Parse(List<byte> response);
    }
}
