/*
 * Prints a sale receipt through an RDLC report template when none of the Saudi, Croatian or
 * Portuguese fiscalisation settings is on. Use builds a PrintDocumentDto and hands it to
 * PrintReceiptRdlc. That method patches the receipt's company address from the optional company
 * provider, fills in card payment details and binds the receipt and its parts as report data
 * sources. It then prints and finally stores the original receipt. Failures in printing or storing
 * are logged and rethrown, so Use returns a result only after the whole chain has completed.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.RdlcPrinting;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.PosCommunication;
using DeviceIntegrator.Infrastructure.Validation;
using DeviceIntegrator.Infrastructure.Wrappers;
using NLog;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Strategies
{
    [Dependency]
    public class DefaultPrintReceiptStrategy : PrintReceiptStrategy
    {
        protected readonly IRdlcFileManager _rdlcFileManager;
        private readonly IOptional<ICompanyProvider> _companyProvider;
        protected readonly ICardPaymentPublicDataProvider _cardPaymentPublicDataProvider;
        private readonly IFileSystem _fileSystem;
        private readonly INumberOfCopiesProvider _numberOfCopiesProvider;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Template name is resolved to a full path by the RDLC file manager; if the file is not
        /// there, printing stops with FileNotFoundException.
        /// </summary>
        private const string ReceiptRdlcFileName = "Receipt.rdlc";

        public DefaultPrintReceiptStrategy(
            ISaleServiceSettings saleServiceSettings,
            IRdlcFileManager rdlcFileManager,
            IReceiptCashManager printerStore,
            ITime time,
            ICompanyProvider companyProvider,
            ICardPaymentPublicDataProvider cardPaymentPublicDataProvider,
            IFileSystem fileSystem,
            INumberOfCopiesProvider numberOfCopiesProvider,
            IRdlcPrintManager rdlcPrintManager) : base(saleServiceSettings, printerStore, time, rdlcPrintManager)
        {
            _rdlcFileManager = rdlcFileManager;
            // A null provider from the container becomes None, and company enrichment is then
            // skipped for every receipt.
            _companyProvider = companyProvider != null ? new Some<ICompanyProvider>(companyProvider) : (IOptional<ICompanyProvider>)new None<ICompanyProvider>();
            _cardPaymentPublicDataProvider = cardPaymentPublicDataProvider;
            _fileSystem = fileSystem;
            _numberOfCopiesProvider = numberOfCopiesProvider;
        }

        /// <summary>
        /// True only when all three fiscalisation flags are false; with only Portugal fiscalisation
        /// on, this returns false and PortuguesePrintReceiptStrategy reports true instead.
        /// </summary>
        public override bool CanBeUsed => !new[]
        {
            _saleServiceSettings.IsSaudiFiscalisationOn,
            _saleServiceSettings.IsCroatiaFiscalizationOn,
            _saleServiceSettings.IsPortugalFiscalizationOn
        }.Any(x => x);

        public override ReceiptResultDto Use(UsePrintReceiptStrategyDto useStrategyDto)
        {
            PrintReceiptRdlc(useStrategyDto.DeviceIdentity,
                new PrintDocumentDto
                {
                    TransactionId = useStrategyDto.PrintReceiptDto.TransactionId,
                    ReceiptInfo = useStrategyDto.ReceiptInfo,
                    ConfiguredNumberOfCopies = useStrategyDto.ConfiguredNumberOfCopies
                });
            // IsSuccess is always true here because every failure in PrintReceiptRdlc is thrown
            // rather than returned.
            return new ReceiptResultDto
            {
                IsSuccess = true,
                PrintTime = GetPrintTime(),
                ReceiptNumber = useStrategyDto.ReceiptInfo.Number,
                DeviceIdentity = useStrategyDto.DeviceIdentity,
                UserCompanyId = useStrategyDto.PrintReceiptDto.UserCompanyInfo?.Id
            };
        }

        private void PrintReceiptRdlc(string printerName, PrintDocumentDto printDto)
        {
            using (LoggingManager.SetActionScope("Print::Receipt.rdlc"))
            {
                var receiptInfo = printDto.ReceiptInfo;
                // Mutates the receipt in place before it is bound, so the address fields the
                // template reads come from the provider when it answers.
                ExtendCompanyDataIfProviderIsAvailable(receiptInfo);
                var report = new ReportInfo();
                report.Path = _rdlcFileManager.GetRdlcFileFullPath(ReceiptRdlcFileName);
                // CardPaymentData is overwritten on both branches, so a value already on the
                // receipt never reaches the report. When card data cannot be provided (an invalid
                // or empty result), the receipt still prints with empty card data instead of
                // failing.
                if (printDto.ReceiptInfo.Payment.Any(x => x.HasCardBeenCharged()))
                {
                    var result = _cardPaymentPublicDataProvider.Provide(
                        new ProvideCardPublicDataInput
                        {
                            TransactionId = printDto.TransactionId
                        });
                    receiptInfo.CardPaymentData = result.IsValid && result.HasValue ? new CardPaymentData(result.Outcome.Number, result.Outcome.Provider) : CardPaymentData.Empty();
                }
                else
                {
                    receiptInfo.CardPaymentData = CardPaymentData.Empty();
                }
                // The first call binds the receipt itself; each following call binds the member
                // picked by the expression as its own source.
                report.AddDataSource(receiptInfo);
                report.AddDataSource(receiptInfo, x => x.Items);
                report.AddDataSource(receiptInfo, x => x.Payment);
                report.AddDataSource(receiptInfo, x => x.Company);
                report.AddDataSource(receiptInfo, x => x.UserCompany);
                report.AddDataSource(receiptInfo, x => x.User);
                report.AddDataSource(receiptInfo, x => x.VatSummary);
                report.AddDataSource(receiptInfo, x => x.TotalCashPaid);
                report.AddDataSource(receiptInfo, x => x.TotalCashRounding);
                report.AddDataSource(receiptInfo, x => x.Employee);
                report.AddDataSource(receiptInfo, x => x.EmployeeName);
                report.AddDataSource(receiptInfo, x => x.AdditionalData);
                report.AddDataSource(receiptInfo, x => x.AdditionalTaxes);
                report.AddDataSource(receiptInfo, x => x.CardPaymentData);
                report.AddDataSource(receiptInfo, x => x.ClubData);
                report.AddDataSource(receiptInfo, x => x.QrCodes);
                // Checked only after the data sources are built, but still before any printing or
                // storing happens.
                if (!_fileSystem.File.Exists(report.Path))
                {
                    throw new FileNotFoundException($"Rdlc file {report.Path} was not found!", report.Path);
                }

                try
                {
                    // Copy count comes from NumberOfCopiesProvider: 1 for a copy receipt,
                    // otherwise the configured count, raised from 0 to 1 when QR codes are
                    // present.
                    var numberOfCopiesResult = _numberOfCopiesProvider.Provide(printDto);
                    Logger.Debug("Printing receipt for transaction {0}.", printDto.TransactionId);
                    _rdlcPrintManager.Print(printerName, report, PageSetup.ReceiptConfig, numberOfCopiesResult.Outcome);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Failed to print receipt");
                    throw;
                }
                
                // Runs only after a successful print, so a receipt that failed to print is never
                // written to the store; SaveReceiptInStore itself ignores copies.
                try
                {
                    Logger.Debug("Saving receipt to store.");
                    SaveReceiptInStore(receiptInfo);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Failed to save receipt to store");
                    throw;
                }
            }
        }

        /// <summary>
        /// Overwrites only street, city, postal code, state and phone; other company fields stay as
        /// received. ri.Company must be non-null whenever the provider returns a value.
        /// </summary>
        private void ExtendCompanyDataIfProviderIsAvailable(ReceiptInfo ri)
        {
            if (!_companyProvider.HasValue)
            {
                return;
            }

            var result = _companyProvider.Value.Provide();
            // An invalid result leaves the receipt untouched and only logs a warning, so printing
            // continues with the original address.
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
    }
}
