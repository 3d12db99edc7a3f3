/*
 * Turns a byte sequence into an array of message strings.
 */
using System.Collections.Generic;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Infrastructure;

public interface IPCEftPosMessagesExtractor
{
    string[] Extract(IEnumerable<byte> bytes);
}
