/*
 * Declares one operation that takes receipt print data and its result, and returns a Result rather
 * than a value.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Infrastructure.BaseTypes;

namespace DeviceIntegrator.Devices.ReceiptPrinter.ReceiptFilePersistance
{
    public interface IReceiptFilePersistor
    {
        Result Persist(PrintReceiptDto printReceiptData, ReceiptResultDto resultData);
    }
}
