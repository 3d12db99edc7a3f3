/*
 * Base for receipt printing strategies. Each subclass reports through CanBeUsed whether the
 * current sale settings allow it and performs the print in Use, sharing the settings, receipt
 * store, clock and RDLC print manager held here.
 */
using System;
using DeviceIntegrator.Devices.RdlcPrinting;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.Wrappers;
using NLog;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Strategies;

public abstract class PrintReceiptStrategy : IPrintReceiptStrategy
{
    protected readonly ISaleServiceSettings _saleServiceSettings;
    protected readonly IReceiptCashManager _printerStore;
    protected readonly IRdlcPrintManager _rdlcPrintManager;
    protected readonly ITime _time;
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();


    protected PrintReceiptStrategy(ISaleServiceSettings saleServiceSettings, IReceiptCashManager printerStore,
        ITime time, IRdlcPrintManager rdlcPrintManager
    )
    {
        _printerStore = printerStore;
        _rdlcPrintManager = rdlcPrintManager;
        _time = time;
        _saleServiceSettings = saleServiceSettings;
    }

    public abstract bool CanBeUsed { get; }

    public abstract ReceiptResultDto Use(UsePrintReceiptStrategyDto useStrategyDto);

    /// <summary>
    /// Read from the injected ITime and passed through ToUnspecified; the same value feeds result
    /// timestamps and PDF file names.
    /// </summary>
    protected DateTime GetPrintTime()
    {
        return _time.Now().ToUnspecified();
    }

    protected void SaveReceiptInStore(ReceiptInfo receiptInfo)
    {
        // Copies and null receipts are skipped, so reprinting a copy never adds a second stored
        // receipt.
        if (receiptInfo == null || receiptInfo.IsCopy)
        {
            return;
        }

        _printerStore.WriteReceipt(receiptInfo);
    }
}
