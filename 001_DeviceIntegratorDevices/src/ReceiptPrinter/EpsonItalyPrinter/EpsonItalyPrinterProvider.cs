/*
 * Turns POS receipts and cash reports into register-transaction requests, sends them through the
 * API client, and maps the completion back to result DTOs. Fiscal receipts go PrintReceipt →
 * ExecuteTransaction → GetReceipt, which assembles positions, payments, taxes and customer, taking
 * the receipt total from the payments rather than from the lines. X, Z, deposit and withdraw
 * reports share PrintNonFiscalReport. Each receipt gets a local DB log entry that is opened before
 * sending and updated with its status afterwards. Station name and company data are requested from
 * the injected providers on each call.
 */
using System.ServiceModel;
using DeviceIntegrator.Devices.ReceiptPrinter.EpsonItalyPrinter.EpsonItalyApiClient;
using DeviceIntegrator.Devices.ReceiptPrinter.EpsonItalyPrinter.EpsonItalyApiClient.Requests;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.LocalDB;
using DeviceIntegrator.Infrastructure.LocalDB.Structure;
using DeviceIntegrator.Infrastructure.PosCommunication;
using FluentAssertions;
using Transaction = DeviceIntegrator.Devices.ReceiptPrinter.EpsonItalyPrinter.EpsonItalyApiClient.Requests.Transaction;
using DependencyAttribute = DeviceIntegrator.Infrastructure.DependencyInjection.Attributes.DependencyAttribute;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonItalyPrinter
{
    [Dependency]
    public class EpsonItalyPrinterProvider : IEpsonItalyPrinterProvider
    {
        private readonly IPrintReceiptDbService _printReceiptDbService;
        private readonly IEpsonItalyApiClient _apiClient;
        private readonly IStationNameProvider _stationNameProvider;
        private readonly ICompanyProvider _companyProvider;
        private static readonly NLog.ILogger Logger = NLog.LogManager.GetCurrentClassLogger();
        private static readonly string CashWithdrawDescription = "Prelievo contante";
        private static readonly string CashDepositDescription = "Deposito contanti";

        public EpsonItalyPrinterProvider(
            IPrintReceiptDbService printReceiptDbService, 
            IEpsonItalyApiClient apiClient,
            IStationNameProvider stationNameProvider, 
            ICompanyProvider companyProvider)
        {
            _printReceiptDbService = printReceiptDbService;
            _apiClient = apiClient;
            _stationNameProvider = stationNameProvider;
            _companyProvider = companyProvider;
        }

        public ReceiptResultDto PrintReceipt(PrintReceiptDto printReceiptDto, string deviceIdentity)
        {
            Logger.Info("Printing receipt {receiptNumber}", printReceiptDto.TransactionId);
            
            var additionalData = new Dictionary<string, string>();
            foreach (var item in printReceiptDto.AdditionalData)
            {
                additionalData.TryAdd(item.Key, item.Value);
            }
            
            // The log entry is opened before the printer call and completed afterwards, either
            // with the receipt data or with an error status.
            var logger = _printReceiptDbService.CreateLogger(new ReceiptLoggerDto
            {
                PrintRequestTime = DateTime.Now,
                DeviceIdentity = deviceIdentity,
                TransactionId = printReceiptDto.TransactionId,
                AdditionalData = printReceiptDto.AdditionalData
            });
            
            var result = ExecuteTransaction(printReceiptDto);
            
            if (result.IsSuccess)
            {
                // On success the printer's document number goes to ParamNum1, and the printer's
                // receipt time serves as both print and confirm time.
                logger.Write(x => x.ParamNum1, result.ReceiptNumber);
                logger.Write(x => x.PrintTime, result.PrintTime);
                logger.Write(x => x.ConfirmTime, result.PrintTime);
                logger.Write(x => x.Status, (short)ReceiptStatus.Correct);
            }
            else
            {
                // On failure only the status is written; the error code stays on the returned
                // result.
                logger.Write(x => x.Status, (short)ReceiptStatus.Error);
            }

            return result;
        }

        public ReportResultDto PrintCashState(ReportDto report)
        {
            Logger.Info("Printing cash state...");
            // X is sent as the non-fiscal transaction type for a cash-state report; CloseDay sends
            // Z through the same path.
            return PrintNonFiscalReport("X", report);
        }

        public ReportResultDto CloseDay(ReportDto report)
        {
            Logger.Info("Closing day...");
            return PrintNonFiscalReport("Z", report);
        }
        
        public ReportResultDto PrintCashIo(ReportDto report, bool isDeposit)
        {
            // The same string serves as the non-fiscal type sent to the printer and as the suffix
            // of a generated transaction number.
            var operationType = isDeposit ? "DEPOSIT" : "WITHDRAW";
            Logger.Info("Printing cash {operationType}...", operationType.ToLower());
            // Withdrawals are sent as negative amounts: a report amount of 50.00 becomes -50.00
            // with the withdrawal description.
            var payment = new EpsonItalyApiClient.Requests.Payment
            {
                Description = isDeposit ? CashDepositDescription : CashWithdrawDescription,
                Amount = isDeposit ? report.Amount : report.Amount * -1
            };
            return PrintNonFiscalReport(operationType, report, payment);
        }

        public bool ConfigurePrinterSalesHeader()
        {
            // Company data is read on each call; the club number is sent as the transaction
            // localization, and the street, postal code and city fill the address.
            var company = _companyProvider.Provide().Outcome;
            Logger.Info("Configuring printer sales header with data: {data}", company);
            
            var request = new ConfigureSalesHeaderRequest
            {
                Config = new Config
                {
                    Company = new Company
                    {
                        Name = company.Name,
                        Country = company.Country,
                        TaxId = company.TaxId
                    },
                    Localization = new Localization
                    {
                        TransactionLocalization = company.ClubNumber,
                        Address = company.Street,
                        ZipCode = company.PostalCode,
                        City = company.City
                    }
                }
            };
            
            // Returns the client's flag directly, and Initialize passes it on as its own result.
            return _apiClient.ConfigureSalesHeader(request);
        }

        /// <summary>
        /// Only cash deposit and withdrawal pass a payment; X and Z reports send none.
        /// </summary>
        private ReportResultDto PrintNonFiscalReport(string nonFiscalTransactionType, ReportDto report, EpsonItalyApiClient.Requests.Payment payment = null)
        {
            var request = new RegisterTransactionRequest
            {
                Transaction = new Transaction
                {
                    SimpleReceipt = new SimpleReceipt
                    {
                        TransactionTerminal = _stationNameProvider.Provide().Outcome,
                        TransactionNumber = report.TransactionId?.ToUpper() 
                                            ?? $"{DateTime.Now:yyyyMMdd-HHmmss}-REPORT-{nonFiscalTransactionType}",
                        NonFiscalTransactionType = nonFiscalTransactionType,
                        OperatorId = report.CashierIdentifier,
                        Footer = new Footer
                        {
                            Text = $"Cassiere: {report.CashierFullName}",
                        }
                    }
                }
            };

            // Without a payment, the Payments list is left unset in the request.
            if (payment != null)
            {
                request.Transaction.SimpleReceipt.Payments = new List<Payment> { payment };
            }
            
            var response = _apiClient.RegisterTransaction(request);
            // ErrorOccurred is true only when the result code is BAD, so a response with no
            // completion or result yields false; the print time falls back to local time.
            return new ReportResultDto
            {
                ErrorOccurred = response.TransactionCompletion?.Result?.ResultCode == "BAD",
                DeviceIdentity = response.TransactionCompletion?.FiscalData?.DeviceSerial,
                PrintTime = response.TransactionCompletion?.SimpleReceiptResult?.DateTime ?? DateTime.Now
            };
        }

        private ReceiptResultDto ExecuteTransaction(PrintReceiptDto printReceiptDto)
        {
            var request = new RegisterTransactionRequest
            {
                Transaction = new Transaction
                {
                    SimpleReceipt = GetReceipt(printReceiptDto)
                }
            };
            
            var response = _apiClient.RegisterTransaction(request);
            // Success needs a result that is present and not BAD, so a response without a
            // completion block counts as a failure here.
            var result = new ReceiptResultDto
            {
                IsSuccess = response.TransactionCompletion?.Result != null && response.TransactionCompletion.Result.ResultCode != "BAD",
                ReceiptNumber = response.TransactionCompletion?.FiscalData?.DocumentNumber ?? null,
                DeviceIdentity = response.TransactionCompletion?.FiscalData?.DeviceSerial ?? null,
                PrintTime = response.TransactionCompletion?.SimpleReceiptResult?.DateTime ?? DateTime.Now
            };

            if (!result.IsSuccess)
            {
                // The API error code is copied only on failure, where
                // CreateErrorCodeFromReceiptResult later picks it up.
                result.ErrorCode = response.TransactionCompletion?.Result?.ErrorCode;
            }
            
            return result;
        }

        /// <summary>
        /// Builds the fiscal receipt body; Total comes from GetPaymentItems' out value and is
        /// formatted with two decimals, so 12.5 is sent as "12.50".
        /// </summary>
        private SimpleReceipt GetReceipt(PrintReceiptDto receiptDto)
        {
            return new()
            {
                DateTime = DateTime.Now,
                TransactionTerminal = _stationNameProvider.Provide().Outcome,
                TransactionNumber = receiptDto.TransactionId.ToUpper(),
                Positions = GetPositionItems(receiptDto.Lines),
                Payments = GetPaymentItems(receiptDto, out var orderAmount),
                Taxes = GetTaxes(receiptDto.Lines),
                Total = orderAmount.ToString("0.00"),
                Customer = CreateCustomer(receiptDto),
                OperatorId = receiptDto.CashierIdentifier,
                Footer = new()
                {
                    Text = $"Cassiere: {receiptDto.CashierFirstName} {receiptDto.CashierLastName}",
                }
            };
        }

        private List<EpsonItalyApiClient.Requests.Position> GetPositionItems(IList<ThermalReceiptLine> receiptLines)
        {
            var result = new List<EpsonItalyApiClient.Requests.Position>();
            // Positions are numbered from 1 in line order and sent as strings.
            var posNumber = 1;
            foreach (var receiptLine in receiptLines)
            {
                // These FluentAssertions checks throw on a null line or on a line with null Taxes,
                // which aborts the whole receipt before anything is sent.
                receiptLine.Should().NotBeNull("Receipt line shouldn't be empty");
                receiptLine.Taxes.Should().NotBeNull("Received purchase items without taxes");
                result.Add(new EpsonItalyApiClient.Requests.Position
                {
                    PositionType = "Pos",
                    Description = receiptLine.Name,
                    TaxGroup = new[] {receiptLine.VatRate},
                    PositionAmount = receiptLine.Amount,
                    Quantity = receiptLine.Quantity,
                    PositionNumber = posNumber.ToString()
                });
                posNumber++;
            }

            return result;
        }

        private Customer CreateCustomer(PrintReceiptDto receiptDto)
        {
            // Company data takes precedence, with Nip sent as the customer number; otherwise only
            // the user's first and last name are sent.
            if (receiptDto.UserCompanyInfo != null)
            {
                return new()
                {
                    Name = receiptDto.UserCompanyInfo.Name,
                    Address = receiptDto.UserCompanyInfo.DepartmentAddress,
                    Address2 = receiptDto.UserCompanyInfo.BillingAddress,
                    CustomerNumber = receiptDto.UserCompanyInfo.Nip
                };
            }

            return new()
            {
                Name = receiptDto.UserFirstName,
                LastName = receiptDto.UserLastName
            };
        }

        private List<EpsonItalyApiClient.Requests.Payment> GetPaymentItems(PrintReceiptDto receiptDto, out decimal totalAmountPaid)
        {
            var result = new List<EpsonItalyApiClient.Requests.Payment>();
            
            // Methods are mapped to their printer descriptions first, so methods that share a
            // description (unknown ones fall back to "Cash") are merged when grouped below.
            var payments = receiptDto.PaymentMethods
                .Select(x => new
                {
                    x.Value,
                    PaymentMethod = GetPaymentMethodDescription(x.PaymentMethod)
                })
                .ToList();

            // A single cash payment prefers TotalCashPaid over its value: with a value of 18.00
            // and TotalCashPaid 20.00, both the payment and the receipt total become 20.00.
            if (payments.Count == 1 && (payments[0].PaymentMethod == "Cash"))
            {
                result.Add(new()
                {
                    Description = payments[0].PaymentMethod,
                    Amount = receiptDto.TotalCashPaid ?? payments[0].Value,
                });
                totalAmountPaid = receiptDto.TotalCashPaid ?? payments[0].Value;
            }
            else
            {
                // Otherwise amounts are summed per description: Card 10 + Card 5 + Cash 3 gives
                // Carta 15 and Cash 3, for a total of 18; TotalCashPaid is ignored here.
                foreach (var paymentMethodGroup in payments.GroupBy(x => x.PaymentMethod))
                {
                    var payment = new EpsonItalyApiClient.Requests.Payment
                    {
                        Description = paymentMethodGroup.Key,
                        Amount = paymentMethodGroup.Sum(x => x.Value),
                    };
                    result.Add(payment);
                }
                totalAmountPaid = result.Sum(p => p.Amount);
            }

            return result;
        }

        private List<EpsonItalyApiClient.Requests.Tax> GetTaxes(IList<ThermalReceiptLine> receiptLines)
        {
            // Gives one tax entry per VatRate holding the summed line amounts; the percent is
            // taken from the group's first line, so lines with the same rate need the same
            // VatRateValue.
            return receiptLines
                .GroupBy(x => x.VatRate)
                .Select(vrg => new EpsonItalyApiClient.Requests.Tax
                {
                    Amount = vrg.Sum(r => r.Amount),
                    TaxGroup = vrg.Key,
                    TaxPercent = vrg.First().VatRateValue
                })
                .ToList();
        }

        private string GetPaymentMethodDescription(ThermalPaymentMethod method)
        {
            // The fallback to "Cash" also lets a single payment of an unmatched method take the
            // single-cash branch of GetPaymentItems.
            return method switch
            {
                ThermalPaymentMethod.Cash => "Cash",
                ThermalPaymentMethod.Card => "Carta",
                ThermalPaymentMethod.Bon => "Voucher",
                ThermalPaymentMethod.Check => "Cheque",
                _ => "Cash"
            };
        }
    }
}
