/*
 * Exposes the TCP/IP terminal as a transaction terminal device and adds report output around the
 * base transaction flow. ExecuteTransaction runs the transaction through the base class and then
 * prints a non-fiscal confirmation to PDF. The end-day report is printed when the executor raises
 * EndDayReportPrepared, and may then be e-mailed over SMTP; Initialize subscribes to that event
 * and Dispose unsubscribes. Errors inside the two print methods are logged rather than thrown.
 */
using NLog;

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mail;

using Quaratro.Common.Devices;
using DeviceIntegrator.Devices.RdlcPrinting;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Dto;
using DeviceIntegrator.Devices.TransactionTerminal.Printing;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Mcx
{
    [Device(DeviceKind.TransactionTerminal, "McxTerminalIpProvider",
        "MCX TCP/IP transaction terminal",
        typeof(IBaseTransactionTerminalSettings), typeof(IMcxTerminalSettings))]
    public class McxTerminalIpProvider
        : TransactionTerminal<IMcxTransactionExecutor, VirtualDailySettlementProvider>
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IMcxTerminalSettings _mcxTerminalSettings;
        private readonly IMcxSmtpSettings _mcxSmtpSettings;
        private readonly IMcxEmailSettings _mcxEmailSettings;
        /// <summary>
        /// Used for both the confirmation and the end-day printouts. It is configured once in the
        /// constructor with the printer name from the settings and the MCX archive directory.
        /// </summary>
        private readonly TerminalRdlcPrintHelper _terminalRdlcPrinter;

        private class EndDayReportMailSetting
        {
            public EndDayReportMailSetting(string key, string defaultValue, string displayName)
            {
                Key = key;
                DefaultValue = defaultValue;
                DisplayName = displayName;
            }

            public string Key { get; private set; }
            public string DefaultValue { get; private set; }
            public string DisplayName { get; private set; }
        }

        public McxTerminalIpProvider(
            IBaseTransactionTerminalSettings terminalSettings,
            IMcxTerminalSettings mcxTerminalSettings, IMcxSmtpSettings mcxSmtpSettings, IMcxEmailSettings mcxEmailSettings,
            IRdlcFileManager rdlcFileManager, IMcxTransactionExecutor transactionExecutor, IRdlcPrintManager rdlcPrintManager)
            : base(terminalSettings, transactionExecutor)
        {
            _mcxTerminalSettings = mcxTerminalSettings;
            _mcxSmtpSettings = mcxSmtpSettings;
            _mcxEmailSettings = mcxEmailSettings;

            _terminalRdlcPrinter = new TerminalRdlcPrintHelper(
                new TerminalPrintHelper.ConfigurationDto
                {
                    PrinterName = _mcxTerminalSettings.PrinterName,
                    ArchiveDirectoryName = "MCX archive"
                },
                rdlcFileManager, rdlcPrintManager
            );
        }

        public override ITransactionResult ExecuteTransaction(TransactionDto transactionDto)
        {
            // The cast assumes the executor returns a TransactionResultDto; any other result type
            // throws InvalidCastException here.
            var transactionResult = (TransactionResultDto) base.ExecuteTransaction(transactionDto);

            // Every outcome except a user interruption gets a confirmation, declines and errors
            // included. GetTerminalInformation sits outside the print method's try block, so an
            // exception from it reaches the caller after the transaction has run.
            if (transactionResult.TransactionResultCode != Enums.TransactionResultCode.TransactionInterruptedByUser)
            {
                var terminalInfo = TransactionExecutor.GetTerminalInformation();
                PrintNonFiscalConfirmationRdlc(terminalInfo, transactionResult, transactionDto);
            }

            return transactionResult;
        }

        public override bool Initialize()
        {
            // Each Initialize adds one more handler, so Initialize and Dispose must be paired;
            // otherwise the report prints once for each extra subscription.
            TransactionExecutor.EndDayReportPrepared += McxEndDayReportPrepared;

            return base.Initialize();
        }

        public override void Dispose()
        {
            TransactionExecutor.EndDayReportPrepared -= McxEndDayReportPrepared;

            base.Dispose();
        }

        private void McxEndDayReportPrepared(object sender, EndDayReportPreparedEventArgs e)
        {
            Logger.Debug("Printing the end day report");
            PrintEndDayReportRdlc(e.TerminalInfo, e.TransactionsList, e.BatchSummary);
        }

        private void PrintNonFiscalConfirmationRdlc(TerminalInformation info, TransactionResultDto result, TransactionDto transactionDto)
        {
            try
            {
                // Each binding is named after its dictionary key. The three data sets are the
                // terminal info, the result, and a flattened view of the request.
                var dataSources = new Dictionary<string, ReportBinding>
                {
                    { "TerminalInformationDataSet", new ReportBinding(info, "TerminalInformationDataSet") },
                    { "TransactionResultDataSet", new ReportBinding(result, "TransactionResultDataSet") },
                    { "TransactionRequestDataSet", new ReportBinding(new TransactionRequestDataSet(transactionDto), "TransactionRequestDataSet") }
                };

                TerminalRdlcPrintHelper.PrintDto printDto = new() { DataSources = dataSources };
                
                var reportInfo = _terminalRdlcPrinter.PrintNonFiscalConfirmationRdlc(printDto);

                // The file name depends only on the transaction number, e.g. transaction 1234
                // gives Confirmation_1234.pdf, so a repeated number reuses the same name.
                var reportPath = $"Confirmation_{result.TransactionNumber}.pdf";

                Logger.Debug("Printing the non fiscal confirmation to file {0}", reportPath);
                _terminalRdlcPrinter.PrintToFile(reportInfo, reportPath);
            }
            catch (Exception e)
            {
                // Swallowing the exception keeps a print failure from turning a completed
                // transaction into an error.
                Logger.Error(e, "{0}.PrintNonFiscalConfirmationRdlc:: {1}", ImplementationName, e.Message);
            }
        }

        private void PrintEndDayReportRdlc(TerminalInformation terminalInfo, List<TransactionResultDto> transactionsList, BatchResult batchSummary)
        {
            try
            {
                var dataSources = new Dictionary<string, ReportBinding>
                {
                    { "TerminalInformationDataSet", new ReportBinding(terminalInfo, "TerminalInformationDataSet") },
                    { "TransactionResultDataSet", new ReportBinding(transactionsList, "TransactionResultDataSet") },
                    { "BatchResultDataSet", new ReportBinding(batchSummary, "BatchResultDataSet") }
                };

                var printDto = new TerminalRdlcPrintHelper.PrintDto
                {
                    DataSources = dataSources,
                    AfterPrintExtensions = { memoryStream =>
                    {
                        if (!_mcxTerminalSettings.SendEndDayReport)
                        {
                            return;
                        }

                        SendEndDayReport(memoryStream);
                    } }
                };

                var reportInfo = _terminalRdlcPrinter.PrintEndDayReportRdlc(printDto);

                // The name uses local time to the second, so two reports made within the same
                // second get the same file name.
                var reportName = $"DailyReport_{DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss")}.pdf";

                Logger.Debug("Printing the end day report to file {0}", reportName);
                _terminalRdlcPrinter.PrintToFile(reportInfo, reportName);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception occurred on printing the end day report");
            }
        }

        /// <summary>
        /// Flattens the optional Description and UserNumber of the request to plain strings, null
        /// when absent, so the report can bind them.
        /// </summary>
        private class TransactionRequestDataSet
        {
            public TransactionRequestDataSet(TransactionDto transactionDto)
            {
                Amount = transactionDto.Amount;
                Description = transactionDto.Description.HasValue ? transactionDto.Description.Value : null;
                UserNumber = transactionDto.UserNumber.HasValue ? transactionDto.UserNumber.Value : null;
            }

            public decimal Amount { get; }
            public string Description { get; }
            public string UserNumber { get; }
        }

        private void SendEndDayReport(Stream attachmentStream)
        {
            // Both using declarations dispose at method end. Disposing the message also disposes
            // its attachment, and with it the report stream passed in.
            using var smtpClient = CreateSmtpClient();
            using var mailMessage = CreateMailMessage();
            var fileName = $"MCX Ingenico daily report {DateTime.Now.ToString("yyyy_MM_dd")}.pdf";

            Logger.Debug("Adding the attachment to send {0}", fileName);
            // The client, message and attachment are created outside the try block, so failures
            // there are not caught by this method.
            mailMessage.Attachments.Add(new Attachment(attachmentStream, fileName));

            try
            {
                var toEmail = _mcxTerminalSettings.ToEmail;
                // The recipient address doubles as its display name. A malformed address throws
                // here and is logged by the catch below.
                mailMessage.To.Add(new MailAddress(toEmail, toEmail, System.Text.Encoding.UTF8));
                mailMessage.From = new MailAddress(_mcxEmailSettings.FromEmail, _mcxEmailSettings.FromName);

                smtpClient.Send(mailMessage);
                mailMessage.Dispose();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception occurred when sending the end day report via e-mail.");
            }
        }

        /// <summary>
        /// SSL is always on, and only the configured user and password are sent, never the
        /// process's default credentials.
        /// </summary>
        private SmtpClient CreateSmtpClient() => new()
        {
            Host = _mcxSmtpSettings.Host,
            Port = _mcxSmtpSettings.Port,
            EnableSsl = true,
            UseDefaultCredentials = false,
            Credentials = new NetworkCredential(_mcxSmtpSettings.User, _mcxSmtpSettings.Password)
        };

        private MailMessage CreateMailMessage() => new()
        {
            Subject = $"{_mcxTerminalSettings.MessageSubject} {DateTime.Now.ToShortDateString()}",
            Body = _mcxTerminalSettings.MessageBody,
            IsBodyHtml = false,
            HeadersEncoding = System.Text.Encoding.UTF8,
            SubjectEncoding = System.Text.Encoding.UTF8,
            BodyEncoding = System.Text.Encoding.UTF8
        };
    }
}
