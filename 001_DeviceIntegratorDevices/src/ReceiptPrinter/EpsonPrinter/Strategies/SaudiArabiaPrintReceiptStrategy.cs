/*
 * Prints receipts through an RDLC report template when Saudi fiscalisation is switched on in the
 * sale settings. Printing first attaches a QR image built from TLV-encoded seller data and totals.
 * It then fills company address fields from an optional provider and resolves card data when a
 * card was charged. After that it binds the receipt parts as report data sources, prints the
 * copies, and saves the receipt to the store. Use turns the request into a print call and reports
 * success. Any failure reaches the caller as an exception instead of a failed result.
 */
using System.Drawing.Imaging;
using System.Globalization;
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.RdlcPrinting;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.PosCommunication;
using DeviceIntegrator.Infrastructure.Wrappers;
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Render;
using NLog;
using System.Text;
using System.IO.Abstractions;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Strategies;

[Dependency]
public class SaudiArabiaPrintReceiptStrategy: PrintReceiptStrategy
{
    protected readonly IRdlcFileManager _rdlcFileManager;
    private readonly IOptional<ICompanyProvider> _companyProvider;
    protected readonly ICardPaymentPublicDataProvider _cardPaymentPublicDataProvider;
    private readonly IFileSystem _fileSystem;
    private readonly INumberOfCopiesProvider _numberOfCopiesProvider;

    private const string ReceiptRdlcFileName = "Receipt.rdlc";

    public SaudiArabiaPrintReceiptStrategy(
        ISaleServiceSettings saleServiceSettings,
        IRdlcFileManager rdlcFileManager,
        IReceiptCashManager printerStore,
        ITime time,
        ICompanyProvider companyProvider,
        ICardPaymentPublicDataProvider cardPaymentPublicDataProvider,
        IFileSystem fileSystem,
        INumberOfCopiesProvider numberOfCopiesProvider,
        IRdlcPrintManager rdlcPrintManager)
        : base(saleServiceSettings, printerStore, time, rdlcPrintManager)
    {
        _rdlcFileManager = rdlcFileManager;
        // Wraps a possibly null provider, so later code checks HasValue instead of null. Without a
        // provider, the company address fields keep the values they came with.
        _companyProvider = companyProvider is not null ? new Some<ICompanyProvider>(companyProvider) : new None<ICompanyProvider>();
        _cardPaymentPublicDataProvider = cardPaymentPublicDataProvider;
        _fileSystem = fileSystem;
        _numberOfCopiesProvider = numberOfCopiesProvider;
    }

    public override bool CanBeUsed => _saleServiceSettings.IsSaudiFiscalisationOn;

    /// <summary>
    /// IsSuccess is set to true whenever the method returns, because printing and saving errors
    /// propagate as exceptions.
    /// </summary>
    public override ReceiptResultDto Use(UsePrintReceiptStrategyDto useStrategyDto)
    {
        PrintReceiptRdlc(
            useStrategyDto.DeviceIdentity,
            new PrintDocumentDto
            {
                TransactionId = useStrategyDto.PrintReceiptDto.TransactionId,
                ReceiptInfo = useStrategyDto.ReceiptInfo,
                ConfiguredNumberOfCopies = useStrategyDto.ConfiguredNumberOfCopies
            });

        return new ReceiptResultDto
        {
            IsSuccess = true,
            PrintTime = GetPrintTime(),
            ReceiptNumber = useStrategyDto.ReceiptInfo.Number,
            DeviceIdentity = useStrategyDto.DeviceIdentity,
            UserCompanyId = useStrategyDto.PrintReceiptDto.UserCompanyInfo?.Id
        };
    }

    /// <summary>
    /// Overwrites only the address and phone fields of ri.Company, which must not be null. An
    /// invalid result is logged and ignored, and a valid result with no value changes nothing.
    /// </summary>
    private void ExtendCompanyDataIfProviderIsAvailable(ReceiptInfo ri)
    {
        if (!_companyProvider.HasValue)
            return;

        var result = _companyProvider.Value.Provide();
        if (!result.IsValid)
        {
            Logger.Warn("Company data result is not valid: {0}", result.Dump());
            return;
        }

        if (result.HasValue)
        {
            ri.Company.Street = result.Outcome.Street;
            ri.Company.City = result.Outcome.City;
            ri.Company.PostalCode = result.Outcome.PostalCode;
            ri.Company.State = result.Outcome.State;
            ri.Company.Phone = result.Outcome.Phone;
        }
    }

    /// <summary>
    /// One tag/value pair of the QR payload. The single-byte tag is written just before its string.
    /// </summary>
    public class TLV
    {
        public TLV(byte tag, string value)
        {
            Tag = tag;
            Value = value;
        }

        public byte Tag { get; set; }
        public string Value { get; set; }
    }

    private void PrintReceiptRdlc(string printerName, PrintDocumentDto printDto)
    {
        using (LoggingManager.SetActionScope("Print::" + printDto?.TransactionId))
        {
            var receipt = printDto.ReceiptInfo;
            // The QR image is set before any data source is added, so the report includes it. It
            // is null when the text cannot be encoded.
            receipt.ReceiptQRCode = GetQRCode(receipt);

            ExtendCompanyDataIfProviderIsAvailable(receipt);

            var report = new ReportInfo();
            report.Path = _rdlcFileManager.GetRdlcFileFullPath(ReceiptRdlcFileName);

            // Card data is looked up only when some payment has a primary Card or a secondary Card
            // or Online type. In every other case, including an invalid or empty provider result,
            // an empty CardPaymentData is used, so that data source is never null.
            if (printDto.ReceiptInfo.Payment.Any(x => x.HasCardBeenCharged()))
            {
                var result = _cardPaymentPublicDataProvider.Provide(
                    new ProvideCardPublicDataInput { TransactionId = printDto.TransactionId });

                receipt.CardPaymentData = result.IsValid && result.HasValue
                    ? new CardPaymentData(result.Outcome.Number, result.Outcome.Provider)
                    : CardPaymentData.Empty();
            }
            else
            {
                receipt.CardPaymentData = CardPaymentData.Empty();
            }

            // Registers the receipt itself and then each of its parts as report data sources. This
            // must happen after the QR, company and card data are filled in.
            report.AddDataSource(receipt);
            report.AddDataSource(receipt, x => x.Items);
            report.AddDataSource(receipt, x => x.Payment);
            report.AddDataSource(receipt, x => x.Company);
            report.AddDataSource(receipt, x => x.UserCompany);
            report.AddDataSource(receipt, x => x.User);
            report.AddDataSource(receipt, x => x.VatSummary);
            report.AddDataSource(receipt, x => x.TotalCashPaid);
            report.AddDataSource(receipt, x => x.Employee);
            report.AddDataSource(receipt, x => x.EmployeeName);
            report.AddDataSource(receipt, x => x.AdditionalData);
            report.AddDataSource(receipt, x => x.AdditionalTaxes);
            report.AddDataSource(receipt, x => x.CardPaymentData);
            report.AddDataSource(receipt, x => x.ClubData);
            report.AddDataSource(receipt, x => x.QrCodes);

            // The template is checked only after the QR and card lookups have run. A missing file
            // still stops the method before anything is printed or saved.
            if (!_fileSystem.File.Exists(report.Path))
                throw new FileNotFoundException($"Rdlc file {report.Path} was not found!", report.Path);

            // Print errors are logged and rethrown, so the save step below does not run when
            // printing fails.
            try
            {
                var copies = _numberOfCopiesProvider.Provide(printDto);
                Logger.Debug("Printing receipt for transaction {0}.", printDto.TransactionId);
                _rdlcPrintManager.Print(printerName, report, PageSetup.ReceiptConfig, copies.Outcome);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to print receipt");
                throw;
            }

            try
            {
                Logger.Debug($"Saving receipt to store.");
                // Runs only after a successful print. A failure here is rethrown even though the
                // receipt has already been printed.
                SaveReceiptInStore(receipt);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to save receipt to store");
                throw;
            }
        }
    }

    private byte[] GetQRCode(ReceiptInfo receipt)
    {
        // Tags 1 to 5 carry the company name, Company.Nip, the date with literal T and Z
        // characters, and the gross and VAT totals. The totals use two decimals and the invariant
        // culture, so the separator is always a point.
        var tlvs = new List<TLV>
        {
            new TLV(1, receipt.CompanyName),
            new TLV(2, receipt.Company.Nip),
            new TLV(3, receipt.Date.ToString("yyyy-MM-dd\"T\"HH:mm:ss\"Z\"")),
            new TLV(4, receipt.TotalBrutto.ToString("0.00", CultureInfo.InvariantCulture)),
            new TLV(5, receipt.TotalVat.ToString("0.00", CultureInfo.InvariantCulture))
        };

        using var stream = new MemoryStream();
        // The writer block ends before ToArray. Disposing the writer flushes it, and a closed
        // MemoryStream still returns its bytes.
        using (var writer = new BinaryWriter(stream, Encoding.UTF8))
        {
            foreach (var tlv in tlvs)
            {
                writer.Write(tlv.Tag);
                // BinaryWriter prefixes each string with its UTF-8 byte length in 7-bit encoding.
                // For example, tag 1 with "AB" is written as 0x01, 0x02, 'A', 'B'.
                writer.Write(tlv.Value);
            }
        }

        // The TLV bytes are Base64 encoded, and that text becomes the QR content.
        var qrCodeValue = Convert.ToBase64String(stream.ToArray());

        return GenerateCodeAsPngImage(qrCodeValue);
    }

    /// <summary>
    /// Returns null when the text does not fit at the lowest error correction level. Otherwise it
    /// returns PNG bytes with 12-pixel modules and a two-module quiet zone.
    /// </summary>
    private byte[] GenerateCodeAsPngImage(string text)
    {
        if (!new QrEncoder(ErrorCorrectionLevel.L).TryEncode(text, out var qrCode))
        {
            return null;
        }

        var matrix = qrCode.Matrix;
        var render = new GraphicsRenderer(new FixedModuleSize(12, QuietZoneModules.Two));
        using MemoryStream stream = new MemoryStream();
        render.WriteToStream(matrix, ImageFormat.Png, stream);
        stream.Seek(0, SeekOrigin.Begin);
        return stream.ToArray();
    }

    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
}
