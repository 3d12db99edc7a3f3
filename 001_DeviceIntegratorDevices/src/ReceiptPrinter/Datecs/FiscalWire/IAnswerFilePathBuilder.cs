/*
 * Produces an AnswerFileLocation, the type that Connect and Use take.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire;

public interface IAnswerFilePathBuilder
{
    AnswerFileLocation BuildLocation();
}
