/*
 * CanBeUsed tells whether this strategy applies, and Use runs the command file and returns a print
 * status result.
 */
using DeviceIntegrator.Infrastructure.BaseTypes;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire.Connection;

public interface IFiscalWireConnectionStrategy
{
    bool Force { get; set; }
    
    bool CanBeUsed();

    Result<FiscalWirePrintStatus> Use(string commandPath, AnswerFileLocation answerLocation);
}
