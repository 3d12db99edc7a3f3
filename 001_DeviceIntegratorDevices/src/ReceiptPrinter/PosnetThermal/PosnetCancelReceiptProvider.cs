/*
 * Sends the receipt cancel command to the printer over the given serial port, and checks the
 * printer's error state both before and after the write. A PrinterException is logged and rethrown
 * as it is. Any other failure is logged and wrapped in a new PrinterException with status Unknown,
 * so every failure reaches the caller as PrinterException.
 */
using System;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal.Dto;
using DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal.Exceptions;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.SerialPort;
using NLog;

namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal;

/// <summary>
/// Klasa umożliwia wydrukowanie storno bieżącego paragonu
/// </summary>
[Dependency]
public class PosnetCancelReceiptProvider : ICancelReceiptProvider
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public void CancelPreviousReceipt(ISerialPort serial)
    {
        try
        {
            Logger.Debug("CancelPreviousReceipt ... ");
            var errorHandlingProvider = new PosnetErrorHandlingProvider();
            // A pending printer error stops the cancel here, before any bytes are drained or
            // written.
            errorHandlingProvider.CheckError(serial);

            Logger.Debug("Send cancel receipt command");
            // czyszcze bufor ... moze jakieś śmieci mogły być w buforze z dialogu.... 
            ThermalCommandHelper.ReadExisting(serial);

            string textCommand = "0$p";
            byte[] response = ThermalCommandHelper.CreateCommand(textCommand, true);
            serial.Write(response);
            // This second check reads the printer's reaction to the cancel command itself.
            errorHandlingProvider.CheckError(serial);
        }
        catch (PrinterException psEx)
        {
            Logger.Error(psEx);
            throw;
        }
        catch (Exception e)
        {
            Logger.Error(e, "CancelPreviousReceipt error exception");
            // The Unknown status keeps callers that inspect DleStatus, such as end-of-paper
            // checks, from treating a wrapped serial or parsing failure as a known printer state.
            throw new PrinterException("Problem with error PrinterException", e)
            {
                PrinterStatusDto = new PrinterStatusDto { DleStatus = DleStatus.Unknown }
            };
        }
    }
}
