/*
 * Prints a receipt printer's cash documents, reports and sales receipts from RDLC templates, and
 * opens its cash drawer either with an ESC/POS command or with a blank print. Each cash document
 * or report follows the same path: the cash manager records or builds the report data, the data
 * and company details are bound to a ReportInfo whose path is the resolved template file, the
 * file's existence is checked, and one copy is sent to the printer. Receipts take a longer path:
 * the request DTO is turned into a ReceiptInfo holding items, VAT summary, additional taxes,
 * payments, company and club data, then passed to the single print strategy whose CanBeUsed is
 * true. For non-copy receipts, a database logger's status is updated from the outcome. The printer
 * name for every call comes from ReceiptPrinterName, not from the port, so that property,
 * NumberOfCopies and ReceiptPrefix have to be set before printing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using Quaratro.Common.Logs;
using Calrenix.Data;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;
using DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Strategies;
using DeviceIntegrator.Devices.RdlcPrinting;
using DeviceIntegrator.Infrastructure;
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.LocalDB;
using DeviceIntegrator.Infrastructure.PosCommunication;
using DeviceIntegrator.Infrastructure.Wrappers;
using FluentAssertions;
using NLog;
using TinyMVVM;
using ReceiptFiscalDto = DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto.ReceiptInfo;
using ClubData = DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto.ClubData;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter;

[Dependency]
public class EpsonPrinterProvider : IEpsonPrinterProvider
{
    #region Fields

    /// <summary>
    /// Read only for the day report's number-reset flag; the cash drawer path reads the separately
    /// injected _printerSettings of the same type.
    /// </summary>
    private readonly IEpsonPrinterSettings _settings;
    private readonly IFileSystem _fileSystem;
    /// <summary>
    /// Cash manager that records register transactions, builds the state, shift and day reports and
    /// hands out the next document number for generated receipt numbers.
    /// </summary>
    private readonly IReceiptCashManager _printerStore;
    private readonly IRdlcFileManager _rdlcFileManager;
    private readonly IPrintReceiptDbService _printReceiptDbService;
    private readonly IStationNameProvider _stationNameProvider;
    private readonly IRdlcPrintManager _rdlcPrintManager;
    /// <summary>
    /// At receipt print time exactly one of these may report CanBeUsed; zero or several matching
    /// strategies abort the print.
    /// </summary>
    private readonly IEnumerable<IPrintReceiptStrategy> _printReceiptStrategies;
    private readonly IStationContextProvider _stationContextProvider;
    private readonly ITime _time;
    private readonly IEpsonPrinterSettings _printerSettings;

    /// <summary>
    /// Bare template names; _rdlcFileManager turns them into full paths before the existence check.
    /// </summary>
    private const string CashIODocumentRdlcFileName = "CashIODocument.rdlc";
    private const string CashShiftReportRdlcFileName = "CashShiftReport.rdlc";
    private const string CashDayReportRdlcFileName = "CashDayReport.rdlc";

    private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

    #endregion

    /// <summary>
    /// Only stores dependencies; the public properties are left at their defaults (0 copies, null
    /// names) until a caller assigns them.
    /// </summary>
    public EpsonPrinterProvider(IEpsonPrinterSettings settings, IFileSystem fileSystem, IReceiptCashManager printerStore,
        IRdlcFileManager rdlcFileManager, IStationNameProvider stationNameProvider,
        IPrintReceiptDbService printReceiptDbService, IEnumerable<IPrintReceiptStrategy> printReceiptStrategies, IStationContextProvider stationContextProvider, ITime time, IRdlcPrintManager rdlcPrintManager, IEpsonPrinterSettings printerSettings)
    {
        _settings = settings;
        _fileSystem = fileSystem;
        _printerStore = printerStore;
        _rdlcFileManager = rdlcFileManager;
        _stationNameProvider = stationNameProvider;
        _rdlcPrintManager = rdlcPrintManager;
        _printerSettings = printerSettings;
        _printReceiptDbService = printReceiptDbService;
        _printReceiptStrategies = printReceiptStrategies;
        _stationContextProvider = stationContextProvider;
        _time = time;
    }

    #region Properties

    /// <summary>
    /// Passed to the print strategy as ConfiguredNumberOfCopies; reports and cash documents always
    /// print one copy regardless.
    /// </summary>
    public short NumberOfCopies { get; set; }
    /// <summary>
    /// Prepended to generated receipt numbers; a null prefix interpolates as nothing, so number 42
    /// becomes just "00042".
    /// </summary>
    public string ReceiptPrefix { get; set; }
    public string ReceiptFileName { get; set; }
    /// <summary>
    /// Used as the device identity and printer name for every port; a null value yields an empty
    /// string.
    /// </summary>
    public string ReceiptPrinterName { get; set; }

    #endregion

    #region IEpsonPrinterProvider Members

    /// <summary>
    /// Reports every port as fiscalized without consulting the device.
    /// </summary>
    public bool GetIsFiscalized(int port)
    {
        return true;
    }

    /// <summary>
    /// The port argument is ignored, so all ports map to the same configured printer.
    /// </summary>
    public string GetDeviceIdentity(int port)
    {
        return ReceiptPrinterName ?? string.Empty;
    }

    /// <summary>
    /// No repair is attempted: the response always has IsSuccess false and echoes the request's
    /// transaction id so the caller can match it.
    /// </summary>
    public RepairReceiptResponseDto TryRepairReceipt(RepairReceiptRequestDto dto, int port, bool openPort = true)
    {
        return new RepairReceiptResponseDto
        {
            IsSuccess = false, TransactionId = dto.TransactionId
        };
    }

    /// <summary>
    /// Returns true in both branches; an exception from either printing path propagates to the
    /// caller instead of turning into false.
    /// </summary>
    public bool OpenCashDrawer(int port, bool openPort = true)
    {
        var printer = GetDeviceIdentity(port);
        if (_printerSettings.UseEscCommandForCashDrawer)
        {
            // The second argument names the code page the ESC/POS printer object is created with.
            var esc = new ESC_POS_USB_NET.Printer.Printer(printer, "IBM860");
            esc.OpenDrawer();
            // OpenDrawer only adds the drawer command to the document; PrintDocument is what sends
            // it to the printer.
            esc.PrintDocument();
        }
        else
        {
            // Without the ESC setting the drawer is handled by printing a blank page through the
            // RDLC print manager.
            _rdlcPrintManager.PrintBlank(printer);
        }
        
        return true;
    }

    /// <summary>
    /// Any exception from recording or printing is logged and swallowed, so the caller receives a
    /// result with the current print time even when nothing was printed.
    /// </summary>
    public ReportResultDto PrintCashDeposit(int port, ReportDto report, bool openPort = true)
    {
        // The null-conditional keeps a null report from failing here; it fails inside the try
        // block instead and is logged.
        Logger.Info("Printing CashDeposit: {0}", report?.Amount);
        var printer = GetDeviceIdentity(port);
        try
        {
            PrintCashIODocument(printer, report, false);
        }
        catch (Exception e)
        {
            Logger.Error(e, "Exception on PrintCashDeposit");
        }
        return new ReportResultDto { PrintTime = GetPrintTime(), DeviceIdentity = printer };
    }

    /// <summary>
    /// Shared by deposit and withdraw; the register transaction is written before the template
    /// check, so a missing RDLC file still leaves the transaction recorded.
    /// </summary>
    private void PrintCashIODocument(string printerName, ReportDto report, bool isWithdraw)
    {
        using var _ = LoggingManager.SetActionScope("Print::CashIODocument.rdlc");
        if (isWithdraw)
        {
            // Forces a withdrawal negative whatever sign the caller used: 50 and -50 both become
            // -50. This changes Amount on the caller's DTO.
            report.Amount = decimal.MinusOne * Math.Abs(report.Amount);
        }
        // The returned transaction object becomes the document's first data source, with the
        // company details as the second.
        var cashIoDocumentInfo = _printerStore.WriteRegisterTransaction(report.Amount);
        var info = new ReportInfo
        {
            Path = _rdlcFileManager.GetRdlcFileFullPath(CashIODocumentRdlcFileName)
        };

        info.AddDataSource(cashIoDocumentInfo);
        info.AddDataSource(GetCompanyFromDto(report));

        if (!_fileSystem.File.Exists(info.Path))
        {
            throw new FileNotFoundException("Rdlc file not found!", info.Path);
        }

        // One copy using the receipt page setup, like every report in this class.
        _rdlcPrintManager.Print(printerName, info, PageSetup.ReceiptConfig, 1);
    }

    /// <summary>
    /// Same flow as the deposit, except the amount is made negative before it is recorded.
    /// </summary>
    public ReportResultDto PrintCashWithdraw(int port, ReportDto report, bool openPort = true)
    {
        Logger.Info("Printing CashWithdraw: {0}", report?.Amount);
        var printer = GetDeviceIdentity(port);
        try
        {
            PrintCashIODocument(printer, report, true);
        }
        catch (Exception e)
        {
            Logger.Error(e, "Exception on PrintCashWithdraw");
        }
        return new ReportResultDto { PrintTime = GetPrintTime(), DeviceIdentity = printer };
    }

    /// <summary>
    /// Unlike deposit and withdraw there is no try/catch here, so a missing template or a print
    /// failure reaches the caller as an exception.
    /// </summary>
    public ReportResultDto PrintCashState(int port, ReportDto report, bool openPort = true)
    {
        // The cash manager builds the state report for the cashier named in the request; a null
        // report throws before any template work.
        var stateReport = _printerStore.WriteStateReport(report.CashierFullName);
        var info = new ReportInfo();

        info.Path = _rdlcFileManager.GetRdlcFileFullPath("CashStateReport.rdlc");
        info.AddDataSource(stateReport);
        info.AddDataSource(GetCompanyFromDto(report));

        if (!_fileSystem.File.Exists(info.Path))
        {
            throw new FileNotFoundException("Rdlc file not found!", info.Path);
        }

        var printer = GetDeviceIdentity(port);
        _rdlcPrintManager.Print(printer, info, PageSetup.ReceiptConfig, 1);
        return new ReportResultDto { PrintTime = GetPrintTime(), DeviceIdentity = printer };
    }

    public ReportResultDto PrintShiftReport(int port, ReportDto report, bool openPort = true)
    {
        // Scopes log entries for this print under the template name until the method returns.
        using var _ = LoggingManager.SetActionScope("Print::CashShiftReport.rdlc");
        Logger.Debug($"Try {nameof(PrintShiftReport)}");
        var shiftReport = _printerStore.WriteShiftReport(report.CashierFullName);
        // Dumps the whole report object at debug level so the printed values can be compared with
        // the log.
        Logger.Debug("PrintShiftReport {0}", shiftReport.Dump());

        var info = new ReportInfo
                   {
                       Path = _rdlcFileManager.GetRdlcFileFullPath(CashShiftReportRdlcFileName)
                   };
        Logger.Debug("PrintShiftReport File: {0}", info.Path);
        info.AddDataSource(shiftReport);
        info.AddDataSource(GetCompanyFromDto(report));

        if (!_fileSystem.File.Exists(info.Path))
        {
            throw new FileNotFoundException("Rdlc file not found!", info.Path);
        }

        Logger.Debug("PrintShiftReport before print");
        // The printer is resolved only after the template check, so a missing file fails before
        // any printer is contacted.
        var printer = GetDeviceIdentity(port);
        _rdlcPrintManager.Print(printer, info, PageSetup.ReceiptConfig, 1);
        Logger.Debug("PrintShiftReport after done");
        return new ReportResultDto { PrintTime = GetPrintTime(), DeviceIdentity = printer };
    }

    public ReportResultDto PrintDayReport(int port, ReportDto report, bool openPort = true)
    {
        using var _ = LoggingManager.SetActionScope("Print::CashDayReport.rdlc");
        // Whether document numbering resets on closing the day is passed from settings to the cash
        // manager, which decides what to do with it.
        var dayReport = _printerStore.WriteDayReport(report.CashierFullName, _settings.ResetNumberOnCloseDay);
        var info = new ReportInfo
                   {
                       Path = _rdlcFileManager.GetRdlcFileFullPath(CashDayReportRdlcFileName)
                   };

        info.AddDataSource(dayReport);
        // The VAT groups are added under the explicit key "VatGroupSet", which the day report
        // template has to use as its dataset name.
        info.DataSources.Add("VatGroupSet", new ReportBinding(dayReport.VatGroups, ""));
        info.AddDataSource(GetCompanyFromDto(report));

        if (!_fileSystem.File.Exists(info.Path))
        {
            throw new FileNotFoundException("Rdlc file not found!", info.Path);
        }

        var printer = GetDeviceIdentity(port);
        _rdlcPrintManager.Print(printer, info, PageSetup.ReceiptConfig, 1);
        return new ReportResultDto { PrintTime = GetPrintTime(), DeviceIdentity = printer };
    }

    /// <summary>
    /// Throws when strategy selection fails or the strategy throws; otherwise returns the
    /// strategy's result unchanged, successful or not.
    /// </summary>
    public ReceiptResultDto PrintReceipt(int port, PrintReceiptDto printReceiptDto, bool openPort = true, bool isFiscalReceipt = true)
    {
        var logger = (PrintReceiptLogger)null;
        var additionalData = new Dictionary<string, string>();
        // Copies the request's additional data into a dictionary keeping the first value per key:
        // entries A=1 then A=2 leave A=1.
        foreach (var pd in printReceiptDto.AdditionalData)
        {
            if (!additionalData.ContainsKey(pd.Key))
            {
                additionalData.Add(pd.Key, pd.Value);
            }
        }
        var stationNameResult = _stationNameProvider.Provide();
        var printer = GetDeviceIdentity(port);
        // A copy is a reprint; its original print date, when present, is carried onto the receipt
        // below.
        var isCopy = printReceiptDto.IsCopy(out var receiptNumber, out DateTime? printDate);
        if (!isCopy)
        {
            // Only originals get a database log row, so reprints never change a stored receipt's
            // status. The request time uses the local clock directly rather than the injected
            // _time.
            logger = _printReceiptDbService.CreateLogger(new ReceiptLoggerDto
                                                         {
                                                             PrintRequestTime = DateTime.Now,
                                                             DeviceIdentity = printer,
                                                             TransactionId = printReceiptDto.TransactionId,
                                                             AdditionalData = printReceiptDto.AdditionalData
                                                         });
        }

        // The deduplicated dictionary supplies the optional "ReceiptNumber" override used for
        // fiscal receipts.
        var info = CreateReceiptInfo(printReceiptDto, additionalData, isFiscalReceipt);
        info.PosStation = stationNameResult.Outcome;
        // A copy without a print date is not flagged as a copy on the receipt.
        if (isCopy && printDate.HasValue)
        {
            info.SetPrintDate(printDate.Value);
            info.SetIsCopy(true);
        }

        info.SetIsRefund(printReceiptDto.IsRefund());
        // Materialized once so the count check and the call use the same list of usable
        // strategies.
        var strategies = _printReceiptStrategies.Where(x => x.CanBeUsed).ToList();
        if (strategies.Count != 1)
        {
            throw new InvalidOperationException(
                "Can't determine correct print receipt process. Check fiscal printer's configuration and try again.");
        }

        try
        {
            // The strategy gets the printer, configured copy count, raw request and built receipt,
            // and decides how the receipt is actually produced.
            var result = strategies[0].Use(new UsePrintReceiptStrategyDto
                                           {
                                               DeviceIdentity = printer,
                                               ConfiguredNumberOfCopies = NumberOfCopies,
                                               PrintReceiptDto = printReceiptDto,
                                               ReceiptInfo = info
                                           });

            // On success the receipt number is stored as ParamNum1 and the print time serves as
            // both print and confirmation time; a failed result marks the print as canceled.
            if (result.IsSuccess)
            {
                logger?.Write(x => x.ParamNum1, result.ReceiptNumber);
                logger?.Write(x => x.PrintTime, result.PrintTime);
                logger?.Write(x => x.ConfirmTime, result.PrintTime);
                logger?.Write(x => x.Status, DomainModel.ReceiptStatusPrinted);
            }
            else
            {
                logger?.Write(x => x.Status, DomainModel.ReceiptStatusCanceledPrint);
            }

            return result;
        }
        catch
        {
            // Marks the logged receipt canceled before rethrowing; the bare throw keeps the
            // original stack trace.
            logger?.Write(x => x.Status, DomainModel.ReceiptStatusCanceledPrint);
            throw;
        }
    }

    /// <summary>
    /// The template is chosen by IsAdditionalDocumentAfterSale, and its name also labels the log
    /// scope.
    /// </summary>
    public ReportResultDto PrintUserConfirmation(int port, ReportDto report, bool openPort = true)
    {
        var fileName = report.IsAdditionalDocumentAfterSale
                           ? "UserAdditionalConfirmation.rdlc"
                           : "UserConfirmation.rdlc";
        using var _ = LoggingManager.SetActionScope($"Print::{fileName}");
        // May replace a null CompanyInfo on the caller's report with placeholder values.
        var info = CreateUserConfirmationInfo(report);
        var reportInfo = new ReportInfo();

        reportInfo.Path = _rdlcFileManager.GetRdlcFileFullPath(fileName);
        reportInfo.AddDataSource(info);
        // Besides the whole object, each selected member is bound as its own data source so the
        // template can reference them separately.
        reportInfo.AddDataSource(info, x => x.Items);
        reportInfo.AddDataSource(info, x => x.Payment);
        reportInfo.AddDataSource(info, x => x.Company);
        reportInfo.AddDataSource(info, x => x.User);
        reportInfo.AddDataSource(info, x => x.TotalCashPaid);
        reportInfo.AddDataSource(info, x => x.Employee);
        reportInfo.AddDataSource(info, x => x.EmployeeName);

        if (!_fileSystem.File.Exists(reportInfo.Path))
        {
            throw new FileNotFoundException("Rdlc file not found!", reportInfo.Path);
        }
        var printer = GetDeviceIdentity(port);
        _rdlcPrintManager.Print(printer, reportInfo, PageSetup.ReceiptConfig, 1);
        return new ReportResultDto { PrintTime = GetPrintTime(), DeviceIdentity = printer };
    }

    #endregion

    #region Private Members

    /// <summary>
    /// A null CompanyInfo produces a Company whose fields are all null, unlike ConvertToCompany,
    /// which fills in placeholders; a null report throws.
    /// </summary>
    private static Company GetCompanyFromDto(ReportDto report)
    {
        return new Company()
               {
                   BillingAddress = report.CompanyInfo?.BillingAddress,
                   DepartmentAddress = report.CompanyInfo?.DepartmentAddress,
                   DepartmentName = report.CompanyInfo?.DepartmentName,
                   Name = report.CompanyInfo?.Name,
                   PhoneNumber = report.CompanyInfo?.PhoneNumber,
                   Nip = report.CompanyInfo?.Nip
               };
    }

    /// <summary>
    /// Builds a receipt-shaped object for the confirmation template from the report's cashier,
    /// user, company and line data.
    /// </summary>
    private static ReceiptInfo CreateUserConfirmationInfo(ReportDto report)
    {
        var result = new ReceiptInfo
                     {
                         Employee = new Employee
                                    {
                                        Login = report.Cashier,
                                        Name = report.Cashier,
                                        FirstName = report.CashierFirstName,
                                        LastName = report.CashierLastName
                                    },
                         TotalCashPaid = report.Amount
                     };
        // Writes placeholders into the caller's report so the mapping below never dereferences
        // null.
        if (report.CompanyInfo == null)
        {
            report.CompanyInfo = new CompanyInfo
                                 {
                                     BillingAddress = "TODO", DepartmentAddress = "TODO", Name = "TODO", Nip = "TODO", PhoneNumber = "TODO"
                                 };
        }

        result.Company = new Company
                         {
                             BillingAddress = report.CompanyInfo.BillingAddress,
                             DepartmentAddress = report.CompanyInfo.DepartmentAddress,
                             DepartmentName = report.CompanyInfo.DepartmentName,
                             Name = report.CompanyInfo.Name,
                             PhoneNumber = report.CompanyInfo.PhoneNumber,
                             Nip = report.CompanyInfo.Nip
                         };
        // The user's display name falls back to UserName when UserFullName is null, empty or
        // whitespace.
        result.User = new Company
                      {
                          Name = string.IsNullOrWhiteSpace(report.UserFullName) ? report.UserName : report.UserFullName,
                          UserNumber = report.UserNumber
                      };
        result.Client = new Client
                        {
                            Number = report.UserNumber,
                            FullName = string.IsNullOrWhiteSpace(report.UserFullName) ? report.UserName : report.UserFullName,
                            FirstName = report.UserFirstName,
                            LastName = report.UserLastName
                        };
        result.Employee = new Employee
                          {
                              Login = report.Cashier,
                              Name = report.Cashier,
                              FirstName = report.CashierFirstName,
                              LastName = report.CashierLastName
                          };

        // Each report line becomes an item whose Price is taken as the net amount.
        foreach (var line in report.Lines)
        {
            var item = new PurchaseItem
                       {
                           Name = line.Name, Quantity = line.Quantity, AmountNetto = line.Price
                       };
            result.Items.Add(item);
        }

        // Each additional text line becomes an item of quantity 1 carrying the whole report
        // amount.
        foreach (var line in report.AdditionalLines)
        {
            var item = new PurchaseItem
                       {
                           Name = line, Quantity = decimal.One, AmountNetto = report.Amount
                       };
            result.Items.Add(item);
        }

        // Groups items by VAT symbol; each group takes rate and symbol from its first item and
        // sums the items' TotalVat and TotalNetto.
        var values = result.Items.GroupBy(x => x.VatSymbol).ToList();
        var vatListItem = new List<VatValueItem>();
        foreach (var value in values)
        {
            var firstVat = value.First();
            vatListItem.Add(new VatValueItem
                            {
                                Vat = firstVat.VatRate,
                                VatSymbol = firstVat.VatSymbol,
                                TotalValue = value.Sum(x => x.TotalVat),
                                TotalNetValue = value.Sum(x => x.TotalNetto)
                            });
        }

        result.VatSummary = vatListItem;

        return result;
    }

    /// <summary>
    /// The FluentAssertions check throws when the DTO is null, before any mapping starts.
    /// </summary>
    private ReceiptInfo CreateReceiptInfo(PrintReceiptDto printReceiptDto, Dictionary<string, string> additionalData, bool isFiscalReceipt)
    {
        printReceiptDto.Should().NotBeNull();

        // Reuses the array when Lines already is one; otherwise the sequence is enumerated once so
        // every later pass sees the same lines.
        var items = printReceiptDto.Lines as ThermalReceiptLine[] ?? printReceiptDto.Lines.ToArray();

        var employeeLogin = printReceiptDto.Cashier;
        var employeeFirstName = printReceiptDto.CashierFirstName;
        var employeeLastName = printReceiptDto.CashierLastName;
        var employeeIdentifier = printReceiptDto.CashierIdentifier;

        ReceiptInfo resultReceiptInfo = null;
        try
        {
            // Non-fiscal receipts get the literal number "NO NEED" and never consume a document
            // number; fiscal ones go through GetReceiptNumber.
            resultReceiptInfo = new ReceiptInfo
                                {
                                    Employee = new Employee
                                               {
                                                   Login = employeeLogin,
                                                   Name = employeeLogin,
                                                   FirstName = employeeFirstName,
                                                   LastName = employeeLastName
                                               },
                                    Number = !isFiscalReceipt ? "NO NEED" : GetReceiptNumber(additionalData),
                                    TotalCashPaid = printReceiptDto.TotalCashPaid.GetValueOrDefault(),
                                    QrCodes = printReceiptDto.QrCodes,
                                    TotalCashRounding = printReceiptDto.TotalCashRounding.GetValueOrDefault(),
                                    TaxAuthorityQrCodeBase64 = printReceiptDto.GetAdditionalFieldOrDefault("TaxAuthorityQrCodeBase64")
                                };

            // Club number comes from the station context, not from the request.
            var stationContext = _stationContextProvider.Get();
            resultReceiptInfo.ClubNumber = stationContext.ClubNumber;
            resultReceiptInfo.Payment = GetPaymentValues(printReceiptDto);
            resultReceiptInfo.Company = ConvertToCompany(printReceiptDto.CompanyInfo);
            resultReceiptInfo.ClubData = ConvertToClubData(printReceiptDto.ClubData);

            var userNumber = printReceiptDto.SystemNumber;
            var userName = string.IsNullOrWhiteSpace(printReceiptDto.UserFullName) ? printReceiptDto.UserName : printReceiptDto.UserFullName;
            var userFirstName = printReceiptDto.UserFirstName;
            var userLastName = printReceiptDto.UserLastName;

            resultReceiptInfo.User = new Company
                                     {
                                         UserNumber = userNumber, Name = userName
                                     };

            resultReceiptInfo.Client = new Client
                                       {
                                           PersonalId = printReceiptDto.UserPersonalId,
                                           Number = userNumber,
                                           FullName = userName,
                                           FirstName = userFirstName,
                                           LastName = userLastName
                                       };

            resultReceiptInfo.UserCompany = GetUserCompany(printReceiptDto.UserCompanyInfo);
            // Marks the receipt as issued to a company only when the request supplied user company
            // data.
            resultReceiptInfo.IsForCompany = resultReceiptInfo.UserCompany != null;
            // Replaces the Employee set in the initializer with one that also carries the cashier
            // identifier.
            resultReceiptInfo.Employee = new Employee
                                         {
                                             Login = employeeLogin,
                                             Name = employeeLogin,
                                             FirstName = employeeFirstName,
                                             LastName = employeeLastName,
                                             Identifier = employeeIdentifier
                                         };

            // Items must exist before the VAT summary and additional taxes, since both read them;
            // GetPurchaseItems also asserts every line has a Taxes array, which GetAdditionalTaxes
            // relies on.
            resultReceiptInfo.Items = GetPurchaseItems(items);
            resultReceiptInfo.VatSummary = GetVatSummary(resultReceiptInfo.Items);

            resultReceiptInfo.AdditionalTaxes = GetAdditionalTaxes(items, resultReceiptInfo);
            resultReceiptInfo.AdditionalData = new AdditionalData(additionalData);

            return resultReceiptInfo;
        }
        catch (Exception e)
        {
            // Logs the request and whatever part of the receipt was built (null if construction
            // itself failed), then rethrows.
            Logger.Error(e, "Failed to create receipt info object from {0} to {1}",
                         printReceiptDto.Dump(), resultReceiptInfo == null ? default : resultReceiptInfo.Dump());
            throw;
        }
    }

    /// <summary>
    /// A null payment list yields an empty list; each method maps to value, text and primary and
    /// secondary payment types.
    /// </summary>
    private static List<PaymentValue> GetPaymentValues(PrintReceiptDto printReceiptDto)
    {
        if (printReceiptDto.PaymentMethods == null)
        {
            return new List<PaymentValue>();
        }

        return printReceiptDto.PaymentMethods.Select(p => new PaymentValue(p.Value,
                                                                           p.AdditionalText,
                                                                           p.PaymentMethod.ToPaymentType(),
                                                                           p.PaymentMethod.ToSecondaryPaymentType())).ToList();
    }

    /// <summary>
    /// Returns null for no data, which is what IsForCompany tests.
    /// </summary>
    private static Company GetUserCompany(CompanyInfo userCompanyInfo)
    {
        if (userCompanyInfo == null)
        {
            return null;
        }

        return new Company
               {
                   BillingAddress = userCompanyInfo.BillingAddress,
                   DepartmentAddress = userCompanyInfo.DepartmentAddress,
                   DepartmentName = userCompanyInfo.DepartmentName,
                   Name = userCompanyInfo.Name,
                   PhoneNumber = userCompanyInfo.PhoneNumber,
                   Nip = userCompanyInfo.Nip
               };
    }

    /// <summary>
    /// Produces one PurchaseItem per line, or one per tax on lines with several taxes; all items
    /// from a line share that line's item number.
    /// </summary>
    private static List<PurchaseItem> GetPurchaseItems(ThermalReceiptLine[] thermalReceiptLines)
    {
        thermalReceiptLines.Should().NotBeNull("Receipt items shouldn't be empty");
        var items = new List<PurchaseItem>();
        var itemNumber = 1;
        foreach (var thermalReceiptLine in thermalReceiptLines)
        {
            thermalReceiptLine.Should().NotBeNull("Receipt line shouldn't be empty");
            thermalReceiptLine.Taxes.Should().NotBeNull("Received purchase items without taxes!");
            // Net amount subtracts the per-unit tax sum rounded to two decimals: price 10,
            // quantity 2, taxes 1.00 and 0.50 give 10 - 0.75 = 9.25. A quantity of zero throws
            // DivideByZeroException.
            if (thermalReceiptLine.Taxes.Length > 1)
            {
                var sumTaxes = thermalReceiptLine.Taxes.Sum(x => x.CalculatedValue);
                foreach (var thermalReceiptLineTax in thermalReceiptLine.Taxes)
                {
                    var purchaseItem = new PurchaseItem
                                       {
                                           Id = thermalReceiptLine.Id,
                                           Name = thermalReceiptLine.Name,
                                           Quantity = thermalReceiptLine.Quantity,
                                           VatRate = thermalReceiptLine.VatRateValue,
                                           VatSymbol = thermalReceiptLine.VatRate,
                                           AmountBrutto = thermalReceiptLine.Price,
                                           AmountNetto = thermalReceiptLine.Price - Decimal.Round(sumTaxes / thermalReceiptLine.Quantity, 2),
                                           AdditionalTaxName = thermalReceiptLineTax.Name,
                                           AdditionalTaxIsPercentage = thermalReceiptLineTax.TaxType == TaxValueType.Percentage,
                                           AdditionalTaxCalculatedValue = thermalReceiptLineTax.CalculatedValue,
                                           AdditionalTaxValue = thermalReceiptLineTax.Value,
                                           ItemNumber = itemNumber
                                       };
                    items.Add(purchaseItem);
                }
            }
            else
            {
                // Zero or one tax: a missing tax gives an empty name and zero values, and null
                // compared with Percentage is false.
                var tax = thermalReceiptLine.Taxes.FirstOrDefault();

                // Net is taken out of the gross price by VAT rate without rounding: price 12.30 at
                // rate 23 gives 1230 / 123 = 10.00.
                var purchaseItem = new PurchaseItem
                                   {
                                       Id = thermalReceiptLine.Id,
                                       Name = thermalReceiptLine.Name,
                                       Quantity = thermalReceiptLine.Quantity,
                                       VatRate = thermalReceiptLine.VatRateValue,
                                       VatSymbol = thermalReceiptLine.VatRate,
                                       AmountBrutto = thermalReceiptLine.Price,
                                       AmountNetto = new decimal(100) * thermalReceiptLine.Price / (new decimal(100) + thermalReceiptLine.VatRateValue),
                                       AdditionalTaxName = tax?.Name ?? string.Empty,
                                       AdditionalTaxIsPercentage = tax?.TaxType == TaxValueType.Percentage,
                                       AdditionalTaxCalculatedValue = tax?.CalculatedValue ?? decimal.Zero,
                                       AdditionalTaxValue = tax?.Value ?? decimal.Zero,
                                       ItemNumber = itemNumber
                                   };

                items.Add(purchaseItem);
            }

            // Counts source lines, starting at 1, not generated items.
            itemNumber++;
        }

        return items;
    }

    /// <summary>
    /// Groups every line tax by a name_value key, so the same fee on several lines becomes one
    /// AdditionalTax whose CalculatedValue is the sum of their calculated values.
    /// </summary>
    private static List<AdditionalTax> GetAdditionalTaxes(IEnumerable<ThermalReceiptLine> thermalReceiptLines, ReceiptInfo receiptInfo)
    {
        var result = new List<AdditionalTax>();
        var additionalTaxesInfo = thermalReceiptLines
                                  .SelectMany(x => x.Taxes)
                                  .GroupBy(x => $@"{x.Name}_{x.Value}")
                                  .ToList();
        foreach (var additionalTaxInfo in additionalTaxesInfo)
        {
            if (!additionalTaxInfo.Any())
            {
                continue;
            }

            var tax = additionalTaxInfo.First();
            var additionalTax = new AdditionalTax
                                {
                                    Name = tax.Name,
                                    IsPercentage = tax.TaxType == TaxValueType.Percentage,
                                    Value = tax.Value,
                                    CalculatedValue = additionalTaxInfo.Sum(x => x.CalculatedValue)
                                };

            // Items are matched to the tax case-insensitively by name and by value; their distinct
            // purchase keys decide which gross totals belong to this tax.
            var additionalTaxItemsPurchaseKeys = receiptInfo.Items
                                                            .Where(x => string.Equals(x.AdditionalTaxName, additionalTax.Name, StringComparison.OrdinalIgnoreCase) &&
                                                                        x.AdditionalTaxValue.Equals(additionalTax.Value))
                                                            .Select(x => x.TotalBruttoPurchaseKey)
                                                            .Distinct()
                                                            .ToArray();
            var totalBruttoSum = 0.0M;
            foreach (var totalBruttoSumKey in additionalTaxItemsPurchaseKeys)
            {
                var equalAdditionalTaxesArray = receiptInfo.Items
                                                           .Where(x => string.Equals(x.TotalBruttoPurchaseKey, totalBruttoSumKey, StringComparison.OrdinalIgnoreCase))
                                                           .ToArray();
                // Only the first item per purchase key adds its gross total, so items split from
                // one line count once, while all their calculated tax values are summed.
                additionalTax.AmountBrutto += equalAdditionalTaxesArray.First().TotalBrutto;
                totalBruttoSum += equalAdditionalTaxesArray.Sum(x => x.AdditionalTaxCalculatedValue);
            }

            // Net is the summed gross minus the summed tax values collected per key.
            additionalTax.AmountNetto = additionalTax.AmountBrutto - totalBruttoSum;
            result.Add(additionalTax);
        }

        return result;
    }

    /// <summary>
    /// Returns one VatValueItem per VAT symbol in order of first appearance: items numbered 1, 1, 2
    /// with symbols A, A, B give groups A and B from items 1 and 2.
    /// </summary>
    private static List<VatValueItem> GetVatSummary(List<PurchaseItem> receiptInfoItems)
    {
        receiptInfoItems.Should().NotBeNull();
        // Items split from one line all carry the line's VAT symbol and item number, so only the
        // first of them per item number adds to the group sums.
        var values = receiptInfoItems.GroupBy(x => x.ItemNumber).Select(x => x.First()).GroupBy(x => x.VatSymbol).ToList();
        var vatListItem = new List<VatValueItem>();
        foreach (var value in values)
        {
            var firstVat = value.First();
            vatListItem.Add(new VatValueItem
                            {
                                Vat = firstVat.VatRate,
                                VatSymbol = firstVat.VatSymbol,
                                TotalValue = value.Sum(x => x.TotalVat),
                                TotalNetValue = value.Sum(x => x.TotalNetto)
                            });
        }

        return vatListItem;
    }

    /// <summary>
    /// Missing company info is logged at debug level and replaced by placeholder text;
    /// DepartmentName stays null in that case.
    /// </summary>
    private static Company ConvertToCompany(CompanyInfo companyInfo)
    {
        if (companyInfo == null)
        {
            Logger.Debug("CompanyInfo is empty");
            return new Company
                   {
                       BillingAddress = "TODO",
                       DepartmentAddress = "TODO",
                       Name = "TODO",
                       Nip = "TODO",
                       PhoneNumber = "TODO"
                   };
        }

        return new Company
               {
                   BillingAddress = companyInfo.BillingAddress,
                   DepartmentAddress = companyInfo.DepartmentAddress,
                   DepartmentName = companyInfo.DepartmentName,
                   Name = companyInfo.Name,
                   PhoneNumber = companyInfo.PhoneNumber,
                   Nip = companyInfo.Nip
               };
    }

    /// <summary>
    /// Null club data fails the assertion, which CreateReceiptInfo logs and rethrows, so receipts
    /// cannot be built without it.
    /// </summary>
    private static ClubData ConvertToClubData(DeviceIntegrator.Devices.ReceiptPrinter.Dto.ClubData clubData)
    {
        clubData.Should().NotBeNull();
        return new ClubData
               {
                   Name = clubData.Name,
                   BuildingName = clubData.BuildingName,
                   Street = clubData.Street,
                   PostalCode = clubData.PostalCode,
                   Email = clubData.Email,
                   PhoneNo = clubData.PhoneNo,
                   City = clubData.City,
                   State = clubData.State,
                   OpeningDate = clubData.OpeningDate
               };
    }

    /// <summary>
    /// A non-empty "ReceiptNumber" entry is used as is and consumes no document number; otherwise
    /// the next number is padded to at least five digits, so prefix "R" and 42 give "R00042" and
    /// 123456 stays six digits.
    /// </summary>
    private string GetReceiptNumber(IReadOnlyDictionary<string, string> additionalData)
    {
        additionalData.Should().NotBeNull();
        try
        {
            if (additionalData.TryGetValue("ReceiptNumber", out var receiptNumber) && !string.IsNullOrEmpty(receiptNumber))
            {
                return receiptNumber;
            }

            return $"{ReceiptPrefix}{_printerStore.NextDocumentNumber():D5}";
        }
        catch (Exception e)
        {
            Logger.Error(e, "Failed to get receipt number");
            throw;
        }
    }

    /// <summary>
    /// Print times come from the injected clock passed through ToUnspecified, so every result DTO
    /// uses the same time source.
    /// </summary>
    private DateTime GetPrintTime()
    {
        return _time.Now().ToUnspecified();
    }

    #endregion
}
