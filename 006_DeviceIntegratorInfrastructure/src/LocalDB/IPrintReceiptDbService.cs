/*
 * Receipt records in the local database. CreateLogger builds a logger from a DTO, and the validate
 * methods check receipts against a serial port. Each validate method calls the supplied repair
 * action with a receipt and the port. ValidateReceipts may return null, while
 * ValidateConcreteReceipt targets one payment id.
 */
using DeviceIntegrator.Infrastructure.LocalDB.Structure;
using DeviceIntegrator.Infrastructure.SerialPort;
using System;

namespace DeviceIntegrator.Infrastructure.LocalDB
{
    public interface IPrintReceiptDbService
    {
        PrintReceiptLogger CreateLogger(ReceiptLoggerDto receiptLoggerDto);

        ReceiptInfo? ValidateReceipts(ISerialPort port, Func<ReceiptInfo, ISerialPort, RepairActionResultDto> repairAction);

        ReceiptInfo ValidateConcreteReceipt(string paymentId, ISerialPort port, Func<ReceiptInfo, ISerialPort, RepairActionResultDto> repairAction);

        ReceiptInfo SetReceiptInfoAsNotFinished(string paymentId);
    }
}
