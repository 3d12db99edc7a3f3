/*
 * Prints a member card by filling a report template with club and user data and sending it to a
 * chosen system printer. PrintCard first picks the printer through ChosePrinter. It then fills a
 * missing photo from the avatar provider and a missing barcode from the user number. Next it
 * resolves the template path, binds the two data sources and hands the report to the print
 * manager. Every failure after printer selection is logged and returned as Error instead of
 * thrown.
 */
using BarcodeStandard;
using SkiaSharp;
using System.IO;
using System.Linq;
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.RdlcPrinting;
using DeviceIntegrator.Infrastructure.PosCommunication;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.Wrappers;
using Quaratro.Common.Devices;
using NLog;
using Type = BarcodeStandard.Type;

namespace DeviceIntegrator.Devices.Zebra
{
    [Device(DeviceKind.CardPrinter, "ZebraPrinter", "Zebra", typeof(ICardPrinterSettings))]
    public class ZebraPrinter : ICardPrinter
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly ICardPrinterSettings _cardPrinterSettings;
        private readonly ISystemPrinterProvider _systemPrinterProvider;
        private readonly IRdlcFileManager _rdlcFileManager;
        private readonly IClubMemberAvatarProvider _avatarProvider;
        private readonly IRdlcPrintManager _rdlcPrintManager;

        public ZebraPrinter(IRdlcFileManager rdlcFileManager,
                            IClubMemberAvatarProvider avatarProvider,
                            ICardPrinterSettings cardPrinterSettings,
                            ISystemPrinterProvider systemPrinterProvider,
                            IRdlcPrintManager rdlcPrintManager)
        {
            _rdlcFileManager = rdlcFileManager;
            _avatarProvider = avatarProvider;
            _cardPrinterSettings = cardPrinterSettings;
            _systemPrinterProvider = systemPrinterProvider;
            _rdlcPrintManager = rdlcPrintManager;
        }

        public bool Initialize()
        {
            return true;
        }

        /// <summary>
        /// Returns PrinterNotSelected before touching user data when no printer is found; a null
        /// user fails only inside the try and so comes back as Error.
        /// </summary>
        public PrintCardStatus PrintCard(CardClub club, CardUser user)
        {
            string chosenPrinter = ChosePrinter();
            if (string.IsNullOrWhiteSpace(chosenPrinter))
            {
                Logger.Warn("Card printer name not configured.");
                return PrintCardStatus.PrinterNotSelected;
            }
            
            Logger.Info("Selected card printer: {0}", chosenPrinter);
            try
            {
                if (user.Image == null || user.Image.Length == 0)
                {
                    var result = _avatarProvider.Provide(new ClubMemberAvatarRequest(user.Id));
                    if (result.IsValid && result.HasValue)
                        user.Image = result.Outcome.Decode();
                }


                // A null from GenerateBarcode leaves Barcode null, and printing continues.
                if (user.Barcode == null ||user.Barcode.Length == 0)
                {
                    user.Barcode = GenerateBarcode(user.UserNumber);
                }

                string templateName = _cardPrinterSettings.CardTemplate;
                // The extension check is case-sensitive: "Standard" becomes "Standard.rdlc", while
                // "Standard.RDLC" gets a second extension.
                if (!templateName.EndsWith(".rdlc"))
                    templateName += ".rdlc";

                // Scopes the log entries written during printing to the template name.
                using (LoggingManager.SetActionScope("Print::" + templateName))
                {
                    string path = _rdlcFileManager.GetRdlcFileFullPath(templateName);
                    ReportInfo rdlcFile = new ReportInfo{Path = path};
                    rdlcFile.DataSources.Add("CardClub", new ReportBinding(club));
                    rdlcFile.DataSources.Add("CardUser", new ReportBinding(user));
                    // The file check comes after the data sources are bound; a missing file
                    // throws, and the catch below reports it as Error.
                    if (!File.Exists(rdlcFile.Path))
                        throw new FileNotFoundException("Rdlc file not found!", rdlcFile.Path);
                    _rdlcPrintManager.Print(chosenPrinter, rdlcFile, PageSetup.CardConfig, 1);
                }

                return PrintCardStatus.OK;
            }
            catch (System.Exception e)
            {
                Logger.Error(e, "Failed to print card");
                return PrintCardStatus.Error;
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Prefers an installed printer whose name equals the configured one exactly. Otherwise it
        /// falls back to PrintFolderPrinterSettings when that is marked default and valid, and
        /// returns null or empty when neither applies.
        /// </summary>
        private string ChosePrinter()
        {

            string chosenPrinter = _systemPrinterProvider.TryGetAllInstalledPrintersOrDefault().FirstOrDefault(x => x.Equals(_cardPrinterSettings.CardPrinterName));
            if (!string.IsNullOrWhiteSpace(chosenPrinter))
                return chosenPrinter;

            var printerSettings = new PrintFolderPrinterSettings();

            if (printerSettings.IsDefaultPrinter && printerSettings.IsValid)
            {
                chosenPrinter = printerSettings.PrinterName;
            }

            return chosenPrinter;
        }

        /// <summary>
        /// Wraps Utils.GenerateBarcode so that an encoding error is logged and yields null instead
        /// of aborting the print.
        /// </summary>
        private byte[] GenerateBarcode(string userNumber)
        {
            try
            {
                return Utils.GenerateBarcode(userNumber);
            }
            catch (System.Exception e)
            {
                Logger.Error(e, e.Message);
                return null;
            }
        }
    }
}
