/*
 * Prints a receipt when Portugal fiscalisation is on by downloading an already generated PDF
 * document and sending it to a PDF printer together with the configured Acrobat Reader path. Use
 * picks the page format from the Portugal printer settings, computes the copy count and chooses
 * the big- or small-format document id from that format. It passes everything to
 * DownloadAndPrintReceipt, which writes the downloaded bytes to a PDF under the application data
 * folder and prints it once per copy. Unlike the default strategy, it does not write the receipt
 * to the receipt store.
 */
using System.IO;
using DeviceIntegrator.Devices.RdlcPrinting;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.PDF;
using DeviceIntegrator.Infrastructure.PosCommunication;
using DeviceIntegrator.Infrastructure.Wrappers;
using Quaratro.Common;
using DeviceIntegrator.Infrastructure.Validation;
using NLog;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Strategies;

[Dependency]
public sealed class PortuguesePrintReceiptStrategy : PrintReceiptStrategy
{
    private readonly IWindowsPrinterPortugalSettings _printerPortugalSettings;
    private readonly IDocumentDownloader _documentDownloader;
    private readonly IPdfPrinter _pdfPrinter;
    private readonly INumberOfCopiesProvider _numberOfCopiesProvider;
    
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public PortuguesePrintReceiptStrategy(IWindowsPrinterPortugalSettings printerPortugalSettings, ISaleServiceSettings saleServiceSettings, IReceiptCashManager printerStore, IDocumentDownloader documentDownloader, IPdfPrinter pdfPrinter, ITime time, INumberOfCopiesProvider numberOfCopiesProvider,
        IRdlcPrintManager rdlcPrintManager) : base(saleServiceSettings, printerStore, time, rdlcPrintManager)
    {
        _printerPortugalSettings = printerPortugalSettings;
        _documentDownloader = documentDownloader;
        _pdfPrinter = pdfPrinter;

        _numberOfCopiesProvider = numberOfCopiesProvider;
    }

    /// <summary>
    /// Complements DefaultPrintReceiptStrategy, whose CanBeUsed is false whenever this flag is
    /// true.
    /// </summary>
    public override bool CanBeUsed => _saleServiceSettings.IsPortugalFiscalizationOn;

    public override ReceiptResultDto Use(UsePrintReceiptStrategyDto useStrategyDto)
    {
        var predefinedDocumentFormat = _printerPortugalSettings.ReceiptFormat;
        // The configured format must be a key of PageSetup.Formats; the resulting setup decides
        // below which stored document is fetched.
        var pageSetup = PageSetup.Formats[predefinedDocumentFormat];

        var acrobatReaderPath = _printerPortugalSettings.AcrobatReaderPath;
        var printerName = useStrategyDto.DeviceIdentity;

        var numberOfCopiesResult = _numberOfCopiesProvider.Provide(new PrintDocumentDto
        {
            ReceiptInfo = useStrategyDto.ReceiptInfo,
            ConfiguredNumberOfCopies = useStrategyDto.ConfiguredNumberOfCopies,
        });
        
        // An A4 setup prints the big-format document; every other predefined format prints the
        // small-format one.
        DownloadAndPrintReceipt(printerName,
            new DownloadAndPrintDocumentDto
            {
                ConfiguredNumberOfCopies = numberOfCopiesResult.Outcome,
                ReceiptInfo = useStrategyDto.ReceiptInfo,
                PageSetup = pageSetup,
                DocumentId = pageSetup.PredefinedFormat == PageSetup.Predefined.A4
                    ? useStrategyDto.PrintReceiptDto.BigFormatDocumentId()
                    : useStrategyDto.PrintReceiptDto.SmallFormatDocumentId(),
                AdobeAcrobatReaderPath = acrobatReaderPath,
            });
        // Success is reported unconditionally because download and print failures are thrown out
        // of DownloadAndPrintReceipt.
        return new ReceiptResultDto
        {
            IsSuccess = true,
            PrintTime = GetPrintTime(),
            ReceiptNumber = useStrategyDto.ReceiptInfo.Number,
            DeviceIdentity = useStrategyDto.DeviceIdentity,
            UserCompanyId = useStrategyDto.PrintReceiptDto.UserCompanyInfo?.Id
        };
    }

    private void DownloadAndPrintReceipt(string printerName, DownloadAndPrintDocumentDto printDto)
    {
        var documentStream = _documentDownloader.Get(printDto.DocumentId);
        // A missing or zero-length download stops the print with FileNotFoundException carrying
        // the document id, before any file is written.
        if (documentStream == null || documentStream.Length == 0)
        {
            throw new FileNotFoundException(
                $"Document {printDto.DocumentId} was not found in FileStore!",
                printDto.DocumentId.ToString());
        }

        var path = Path.Combine(ApplicationEnvironment.Instance.GetApplicationDataFolder(), "ReceiptPrinter");
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        // The name is the receipt number plus the print time to the second. File.WriteAllBytes
        // overwrites an existing file, so printing the same receipt twice within one second reuses
        // the same path. The PDF is left on disk after printing.
        var fileName = $"{printDto.ReceiptInfo.Number}_{GetPrintTime():yyyyMMddHHmmss}.pdf";
        var fullPathToFile = Path.Combine(path, fileName);
        File.WriteAllBytes(fullPathToFile, documentStream);
        // A count of 0 skips the loop entirely: the PDF is still written, but nothing is printed
        // and no error is raised.
        try
        {
            Logger.Debug("Printing receipt to PDF for transaction {0}.", printDto.TransactionId);
            // Print failures are logged and rethrown to the caller; each copy counted in
            // printDto is sent to the PDF printer separately.
            for (var copy = 0; copy < printDto.ConfiguredNumberOfCopies; copy++)
            {
                _pdfPrinter.Print(fullPathToFile, printDto.AdobeAcrobatReaderPath, printerName);
            }
        }
        catch (System.Exception ex)
        {
            Logger.Error(ex, "Failed to printing receipt to PDF for transaction {0}.", printDto.TransactionId);
            throw;
        }
    }
}
