/*
 * Contract for calls to the Italy Epson printer: it reads printer state, registers a transaction,
 * opens the cash drawer and configures the sales header.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.EpsonItalyPrinter.EpsonItalyApiClient.Requests;
using DeviceIntegrator.Devices.ReceiptPrinter.EpsonItalyPrinter.EpsonItalyApiClient.Response;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonItalyPrinter.EpsonItalyApiClient
{
    public interface IEpsonItalyApiClient
    {
        PrinterStateResponse GetPrinterState();
        RegisterTransactionResponse RegisterTransaction(RegisterTransactionRequest transactionRequest);
        /// <summary>
        /// Both this call and ConfigureSalesHeader report their outcome only as a bool, with no
        /// response object.
        /// </summary>
        bool OpenCashDrawer();
        bool ConfigureSalesHeader(ConfigureSalesHeaderRequest salesHeaderRequest);
    }
}
