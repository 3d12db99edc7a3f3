/*
 * Prints a booking ticket through an RDLC report. It picks a printer, rejects tickets without an
 * event, and maps the DTO into a TicketInfo with barcode and QR images. It then checks that
 * Ticket.rdlc exists and hands the report to the print manager. Results come back as
 * PrintTicketStatus values, and errors after the booking check are logged and returned as Error
 * rather than thrown.
 */
using System;
using System.IO.Abstractions;
using System.Linq;
using DeviceIntegrator.Devices.RdlcPrinting;
using DeviceIntegrator.Devices.TicketPrinter.Dto;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.Wrappers;
using Quaratro.Common.Devices;
using Quaratro.Common.Logs;
using NLog;

namespace DeviceIntegrator.Devices.TicketPrinter.Epson
{
    [Device(DeviceKind.TicketPrinter, "EpsonTicketPrinter", "EpsonTicketPrinter", typeof(ITicketPrinterSettings))]
    public class EpsonTicketPrinter : DeviceIntegrator.Devices.TicketPrinter.TicketPrinter
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IRdlcPrintManager _rdlcPrintManager;
        private readonly IRdlcFileManager _rdlcFileManager;
        private readonly IFileSystem _fileSystem;
        private readonly ISystemPrinterProvider _systemPrinterProvider;
        private const string TicketRdlcFileName = "Ticket.rdlc";

        public EpsonTicketPrinter(ITicketPrinterSettings ticketPrinterSettings, 
            IRdlcFileManager rdlcFileManager, 
            IFileSystem fileSystem, 
            ISystemPrinterProvider systemPrinterProvider, IRdlcPrintManager rdlcPrintManager) : base(ticketPrinterSettings)
        {
            _rdlcPrintManager = rdlcPrintManager;
            _rdlcFileManager = rdlcFileManager;
            _fileSystem = fileSystem;
            _systemPrinterProvider = systemPrinterProvider;
        }

        /// <summary>
        /// The printer is chosen first, so a missing printer is reported as PrinterNotSelected even
        /// for a ticket without a booking.
        /// </summary>
        public override PrintTicketStatus PrintTicket(TicketDto ticketDto)
        {
            using (LoggingManager.SetActionScope("Print::Ticket.rdlc"))
            {
                Logger.Debug("EpsonTicketPrinter.PrintTicket ENTER");
                var displayName = ChosePrinter();
                if (string.IsNullOrWhiteSpace(displayName))
                {
                    Logger.Warn("EpsonTicketPrinter.PrintTicket PRINTER NOT SELECTED");
                    return PrintTicketStatus.PrinterNotSelected;
                }

                // IsBooking is false when EventName is blank, so a ticket without an event returns
                // Error and nothing is printed.
                if (!ticketDto.IsBooking)
                {
                    Logger.Warn("EpsonTicketPrinter.PrintTicket CANNOT CREATE TICKET - NO BOOKING HAS BEEN MADE");
                    return PrintTicketStatus.Error;
                }

                try
                {
                    Logger.Debug("EpsonTicketPrinter.PrintTicket CREATE TICKET INFO");
                    TicketInfo ticketInfo = CreateTicketInfo(ticketDto);
                    if (ticketDto.QrCode != null)
                    {
                        // The QR value arrives as Base64 text. Malformed Base64 throws
                        // FormatException, which the catch below turns into Error.
                        ticketInfo.QRCode = Convert.FromBase64String(ticketDto.QrCode.QrCodeBase64);
                    }
                    Logger.Debug("EpsonTicketPrinter.PrintTicket GET REPORT FILE");

                    var reportInfo = new ReportInfo();

                    // The data source key on the next line must equal the ReportDataSource name
                    // declared on TicketInfo.
                    reportInfo.Path = _rdlcFileManager.GetRdlcFileFullPath(TicketRdlcFileName);
                    reportInfo.DataSources.Add("TicketData", new ReportBinding(ticketInfo));

                    // A missing report file throws into the catch below, so it surfaces as Error
                    // and the path is logged.
                    if (!_fileSystem.File.Exists(reportInfo.Path))
                    {
                        throw new System.IO.FileNotFoundException("EpsonTicketPrinter.PrintTicket::Rdlc file not found!", reportInfo.Path);
                    }

                    Logger.Debug("EpsonTicketPrinter.PrintTicket PRINT");
                    // Prints with the receipt page setup on the chosen printer.
                    _rdlcPrintManager.Print(displayName, reportInfo, PageSetup.ReceiptConfig);
                    return PrintTicketStatus.OK;
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Failed to print ticket");
                    return PrintTicketStatus.Error;
                }
            }
        }

        /// <summary>
        /// There is no device handle to open, so the printer always reports ready.
        /// </summary>
        public override bool Initialize()
        {
            return true;
        }

        public override void Dispose()
        {
        }

        /// <summary>
        /// Returns the first installed printer whose name contains the configured name; for
        /// example, "Front" matches "Front Desk Printer". If none matches, it falls back to the
        /// system default printer when that is valid. Otherwise it returns a null or blank name,
        /// which PrintTicket reports as PrinterNotSelected.
        /// </summary>
        private string ChosePrinter()
        {
            var configuredPrinterName = _ticketPrinterSettings.TicketPrinterName;
            var displayName = _systemPrinterProvider.TryGetAllInstalledPrintersOrDefault().FirstOrDefault(x => x.Contains(configuredPrinterName));
            if (!string.IsNullOrWhiteSpace(displayName))
            {
                return displayName;
            }
            // A freshly constructed PrintFolderPrinterSettings points at the default printer.
            var defaultPrinterSettings = new PrintFolderPrinterSettings();
            if (defaultPrinterSettings.IsDefaultPrinter && defaultPrinterSettings.IsValid)
            {
                displayName = defaultPrinterSettings.PrinterName;
            }
            return displayName;
        }

        /// <summary>
        /// Copies the DTO fields one to one. If barcode generation fails, the error is logged and
        /// an empty image is used instead of failing the ticket. QRCode is left for PrintTicket to
        /// fill.
        /// </summary>
        private TicketInfo CreateTicketInfo(TicketDto dto)
        {
            byte[] userNumberBarcode;
            try
            {
                userNumberBarcode = Utils.GenerateBarcode(dto.UserNumber);
            }
            catch (Exception e)
            {
                Logger.Error(e, "EpsonTicketPrinter.CreateTicketInfo:: Can't create barcode from user's number {0}", dto.UserNumber);
                userNumberBarcode = new byte[0];
            }

            return new TicketInfo
            {
                ClubZone = dto.ClubZone,
                EventName = dto.EventName,
                Logo = dto.Logo,
                Number = dto.Number,
                StartDate = dto.StartDate,
                User = dto.User,
                UserNumber = dto.UserNumber,
                Employee = dto.Employee,
                UserNumberBarcode = userNumberBarcode,
            };
        }
    }
}
