/*
 * POSNET printer operations that each take the ISerialPort to talk through, so the caller supplies
 * the port for every call.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Infrastructure.SerialPort;

namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal
{
    /// <summary>
    /// Printer-specific actions
    /// </summary>
    public interface IPosnetReceiptPrintingProvider
    {
        void OpenCashDrawer(ISerialPort serial);
        /// <summary>
        /// Besides the port, it takes a connection provider that it is given along with the receipt
        /// data.
        /// </summary>
        ReceiptResultDto PrintReceipt(ISerialPort serial, PrintReceiptDto printReceiptDto, IPrinterConnectionProvider printerConnectionProvider);
        /// <summary>
        /// The argument order is reversed here, with the request first and the port second.
        /// </summary>
        RepairReceiptResponseDto TryRepairReceipt(RepairReceiptRequestDto repairRequestDto, ISerialPort serial);
        bool GetIsFiscalized(ISerialPort serial);
    }

}
