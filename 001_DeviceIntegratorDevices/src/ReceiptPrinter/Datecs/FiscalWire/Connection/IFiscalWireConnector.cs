/*
 * Takes a command file path and an answer location, and returns a print status result.
 */
using DeviceIntegrator.Infrastructure.BaseTypes;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire.Connection;

public interface IFiscalWireConnector
{
    Result<FiscalWirePrintStatus> Connect(string commandPath, AnswerFileLocation answerPath);
}
