/*
 * Gives connected SignalR clients one hub for driving the station's devices, reading and saving
 * configuration, and relaying payment-terminal progress. Most public methods open a named log
 * scope and then reach a device in one of two ways. Some ask the device factory for the device
 * currently selected in the selected-device settings; others await a facade. The hub answers the
 * caller with a client event whose payload carries Status and, on failure, FailureReason. Direct
 * device calls run inside Task.Factory.StartNew and map exception types to error codes, while
 * facade calls forward the DeviceException message. Payment calls subscribe to the terminal
 * facade's status event only for the length of one call. The connection hooks keep the session
 * helper informed, and Dispose releases the receipt-printer and transaction-terminal facades.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices;
using DeviceIntegrator.Devices.AccessServer;
using DeviceIntegrator.Devices.Backlight;
using DeviceIntegrator.Devices.Biometric;
using DeviceIntegrator.Devices.CardReader;
using DeviceIntegrator.Devices.CardReader.Gantner;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter;
using DeviceIntegrator.Devices.CardReader.PocketKey;
using DeviceIntegrator.Devices.CardReader.Unicard;
using DeviceIntegrator.Devices.CardSupplier;
using DeviceIntegrator.Devices.DocumentScanner;
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Devices.FiscalizationControl.CleanCash;
using DeviceIntegrator.Devices.Lockers;
using DeviceIntegrator.Devices.ReceiptPrinter;
using DeviceIntegrator.Devices.ReceiptPrinter.Chd;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Devices.SignatureReader;
using DeviceIntegrator.Devices.SignatureReader.Dto;
using DeviceIntegrator.Devices.SignatureReader.Wacom;
using DeviceIntegrator.Devices.TicketPrinter;
using DeviceIntegrator.Devices.TicketPrinter.Dto;
using DeviceIntegrator.Devices.TransactionTerminal;
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;
using DeviceIntegrator.Devices.Zebra;
using DeviceIntegrator.Infrastructure;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.Configuration.DeviceConfiguration;
using DeviceIntegrator.Infrastructure.Devices;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.LocalDB;
using DeviceIntegrator.Infrastructure.LocalDB.Structure;
using DeviceIntegrator.Infrastructure.Update;
using DeviceIntegrator.Infrastructure.Wrappers;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;
using NLog;
using SignalRHost.Base;
using SignalRHost.Configuration;
using SignalRHost.Configuration.Request;
using SignalRHost.Dto;
using SignalRHost.FingerprintScanner.Facade;
using SignalRHost.KeyboardReader.Facade;
using SignalRHost.KeyboardReader.Handlers;
using SignalRHost.ReceiptPrinter;
using SignalRHost.ReceiptPrinter.Facade;
using SignalRHost.TransactionTerminal.Facade;

namespace SignalRHost
{
    /// <summary>
    /// Every field holds an injected service and no other state is kept, so anything that must
    /// outlive a call lives in those services. Clients.Caller and Context always refer to the
    /// connection whose hub call is being handled. Failure payloads pair Status false with a
    /// FailureReason built either by ErrorCodes, from a prefix naming the device area and an error
    /// kind, or from a DeviceException message.
    /// </summary>
    public class NotificationHub : Hub
    {
        /// <summary>
        /// Static NLog logger named after this class and shared by every hub instance; the calls
        /// below write through it inside the log scope each method opens.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Receives OnClientConnected from OnConnectedAsync and OnReconnected, and
        /// OnClientDisconnected from OnDisconnectedAsync. Connects and reconnects from the magnetic
        /// card utility client are not reported to it, but that client's disconnects are.
        /// </summary>
        private readonly IClientSessionHelper _sessionHelper;

        /// <summary>
        /// Serves every receipt-printer and fiscal call from DoGetReceiptInfo through
        /// DoPrintFiscalState, and is disposed in Dispose.
        /// </summary>
        private readonly IReceiptPrinterFacade _receiptPrinterFacade;
        /// <summary>
        /// Used only by DoGetFingerprint.
        /// </summary>
        private readonly IFingerprintScannerFacade _fingerprintScannerFacade;

        /// <summary>
        /// Serves saving and reading configuration, the device-selection check and application
        /// restart.
        /// </summary>
        private readonly IConfigurationFacade _configurationFacade;

        /// <summary>
        /// Serves refunds, card payments, pre-settlement and transaction status notifications, and
        /// raises the TerminalStatusChanged event that some of those calls subscribe to while they
        /// run. It is disposed in Dispose alongside the receipt-printer facade.
        /// </summary>
        private readonly ITransactionTerminalHubFacade _transactionTerminalFacade;

        /// <summary>
        /// Consulted only by DoAcceptDiUpdate, which asks whether an update can be downloaded and
        /// whether one is available.
        /// </summary>
        private readonly IUpdateExecutor _updateExecutor;

        /// <summary>
        /// Read by OnReconnected and GetApplicationContext, which send its Company, ClubNumber,
        /// EndpointId and Version under the short keys i, p, e and v.
        /// </summary>
        private readonly IStationContextProvider _stationContextProvider;

        /// <summary>
        /// Works together with _selectedDevicesSettings. Each direct device call passes the name of
        /// the selected device of the needed kind to Create&lt;T&gt;, and a null result is treated
        /// as a device that is not connected.
        /// </summary>
        private readonly IDeviceFactory _deviceFactory;
        /// <summary>
        /// Holds the selected device name per device kind, such as card reader, card printer,
        /// locker manager or signature reader; DoGetDevicesConfiguration also reads it as a
        /// dictionary.
        /// </summary>
        private readonly ISelectedDevicesSettings _selectedDevicesSettings;

        /// <summary>
        /// Read only by DoDownloadConfiguration, which sends its device configurations back as an
        /// array.
        /// </summary>
        private readonly IConfigurationCache _configurationCache;
        /// <summary>
        /// Gives the list of installed system printers to DoGetDevicesConfiguration and
        /// DoGetAvailablePrinters.
        /// </summary>
        private readonly ISystemPrinterProvider _systemPrinterProvider;

        /// <summary>
        /// Source of the locally stored operations that DoGetOperationsList filters and returns.
        /// </summary>
        private readonly IRepository<Operation> _operationRepository;

        /// <summary>
        /// Serves the three magnetic card utility calls: reading its configuration and passing on
        /// scanned cards and barcodes.
        /// </summary>
        private readonly IMagneticCardUtilityHubFacade _magneticCardUtilityHubFacade;

        /// <summary>
        /// Saves the configuration in the request and answers with sendSaveConfigResult. Any
        /// exception from saving is reported with the generic SignalR prefix and the Unknown code,
        /// and is not logged in this method.
        /// </summary>
        public async Task DoSaveConfig(ConfigurationRequest request)
        {
            using (LoggingManager.SetLogFileScope(LogFile.Configuration, "SaveConfig"))
            {
                try
                {
                    await _configurationFacade.SaveConfiguration(request);
                    // Status true is sent only after SaveConfiguration has completed without
                    // throwing, so the client can rely on the save having finished.
                    await Clients.Caller.SendAsync("sendSaveConfigResult", new { Status = true });
                }
                catch (Exception)
                {
                    // The failure payload is wrapped in a one-element object array, so here the
                    // client receives an array holding the status object, while on success it
                    // receives the bare object.
                    await Clients.Caller.SendAsync("sendSaveConfigResult",
                        new object[]
                        {
                            new
                            {
                                Status = false,
                                FailureReason =
                                    $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.SignalR, ErrorCodeEnum.Unknown)}",
                            }
                        });
                }
            }
        }

        /// <summary>
        /// Sends everything a configuration screen needs in one sendGetDevicesConfigurationResult
        /// message: the manual settings of all devices, the devices grouped by kind with their
        /// selection flag, the installed system printers and the member names of five option enums.
        /// Any exception is replaced by the generic SignalR Unknown code and is not logged.
        /// </summary>
        public async Task DoGetDevicesConfiguration()
        {
            using (LoggingManager.SetLogFileScope(LogFile.Devices, "GetDevicesConfiguration"))
            {
                Logger.Debug($"{nameof(NotificationHub)}.{nameof(DoGetDevicesConfiguration)}");
                try
                {
                    var devicesConfigurations = await _configurationFacade.GetDevicesConfigurationAsync();
                    // The dictionary's values are the selected device names; below, a device
                    // counts as selected when its Name is found among those values, whatever key
                    // it sits under.
                    var selectedDevices = _selectedDevicesSettings.ToDictionary();

                    // Flattens the manual settings of all devices into one array. For example,
                    // device A with settings s1 (manual) and s2 (not manual) and device B with s3
                    // (manual) give [s1, s3]. Settings whose IsManualSetting is false are never
                    // sent to the client.
                    var manualConfig = devicesConfigurations.DevicesConfigurations
                        .SelectMany(x => x.Configuration.Where(z => z.IsManualSetting)).ToArray<DeviceConfig>();

                    // Builds one DeviceAdvancedConfig per device from its kind as a string,
                    // display name, two constant true values, its selection flag, its name and its
                    // manual settings. The configs are then grouped by kind and the groups ordered
                    // by kind name. Example: card readers R1 and R2 plus printer P1, with only R1
                    // selected, give two groups; the card reader group holds R1 flagged selected
                    // and R2 flagged not selected.
                    var devicesConfigs = devicesConfigurations.DevicesConfigurations
                        .Select(x => new DeviceAdvancedConfig(
                            x.Kind.ToString(),
                            x.DisplayName,
                            true,
                            true,
                            selectedDevices.ContainsValue(x.Name),
                            x.Name,
                            x.Configuration.Where(z => z.IsManualSetting).ToArray()))
                        .GroupBy(x => x.DeviceKind)
                        .Select(g => new { DeviceKind = g.Key, DevicesList = g.ToList() })
                        .OrderBy(x => x.DeviceKind)
                        .ToList();

                    // Printers are read inside the try, so an exception here also ends in the
                    // generic failure message rather than escaping the hub call.
                    var systemPrinters = _systemPrinterProvider.TryGetAllInstalledPrintersOrDefault();

                    // The enum lists are sent as plain member names from Enum.GetNames, in
                    // declaration order, so the client works with names and never with numeric
                    // values.
                    await Clients.Caller.SendAsync("sendGetDevicesConfigurationResult",
                        new
                        {
                            Status = true,
                            DevicesConfigs = manualConfig,
                            DeviceListModelCollection = devicesConfigs,
                            SystemPrinters = systemPrinters,
                            UnicardFirmwareCodingModes = Enum.GetNames(typeof(CodingMode)),
                            ChdPrinterProtocols = Enum.GetNames(typeof(CHDProtocol)),
                            BacklightOutputSignals = Enum.GetNames(typeof(BacklightOutput)),
                            CleanCashFlows = Enum.GetNames(typeof(CleanCashFlow)),
                            CardNumberFormats = Enum.GetNames(typeof(CardNumberFormat)),
                        });
                }
                catch (Exception)
                {
                    // Failure carries only the generic SignalR Unknown code; which step threw is
                    // not sent to the client.
                    await Clients.Caller.SendAsync("sendGetDevicesConfigurationResult",
                        new
                        {
                            Status = false,
                            FailureReason =
                                $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.SignalR, ErrorCodeEnum.Unknown)}",
                        });
                }
            }
        }

        /// <summary>
        /// Sends the cached device configurations to the caller as sendDownloadConfigurationResult.
        /// Unlike the neighbouring configuration calls, this one logs the exception before
        /// reporting the generic Unknown code.
        /// </summary>
        public async Task DoDownloadConfiguration()
        {
            using (LoggingManager.SetLogFileScope(LogFile.Configuration, "DownloadConfiguration"))
            {
                Logger.Debug($"{nameof(NotificationHub)}.{nameof(DoDownloadConfiguration)}");
                // Makes the rest of the method run as a continuation, so the hub call returns an
                // incomplete task before the cache is read.
                await Task.Yield();
                try
                {
                    // ToArray runs inside the try, so the cached sequence is enumerated there and
                    // any exception while reading it is caught and reported as failure.
                    await Clients.Caller.SendAsync("sendDownloadConfigurationResult",
                        new
                        {
                            Status = true,
                            Configuration = _configurationCache.GetDevicesConfigs().ToArray()
                        });
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Failed to download configuration.");
                    await Clients.Caller.SendAsync("sendDownloadConfigurationResult",
                        new
                        {
                            Status = false,
                            FailureReason =
                                $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.SignalR, ErrorCodeEnum.Unknown)}",
                        });
                }
            }
        }

        /// <summary>
        /// Returns the installed system printers in sendGetAvailablePrintersResult. It uses the
        /// same provider call as DoGetDevicesConfiguration, so a client can refresh the printer
        /// list without reloading the whole device configuration.
        /// </summary>
        public async Task DoGetAvailablePrinters()
        {
            using (LoggingManager.SetLogFileScope(LogFile.Devices, "GetAvailablePrinters"))
            {
                Logger.Debug($"{nameof(NotificationHub)}.{nameof(DoGetAvailablePrinters)}");
                // Turns the rest of the method into a continuation, as in DoDownloadConfiguration.
                await Task.Yield();
                try
                {
                    var systemPrinters = _systemPrinterProvider.TryGetAllInstalledPrintersOrDefault();
                    await Clients.Caller.SendAsync("sendGetAvailablePrintersResult",
                        new
                        {
                            Status = true,
                            Printers = systemPrinters
                        });
                }
                catch (Exception)
                {
                    await Clients.Caller.SendAsync("sendGetAvailablePrintersResult",
                        new
                        {
                            Status = false,
                            FailureReason =
                                $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.SignalR, ErrorCodeEnum.Unknown)}",
                        });
                }
            }
        }

        /// <summary>
        /// Unlike most hub calls, this one answers through its return value rather than a client
        /// event, and it has no try/catch. An exception from the facade therefore reaches SignalR,
        /// which reports the hub call to the client as failed.
        /// </summary>
        public async Task<List<DeviceSimpleConfig>> DoGetDevices()
        {
            using (LoggingManager.SetLogFileScope(LogFile.Devices, "GetDevices"))
            {
                var devicesConfigurations = await _configurationFacade.GetDevicesConfigurationAsync();

                // IsActive and IsConnected are set to true for every configured device; they are
                // constants and do not come from probing the device.
                List<DeviceSimpleConfig> result = devicesConfigurations.DevicesConfigurations
                    .Select(x => new DeviceSimpleConfig()
                    {
                        Name = x.Name,
                        Kind = x.Kind.ToString(),
                        IsActive = true,
                        IsConnected = true
                    }
                    )
                    .ToList();

                return result;
            }
        }

        /// <summary>
        /// Asks the configuration facade to restart the application. No message is sent on success;
        /// only an exception produces a Status false payload with the generic SignalR Unknown code.
        /// </summary>
        public async Task RestartApplication()
        {
            using (LoggingManager.SetLogFileScope(LogFile.Configuration, nameof(RestartApplication)))
            {
                try
                {
                    await _configurationFacade.RestartApplication();
                }
                catch (Exception)
                {
                    await Clients.Caller.SendAsync("sendGetAvailablePrintersResult",
                        new
                        {
                            Status = false,
                            FailureReason =
                                $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.SignalR, ErrorCodeEnum.Unknown)}",
                        });
                }
            }
        }

        /// <summary>
        /// Returns the facade's answer to the caller as the hub call result. request.Device is read
        /// to build the log scope name before anything else runs.
        /// </summary>
        public async Task<bool> CheckIfDeviceIsSelected(CheckIfDeviceIsSelectedRequest request)
        {
            using (LoggingManager.SetLogFileScope(LogFile.Devices, $"{nameof(CheckIfDeviceIsSelected)}::{request.Device}"))
            {
                return await _configurationFacade.CheckIfDeviceIsSelected(request);
            }
        }

        /// <summary>
        /// Reads one fingerprint through the fingerprint scanner facade and always answers with
        /// sendGetFingerprintResult. The payload includes the full result DTO, so the client gets
        /// the operation status even when Status is false.
        /// </summary>
        public async Task DoGetFingerprint()
        {
            using (LoggingManager.SetLogFileScope(LogFile.FingerprintScanner, "GetFingerprint"))
            {
                try
                {
                    var fingerprintResult = await _fingerprintScannerFacade.GetFingerprint();
                    // Status and FailureReason both come from the same operation status. For
                    // example, Ok gives Status true and FailureReason null, while any other status
                    // gives Status false and an error code built by CreateFromStatus from that
                    // status.
                    await Clients.Caller.SendAsync("sendGetFingerprintResult",
                        new
                        {
                            Status = fingerprintResult.FingerprintOperationStatus == FingerprintOperationStatus.Ok,
                            FailureReason = fingerprintResult.FingerprintOperationStatus == FingerprintOperationStatus.Ok
                                ? null
                                : $"{ErrorCodes.FingerprintScanner.CreateFromStatus(fingerprintResult.FingerprintOperationStatus)}",
                            Result = fingerprintResult,
                        });
                }
                catch (DeviceException ex)
                {
                    // A DeviceException's own message becomes FailureReason as is, and the result
                    // DTO is replaced by one carrying UndefinedError.
                    Logger.Error(ex, ex.Message);
                    await Clients.Caller.SendAsync("sendGetFingerprintResult",
                        new
                        {
                            Status = false,
                            FailureReason = ex.Message,
                            Result = new FingerprintDto
                            {
                                FingerprintOperationStatus = FingerprintOperationStatus.UndefinedError,
                            }
                        });
                }
                catch (Exception ex)
                {
                    // Any other exception is reported as though the scanner had returned
                    // UndefinedError, with the code CreateFromStatus gives for that status, so the
                    // client sees one error format for every unexpected failure.
                    Logger.Error(ex, ex.Message);
                    await Clients.Caller.SendAsync("sendGetFingerprintResult",
                        new
                        {
                            Status = false,
                            FailureReason =
                                $"{ErrorCodes.FingerprintScanner.CreateFromStatus(FingerprintOperationStatus.UndefinedError)}",
                            Result = new FingerprintDto
                            {
                                FingerprintOperationStatus = FingerprintOperationStatus.UndefinedError,
                            }
                        });
                }
            }
        }

        /// <summary>
        /// Returns the magnetic card utility configuration from the facade as the hub call result;
        /// exceptions are not caught here and reach SignalR.
        /// </summary>
        public async Task<McuConfig> GetMcuConfig()
        {
            using (LoggingManager.SetLogFileScope(LogFile.MagneticCardUtility, "GetConfiguration"))
            {
                Logger.Debug("Getting MagneticCardUtility configuration.");
                return await _magneticCardUtilityHubFacade.GetConfiguration();
            }
        }

        /// <summary>
        /// Wraps the scanned card number in a KeyboardReaderNotification and hands it to the
        /// facade's NotificationReceived. The card number is also part of the log scope name, so
        /// each scan is logged under its own scope. No reply is sent to the caller.
        /// </summary>
        public async Task McuCardScanned(string cardNumber)
        {
            using (LoggingManager.SetLogFileScope(LogFile.MagneticCardUtility, $"CardScanned::{cardNumber}"))
            {
                Logger.Debug("Scanned card data received.");
                await _magneticCardUtilityHubFacade.NotificationReceived(new KeyboardReaderNotification(cardNumber));
            }
        }

        /// <summary>
        /// Same flow as McuCardScanned, but the barcode goes to the facade's BarcodeReceived
        /// instead of NotificationReceived.
        /// </summary>
        public async Task McuBarcodeScanned(string barcode)
        {
            using (LoggingManager.SetLogFileScope(LogFile.MagneticCardUtility, $"BarcodeScanned::{barcode}"))
            {
                Logger.Debug("Scanned barcode received.");
                await _magneticCardUtilityHubFacade.BarcodeReceived(new KeyboardReaderNotification(barcode));
            }
        }

        /// <summary>
        /// Tells magnetic card utility connections apart from other clients by the referer header
        /// of the connection's HTTP request. With no HTTP context the answer is false.
        /// </summary>
        private bool IsMagneticCardUtilityClient()
        {
            var httpContext = Context.GetHttpContext();
            if (httpContext == null)
                return false;

            // StringValues equality matches only a single header value equal to
            // MagneticCardUtility with exact, case-sensitive text. A missing header, any other
            // value or several values give false.
            return httpContext.Request.Headers["referer"].Equals("MagneticCardUtility");
        }

        /// <summary>
        /// Otwieranie/zamykanie bramek
        /// </summary>
        public Task DoManageGate(ManageGateDto manageGateDto)
        {
            // The log scope is built with ?. so a null DTO does not throw before the null check
            // below. A null DTO then gets the AccessServer prefix with the InvalidArgument code.
            using (LoggingManager.SetLogFileScope(LogFile.AccessServer, $"{manageGateDto?.Action}::{manageGateDto?.Gate}"))
            {
                if (manageGateDto == null)
                {
                    Logger.Error($"{nameof(NotificationHub)}.{nameof(DoManageGate)}:: Parametr {nameof(manageGateDto)} jest nullem.");

                    return Clients.Caller.SendAsync("sendManageGateResult",
                        new
                        {
                            Status = false,
                            FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.AccessServer, ErrorCodeEnum.InvalidArgument)}"
                        });
                }
                // The device work runs through Task.Factory.StartNew and that task is what SignalR
                // awaits. The SendAsync calls inside the lambda are not awaited, so the task
                // completes once a send has been started, not once it has been delivered.
                return Task.Factory.StartNew(() =>
                {
                    // Create is called outside the try below, so an exception while creating the
                    // device faults the returned task instead of producing a sendManageGateResult
                    // message.
                    var accessServer = _deviceFactory.Create<IAccessServer>(_selectedDevicesSettings.SelectedAccessServier);
                    if (accessServer == null)
                    {
                        Logger.Error("Access server is not connected.");
                        Clients.Caller.SendAsync("sendManageGateResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.AccessServer, ErrorCodeEnum.DeviceNotConnected)}"
                            });
                        return;
                    }
                    try
                    {
                        // An action not listed here falls to default: no gate call is made, yet
                        // the success message below is still sent with the Action and Gate echoed
                        // back.
                        switch (manageGateDto.Action)
                        {
                            case ManageGateDto.GateAction.OpenShort:
                                {
                                    // A duration of 0 is passed for a short opening; what 0 means
                                    // to the device is up to the access server implementation.
                                    accessServer.OpenGate(manageGateDto.Gate, 0);
                                    break;
                                }
                            case ManageGateDto.GateAction.OpenGroup:
                                {
                                    // Passes 60000 in the same argument that OpenLong fills with
                                    // milliseconds, so by that unit a group opening lasts one
                                    // minute.
                                    accessServer.OpenGate(manageGateDto.Gate, 60000);
                                    break;
                                }
                            case ManageGateDto.GateAction.OpenLong:
                                {
                                    // Computes the milliseconds from now until 05:30 of the next
                                    // day. At 22:00 this is 7.5 hours, 27,000,000 ms. At 00:10 it
                                    // is 29 hours 20 minutes, 105,600,000 ms. The largest value,
                                    // just after midnight, is about 106,200,000 ms.
                                    double untilTime = DateTime.Today
                                        .AddDays(1)
                                        .AddHours(5)
                                        .AddMinutes(30)
                                        .Subtract(DateTime.Now)
                                        .TotalMilliseconds;

                                    // Convert.ToInt32 rounds the double to the nearest whole
                                    // millisecond. The largest possible value, about 106 million,
                                    // is far below int.MaxValue, so the conversion does not
                                    // overflow.
                                    accessServer.OpenGate(manageGateDto.Gate, Convert.ToInt32(untilTime));
                                    break;
                                }
                            case ManageGateDto.GateAction.Close:
                                {
                                    accessServer.CloseGate(manageGateDto.Gate);
                                    break;
                                }
                            default: { break; }
                        }
                        // Echoes Action and Gate in the success payload, so the client can match
                        // the answer to the request it sent.
                        Clients.Caller.SendAsync("sendManageGateResult",
                            new
                            {
                                Status = true,
                                manageGateDto.Action,
                                manageGateDto.Gate
                            });
                    }
                    catch (CommunicationException ex)
                    {
                        // CommunicationException comes from System.ServiceModel and is reported as
                        // DeviceNotAvailable; any other exception is reported as Unknown.
                        Logger.Error(ex, "Failed to manage gate, the device might not be available");
                        Clients.Caller.SendAsync("sendManageGateResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.AccessServer, ErrorCodeEnum.DeviceNotAvailable)}"
                            });
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Failed to manage gate");
                        Clients.Caller.SendAsync("sendManageGateResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.AccessServer, ErrorCodeEnum.Unknown)}"
                            });
                    }
                });
            }
        }

        /// <summary>
        /// Drukowanie karty
        /// </summary>
        public Task DoPrintCard(PrintCardDto printCardDto)
        {
            // The log scope is keyed by card number, or by an empty string when the DTO is null. A
            // null DTO is answered at once with the CardPrinter InvalidArgument code, before any
            // task is started.
            using (LoggingManager.SetLogFileScope(LogFile.CardPrinter, printCardDto?.CardNumber ?? ""))
            {
                if (printCardDto == null)
                {
                    Logger.Error($"{nameof(NotificationHub)}.{nameof(DoPrintCard)}:: Parametr {nameof(printCardDto)} jest nullem.");

                    return Clients.Caller.SendAsync("sendPrintCardResult",
                        new
                        {
                            Status = false,
                            FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardPrinter, ErrorCodeEnum.InvalidArgument)}"
                        });
                }
                // Unlike DoManageGate, the device is created inside the try, so factory exceptions
                // are also turned into sendPrintCardResult messages.
                return Task.Factory.StartNew(() =>
                {
                    try
                    {
                        var cardPrinter = _deviceFactory.Create<ICardPrinter>(_selectedDevicesSettings.SelectedCardPrinter);
                        if (cardPrinter == null)
                        {
                            Logger.Error("Card printer is not connected.");
                            Clients.Caller.SendAsync("sendPrintCardResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardPrinter, ErrorCodeEnum.DeviceNotConnected)}"
                            });
                            return;
                        }
                        else
                        {
                            // Builds the club data printed on the card. ClubName is copied into
                            // both Name and ClubName, so the two always carry the same text.
                            var club = new CardClub
                            {
                                Name = printCardDto.ClubName,
                                ClubName = printCardDto.ClubName,
                                ShortName = printCardDto.ClubShortName,
                                Street = printCardDto.ClubStreet,
                                SecondAddressLine = printCardDto.ClubSecondAddressLine,
                                PostalCode = printCardDto.ClubPostalCode,
                                City = printCardDto.ClubCity,
                                Country = printCardDto.ClubCountry,
                                Phone = printCardDto.ClubPhone,
                                WebsiteUrl = printCardDto.ClubWebsiteUrl,
                                Email = printCardDto.ClubEmail,
                                ClubType = printCardDto.ClubType
                            };
                            // Builds the member data. Each nullable date is passed through
                            // ToLocalTimeNullable before reaching the printer; every other field
                            // is copied unchanged.
                            var user = new CardUser
                            {
                                Id = printCardDto.UserId,
                                FirstName = printCardDto.UserFirstName,
                                LastName = printCardDto.UserLastName,
                                UserNumber = printCardDto.UserNumber,
                                BirthDate = printCardDto.UserBirthDate.ToLocalTimeNullable(),
                                Email = printCardDto.UserEmail,
                                Phone = printCardDto.UserPhone,
                                Street = printCardDto.UserStreet,
                                SecondAddressLine = printCardDto.UserSecondAddressLine,
                                PostalCode = printCardDto.UserPostalCode,
                                City = printCardDto.UserCity,
                                Country = printCardDto.UserCountry,
                                Sex = printCardDto.UserSex,
                                MembershipName = printCardDto.UserMembershipName,
                                PaymentPlanName = printCardDto.UserPaymentPlanName,
                                Image = printCardDto.UserImage,
                                SignUpDate = printCardDto.UserSignUpDate.ToLocalTimeNullable(),
                                IsCorporate = printCardDto.UserIsCorporate,
                                HasTowel = printCardDto.UserHasTowel,
                                ContractStartDate = printCardDto.ContractStartDate.ToLocalTimeNullable(),
                                ContractSignUpDate = printCardDto.ContractSignUpDate.ToLocalTimeNullable(),
                                ContractEndDate = printCardDto.ContractEndDate.ToLocalTimeNullable(),
                                CardNumber = printCardDto.CardNumber
                            };
                            // PrintCard blocks this worker task until it returns; only the
                            // returned status decides which message the caller gets.
                            var printStatus = cardPrinter.PrintCard(club, user);
                            switch (printStatus)
                            {
                                // Error is reported with the generic Unknown code under the
                                // CardPrinter prefix.
                                case PrintCardStatus.Error:
                                    {
                                        Clients.Caller.SendAsync("sendPrintCardResult",
                                            new
                                            {
                                                Status = false,
                                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardPrinter, ErrorCodeEnum.Unknown)}"
                                            });
                                        break;
                                    }
                                // OK is the only print status reported as success.
                                case PrintCardStatus.OK:
                                    {
                                        Clients.Caller.SendAsync("sendPrintCardResult",
                                        new { Status = true });
                                        break;
                                    }
                                // SuccessPrintedCard is reported with Status false and the card
                                // printer code "1", so the client can tell it apart from
                                // OK.
                                case PrintCardStatus.SuccessPrintedCard:
                                    {
                                        Clients.Caller.SendAsync("sendPrintCardResult",
                                            new
                                            {
                                                Status = false,
                                                FailureReason =
                                                    $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardPrinter, "1")}"
                                            });
                                        break;
                                    }
                                // Any other status sends no sendPrintCardResult at all, so for
                                // such a status the caller receives no answer.
                                default: { break; }
                            }
                        }
                    }
                    catch (IOException ex)
                    {
                        // IOException is reported as DeviceNotAvailable; other exceptions are
                        // reported as Unknown.
                        Logger.Error(ex, "Failed to print card, the device might not be available");
                        Clients.Caller.SendAsync("sendPrintCardResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardPrinter, ErrorCodeEnum.DeviceNotAvailable)}"
                            });
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Failed to print card");
                        Clients.Caller.SendAsync("sendPrintCardResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardPrinter, ErrorCodeEnum.Unknown)}"
                            });
                    }
                });
            }
        }

        /// <summary>
        /// Przywołuje odczytówkę/skaner partnerski i wysyła wywołanie zapisu palucha do klienta
        /// </summary>
        public Task DoSaveFingerprintOnCard()
        {
            // Asks the factory for the selected card reader as a reader that can enrol
            // fingerprints. A null result gets the CardReader DeviceNotConnected code. When
            // EnrollFingerPrint returns normally this method sends nothing itself.
            using (LoggingManager.SetLogFileScope(LogFile.CardReader, "SaveFingerprintOnCard"))
            {
                return Task.Factory.StartNew(() =>
                {
                    try
                    {
                        var pocketKeyReader = _deviceFactory.Create<IPocketKeyReader>(_selectedDevicesSettings.SelectedCardReader);
                        if (pocketKeyReader == null)
                        {
                            Logger.Error("Card reader is not connected.");
                            Clients.Caller.SendAsync("sendSaveFingerprintOnCardResult",
                                new
                                {
                                    Status = false,
                                    FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardReader, ErrorCodeEnum.DeviceNotConnected)}"
                                });
                            return;
                        }
                        else
                        {
                            // Runs on the worker task; any exception from enrolment is caught
                            // below and reported with the CardReader Unknown code.
                            pocketKeyReader.EnrollFingerPrint();
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, ex.Message);
                        Clients.Caller.SendAsync("sendSaveFingerprintOnCardResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardReader, ErrorCodeEnum.Unknown)}"
                            });
                    }
                });
            }
        }

        /// <summary>
        /// Przywołuje odczytówkę/skaner partnerski i wysyła wywołanie dleania palucha z karty do klienta
        /// </summary>
        public Task DoClearFingerprintOnCard()
        {
            // Mirrors DoSaveFingerprintOnCard but calls ClearFingerPrint and answers failures with
            // sendClearFingerprintOnCardResult. When clearing returns normally nothing is sent
            // from here.
            using (LoggingManager.SetLogFileScope(LogFile.CardReader, "ClearFingerprintOnCard"))
            {
                return Task.Factory.StartNew(() =>
                {
                    try
                    {
                        var pocketKeyReader = _deviceFactory.Create<IPocketKeyReader>(_selectedDevicesSettings.SelectedCardReader);
                        if (pocketKeyReader == null)
                        {
                            Logger.Error("Card reader is not connected.");
                            Clients.Caller.SendAsync("sendClearFingerprintOnCardResult",
                                new
                                {
                                    Status = false,
                                    FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardReader, ErrorCodeEnum.DeviceNotConnected)}"
                                });
                            return;
                        }
                        else
                        {
                            pocketKeyReader.ClearFingerPrint();
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, ex.Message);
                        Clients.Caller.SendAsync("sendClearFingerprintOnCardResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardReader, ErrorCodeEnum.Unknown)}"
                            });
                    }
                });
            }
        }

        /// <summary>
        /// Czytanie karty i ostatecznie przesłanie do FA
        /// </summary>
        public Task DoAferCardScan(CardScanResultDto cardScanResultDto)
        {
            // nameof(cardScanResultDto.IsSuccess) is resolved at compile time and the value is
            // read with ?., so building the scope name cannot throw on a null DTO. A null DTO gets
            // the CardReader InvalidArgument code.
            using (LoggingManager.SetLogFileScope(LogFile.CardReader, $"AferCardScan::{nameof(cardScanResultDto.IsSuccess)}={cardScanResultDto?.IsSuccess}"))
            {
                if (cardScanResultDto == null)
                {
                    Logger.Error($"{nameof(NotificationHub)}.{nameof(DoAferCardScan)}:: parametr {nameof(cardScanResultDto)} jest nullem.");

                    return Clients.Caller.SendAsync("sendAferCardScanResult",
                        new
                        {
                            Status = false,
                            FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardReader, ErrorCodeEnum.InvalidArgument)}"
                        });
                }
                return Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // Created inside the try, so failures while opening the reader map to the
                        // error codes below.
                        var cardReader = _deviceFactory.Create<ICardReader>(_selectedDevicesSettings.SelectedCardReader);
                        if (cardReader == null)
                        {
                            Logger.Error("Card reader is not connected.");
                            Clients.Caller.SendAsync("sendAferCardScanResult",
                                new
                                {
                                    Status = false,
                                    FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardReader, ErrorCodeEnum.DeviceNotConnected)}"
                                });
                            return;
                        }
                        else
                        {
                            // Passes the client's IsSuccess flag to the selected card reader. A
                            // normal return sends no message from this method.
                            cardReader.DoOnCardScan(cardScanResultDto.IsSuccess);
                        }
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        // UnauthorizedAccessException, COMException and IOException are all
                        // reported as DeviceNotAvailable; only the catch-all below reports
                        // Unknown.
                        Logger.Error(ex, "Failed to read card, the device might not be available");
                        Clients.Caller.SendAsync("sendAferCardScanResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardReader, ErrorCodeEnum.DeviceNotAvailable)}"
                            });
                    }
                    catch (System.Runtime.InteropServices.COMException ex)
                    {
                        Logger.Error(ex, "Failed to read card, the device might not be available");
                        Clients.Caller.SendAsync("sendAferCardScanResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardReader, ErrorCodeEnum.DeviceNotAvailable)}"
                            });
                    }
                    catch (IOException ex)
                    {
                        Logger.Error(ex, "Failed to read card, the device might not be available");
                        Clients.Caller.SendAsync("sendAferCardScanResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardReader, ErrorCodeEnum.DeviceNotAvailable)}"
                            });
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Failed to read card, error occurred");
                        Clients.Caller.SendAsync("sendAferCardScanResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardReader, ErrorCodeEnum.Unknown)}"
                            });
                    }
                });
            }
        }

        /// <summary>
        /// Reads the locker number stored for a card through the selected card reader and sends it
        /// as TagValue in sendGetLockerNumberResult. A null DTO gets the CardReader InvalidArgument
        /// code before any task starts.
        /// </summary>
        public Task DoGetLockerNumber(GetLockerNumberDto lockerNumberDto)
        {
            using (LoggingManager.SetLogFileScope(LogFile.CardReader, $"GetLockerNumber::{lockerNumberDto?.CardNumber}"))
            {
                if (lockerNumberDto == null)
                {
                    Logger.Error($"{nameof(NotificationHub)}.{nameof(DoGetLockerNumber)}:: parametr {nameof(lockerNumberDto)} jest nullem.");

                    return Clients.Caller.SendAsync("sendGetLockerNumberResult",
                        new
                        {
                            Status = false,
                            FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardReader, ErrorCodeEnum.InvalidArgument)}"
                        });
                }
                return Task.Factory.StartNew(() =>
                {
                    // Created outside the try, so a factory exception faults the task. When no
                    // reader is created, the caller still gets Status true with an empty TagValue.
                    var cardReader = _deviceFactory.Create<ICardReader>(_selectedDevicesSettings.SelectedCardReader);
                    if (cardReader == null)
                    {
                        Clients.Caller.SendAsync("sendGetLockerNumberResult",
                            new { Status = true, TagValue = string.Empty });
                        return;
                    }
                    try
                    {
                        // TagValue stays empty for a reader that implements neither interface
                        // tested below, and the answer is still Status true. The writer interface
                        // is tested first, so a reader implementing both interfaces is read
                        // through the writer path.
                        var tagValue = string.Empty;
                        if (cardReader is IGatNetWriter7000 writer)
                        {
                            tagValue = writer.GetLockerNumber(lockerNumberDto.CardNumber);
                        }
                        else if (cardReader is IGantnerCardReader gantner)
                        {
                            // The second reader type does not read the locker number itself; it
                            // goes through its Channel property.
                            tagValue = gantner.Channel.GetLockerNumber(lockerNumberDto.CardNumber);
                        }

                        Clients.Caller.SendAsync("sendGetLockerNumberResult",
                            new { Status = true, TagValue = tagValue });
                    }
                    catch (System.Net.Sockets.SocketException ex)
                    {
                        // SocketException, UnauthorizedAccessException, COMException and
                        // IOException are all reported as DeviceNotAvailable; any other exception
                        // is reported as Unknown, although its log text also says the device might
                        // not be available.
                        Logger.Error(ex, "Failed to get locker number, the device might not be available");
                        Clients.Caller.SendAsync("sendGetLockerNumberResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardReader, ErrorCodeEnum.DeviceNotAvailable)}"
                            });
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        Logger.Error(ex, "Failed to get locker number, the device might not be available");
                        Clients.Caller.SendAsync("sendGetLockerNumberResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardReader, ErrorCodeEnum.DeviceNotAvailable)}"
                            });
                    }
                    catch (System.Runtime.InteropServices.COMException ex)
                    {
                        Logger.Error(ex, "Failed to get locker number, the device might not be available");
                        Clients.Caller.SendAsync("sendGetLockerNumberResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardReader, ErrorCodeEnum.DeviceNotAvailable)}"
                            });
                    }
                    catch (IOException ex)
                    {
                        Logger.Error(ex, "Failed to get locker number, the device might not be available");
                        Clients.Caller.SendAsync("sendGetLockerNumberResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardReader, ErrorCodeEnum.DeviceNotAvailable)}"
                            });
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Failed to get locker number, the device might not be available");
                        Clients.Caller.SendAsync("sendGetLockerNumberResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardReader, ErrorCodeEnum.Unknown)}"
                            });
                    }
                });
            }
        }

        /// <summary>
        /// Nadpisywanie CardExpirationDate 
        /// </summary>
        public Task DoWriteUserCardDate(WriteUserCardDateDto dto)
        {
            // Writes a card's start and end dates through the selected card reader. A null DTO is
            // logged at Debug level rather than Error and answered with the CardReader
            // InvalidArgument code.
            using (LoggingManager.SetLogFileScope(LogFile.CardReader, $"WriteUserCardDate::{dto?.CardNumber}"))
            {
                if (dto == null)
                {
                    Logger.Debug("Failed to write user card, the card date is empty");
                    return Clients.Caller.SendAsync("sendWriteUserCardDateResult",
                        new
                        {
                            Status = false,
                            FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardReader, ErrorCodeEnum.InvalidArgument)}"
                        });
                }
                return Task.Factory.StartNew(() =>
                {
                    // Create is called before the outer try, so a factory exception faults the
                    // task and no message is sent.
                    ICardReader cardReader = _deviceFactory.Create<ICardReader>(
                        _selectedDevicesSettings.SelectedCardReader);
                    try
                    {
                        // When no reader is created, Status true is sent and nothing is written,
                        // matching how DoGetLockerNumber treats a missing reader.
                        if (cardReader == null)
                        {
                            Clients.Caller.SendAsync("sendWriteUserCardDateResult",
                                new { Status = true });
                            return;
                        }
                        try
                        {
                            // The writer interface is tested first, as in DoGetLockerNumber. A
                            // reader of neither type is also answered with Status true without any
                            // write.
                            if (cardReader is IGatNetWriter7000 writer)
                            {
                                writer.SynchronizeEndDate(dto.CardNumber, dto.StartDate, dto.EndDate);
                            }
                            else if (cardReader is IGantnerCardReader gantner)
                            {
                                gantner.Channel.SynchronizeEndDate(dto.CardNumber, dto.StartDate, dto.EndDate);
                            }

                            Clients.Caller.SendAsync("sendWriteUserCardDateResult",
                                new { Status = true });
                        }
                        catch (System.Net.Sockets.SocketException ex)
                        {
                            // The same four exception types as in DoGetLockerNumber map to
                            // DeviceNotAvailable, and anything else maps to Unknown.
                            Logger.Error(ex, "Failed to write user card, the device might not be available");
                            Clients.Caller.SendAsync("sendWriteUserCardDateResult",
                                new
                                {
                                    Status = false,
                                    FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardReader, ErrorCodeEnum.DeviceNotAvailable)}"
                                });
                        }
                        catch (UnauthorizedAccessException ex)
                        {
                            Logger.Error(ex, "Failed to write user card, the device might not be available");
                            Clients.Caller.SendAsync("sendWriteUserCardDateResult",
                                new
                                {
                                    Status = false,
                                    FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardReader, ErrorCodeEnum.DeviceNotAvailable)}"
                                });
                        }
                        catch (System.Runtime.InteropServices.COMException ex)
                        {
                            Logger.Error(ex, "Failed to write user card, the device might not be available");
                            Clients.Caller.SendAsync("sendWriteUserCardDateResult",
                                new
                                {
                                    Status = false,
                                    FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardReader, ErrorCodeEnum.DeviceNotAvailable)}"
                                });
                        }
                        catch (IOException ex)
                        {
                            Logger.Error(ex, "Failed to write user card, the device might not be available");
                            Clients.Caller.SendAsync("sendWriteUserCardDateResult",
                                new
                                {
                                    Status = false,
                                    FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardReader, ErrorCodeEnum.DeviceNotAvailable)}"
                                });
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex, "Failed to write user card, error occurred.");
                            Clients.Caller.SendAsync("sendWriteUserCardDateResult",
                                new
                                {
                                    Status = false,
                                    FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardReader, ErrorCodeEnum.Unknown)}"
                                });
                        }
                    }
                    catch (Exception ex)
                    {
                        // The outer catch only logs. It catches what escapes the inner handlers,
                        // for example a SendAsync that throws synchronously, and no further
                        // message is sent to the caller.
                        Logger.Error(ex, "Unhandled exception occurred on writting user card");
                    }
                });
            }
        }

        /// <summary>
        /// Usuwanie lockera
        /// </summary>
        public Task DoClearLockerNumber()
        {
            // Clears the stored locker number through the selected card reader and answers with
            // sendClearLockerNumberResult. It takes no card number, so which locker entry is
            // cleared is left entirely to the reader.
            using (LoggingManager.SetLogFileScope(LogFile.CardReader, "ClearLockerNumber"))
            {
                return Task.Factory.StartNew(() =>
                {
                    var cardReader = _deviceFactory.Create<ICardReader>(_selectedDevicesSettings.SelectedCardReader);
                    // As in the other locker-number calls, a missing reader is answered with
                    // Status true and no device call.
                    if (cardReader == null)
                    {
                        Clients.Caller.SendAsync("sendClearLockerNumberResult",
                            new { Status = true });
                        return;
                    }
                    try
                    {
                        // The writer interface is tested first; a reader of neither type gets
                        // Status true without any device call.
                        if (cardReader is IGatNetWriter7000 writer)
                        {
                            writer.ClearLockerNumber();
                        }
                        else if (cardReader is IGantnerCardReader gantner)
                        {
                            gantner.Channel.ClearLockerNumber();
                        }

                        Clients.Caller.SendAsync("sendClearLockerNumberResult",
                            new { Status = true });
                    }
                    catch (System.Net.Sockets.SocketException ex)
                    {
                        // Exception mapping is the same as in DoGetLockerNumber: socket, access,
                        // COM and IO failures give DeviceNotAvailable, and anything else gives
                        // Unknown.
                        Logger.Error(ex, "Failed to clear locker number, the device might not be available");
                        Clients.Caller.SendAsync("sendClearLockerNumberResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardReader, ErrorCodeEnum.DeviceNotAvailable)}"
                            });
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        Logger.Error(ex, "Failed to clear locker number, the device might not be available");
                        Clients.Caller.SendAsync("sendClearLockerNumberResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardReader, ErrorCodeEnum.DeviceNotAvailable)}"
                            });
                    }
                    catch (System.Runtime.InteropServices.COMException ex)
                    {
                        Logger.Error(ex, "Failed to clear locker number, the device might not be available");
                        Clients.Caller.SendAsync("sendClearLockerNumberResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardReader, ErrorCodeEnum.DeviceNotAvailable)}"
                            });
                    }
                    catch (IOException ex)
                    {
                        Logger.Error(ex, "Failed to clear locker number, the device might not be available");
                        Clients.Caller.SendAsync("sendClearLockerNumberResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardReader, ErrorCodeEnum.DeviceNotAvailable)}"
                            });
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Failed to clear locker number, exception occurred");
                        Clients.Caller.SendAsync("sendClearLockerNumberResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardReader, ErrorCodeEnum.Unknown)}"
                            });
                    }
                });
            }
        }

        /// <summary>
        /// Stores the injected services in fields; none are checked for null, so a missing
        /// registration shows up only when a hub method uses that service.
        /// </summary>
        public NotificationHub(IReceiptPrinterFacade receiptPrinterFacade,
                                ITransactionTerminalHubFacade transactionTerminalFacade,
                                IMagneticCardUtilityHubFacade magneticCardUtilityHubFacade,
                                IClientSessionHelper sessionHelper,
                                IStationContextProvider stationContextProvider,
                                IUpdateExecutor updateExecutor,
                                IDeviceFactory deviceFactory,
                                ISelectedDevicesSettings selectedDevicesSettings,
                                IConfigurationCache configurationCache,
                                IConfigurationFacade configurationFacade,
                                IFingerprintScannerFacade fingerprintScannerFacade,
                                ISystemPrinterProvider systemPrinterProvider,
                                IRepository<Operation> operationRepository)
        {
            _stationContextProvider = stationContextProvider;
            _receiptPrinterFacade = receiptPrinterFacade;
            _transactionTerminalFacade = transactionTerminalFacade;
            _magneticCardUtilityHubFacade = magneticCardUtilityHubFacade;
            _sessionHelper = sessionHelper;
            _updateExecutor = updateExecutor;
            _deviceFactory = deviceFactory;
            _selectedDevicesSettings = selectedDevicesSettings;
            _configurationCache = configurationCache;
            _configurationFacade = configurationFacade;
            _fingerprintScannerFacade = fingerprintScannerFacade;
            _systemPrinterProvider = systemPrinterProvider;
            _operationRepository = operationRepository;
        }

        /// <summary>
        /// Runs when this hub instance is disposed. It calls base.Dispose first and then disposes
        /// the receipt-printer facade and the transaction-terminal facade, so neither facade should
        /// be used through this instance afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            using (LoggingManager.SetLogFileScope(LogFile.Connection, nameof(Dispose)))
            {
                base.Dispose(disposing);

                _receiptPrinterFacade.Dispose();
                _transactionTerminalFacade.Dispose();
            }
        }

        /// <summary>
        /// Logs every new connection. Only connections that are not from the magnetic card utility
        /// are registered with the session helper, which OnClientConnected receives by connection
        /// id.
        /// </summary>
        public override Task OnConnectedAsync()
        {
            using (LoggingManager.SetLogFileScope(LogFile.Connection, "OnConnected"))
            {
                if (IsMagneticCardUtilityClient())
                {
                    Logger.Info("Magnetic card utility connected as {0}", Context.ConnectionId);
                }
                else
                {
                    Logger.Info("Connected client {0}", Context.ConnectionId);
                    _sessionHelper.OnClientConnected(Context.ConnectionId);
                }

                // The base OnConnectedAsync task is returned unchanged, so SignalR's own
                // connection handling still runs after the logging and registration above.
                return base.OnConnectedAsync();
            }
        }

        /// <summary>
        /// Unregisters every disconnecting connection, including magnetic card utility connections
        /// that OnConnectedAsync did not register. The exception SignalR passes in goes to the base
        /// method and is not logged here.
        /// </summary>
        public override Task OnDisconnectedAsync(Exception exception)
        {
            using (LoggingManager.SetLogFileScope(LogFile.Connection, "OnDisconnected"))
            {
                Logger.Info("Disconnected - {0}", Context.ConnectionId);

                _sessionHelper.OnClientDisconnected(Context.ConnectionId);

                return base.OnDisconnectedAsync(exception);
            }
        }

        /// <summary>
        /// A plain hub method that clients call themselves; it is not a SignalR lifecycle override.
        /// It registers non-utility connections again in the same way as OnConnectedAsync, then
        /// sends the station context to this connection as diReconnect.
        /// </summary>
        public Task OnReconnected()
        {
            using (LoggingManager.SetLogFileScope(LogFile.Connection, nameof(OnReconnected)))
            {
                if (IsMagneticCardUtilityClient())
                {
                    Logger.Info("Magnetic card utility reconnected as {0}", Context.ConnectionId);
                }
                else
                {
                    Logger.Info("Reconnected client {0}", Context.ConnectionId);
                    _sessionHelper.OnClientConnected(Context.ConnectionId);
                }

                var stationContext = _stationContextProvider.Get();

                // Clients.Client(Context.ConnectionId) addresses the same connection as
                // Clients.Caller. The send is not awaited, and the method returns a completed task
                // straight after starting it.
                Clients
                    .Client(Context.ConnectionId)
                    .SendAsync("diReconnect",
                        new
                        {
                            i = stationContext.Company,
                            p = stationContext.ClubNumber,
                            e = stationContext.EndpointId,
                            v = stationContext.Version
                        });

                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Sends the same four station values under the same keys as OnReconnected, but as
        /// sendApplicationContext and without touching the session helper.
        /// </summary>
        public Task GetApplicationContext()
        {
            using (LoggingManager.SetLogFileScope(LogFile.Configuration, nameof(GetApplicationContext)))
            {
                var stationContext = _stationContextProvider.Get();
                return Clients.Caller.SendAsync("sendApplicationContext",
                    new
                    {
                        i = stationContext.Company,
                        p = stationContext.ClubNumber,
                        e = stationContext.EndpointId,
                        v = stationContext.Version
                    });
            }
        }

        /// <summary>
        /// Writes a message supplied by the client into the log at Info level. A null DTO, or a
        /// message that is empty or only whitespace, is ignored without any reply; nothing is sent
        /// back in any case.
        /// </summary>
        public Task DoLog(LogDto logDto)
        {
            using (LoggingManager.SetLogFileScope(LogFile.Log, "Log"))
            {
                return Task.Factory.StartNew(() =>
                {
                    if (logDto != null && !string.IsNullOrWhiteSpace(logDto.Message))
                    {
                        try
                        {
                            Logger.Info(logDto.Message);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex, ex.Message);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Sends Status true before any update work, without awaiting the send, so the
        /// acknowledgement does not depend on whether an update is then found.
        /// </summary>
        public void DoAcceptDiUpdate()
        {
            using (LoggingManager.SetLogFileScope(LogFile.Updater, "AcceptDiUpdate"))
            {
                Logger.Info("Client accepted DI update");

                Clients.Caller.SendAsync("doAcceptDiUpdateResult", new
                {
                    Status = true
                });

                // DownloadAndUpdate runs only when updating is currently allowed and
                // TryGetAvailableUpdate reports an update. Otherwise the call ends after the
                // acknowledgement and nothing else is sent.
                if (_updateExecutor.CanDownloadAndUpdate && _updateExecutor.TryGetAvailableUpdate(out var availableUpdate))
                {
                    _updateExecutor.DownloadAndUpdate(availableUpdate);
                }
            }
        }

        /// <summary>
        /// Returns locally stored operations that are still unprocessed, within an optional Created
        /// range and of an optional kind, in sendGetListOperations. A null DTO gets the
        /// LocalOperations InvalidArgument code.
        /// </summary>
        public Task DoGetOperationsList(GetOperationListDto operationListDto)
        {
            using (LoggingManager.SetLogFileScope(LogFile.Configuration, "GetOperationsList"))
            {
                if (operationListDto == null)
                {
                    Logger.Error($"{nameof(NotificationHub)}.DoListOperations:: Parametr {nameof(operationListDto)} jest nullem.");

                    return Clients.Caller.SendAsync("sendGetListOperations",
                        new
                        {
                            Status = false,
                            FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.LocalOperations, ErrorCodeEnum.InvalidArgument)}"
                        });
                }

                return Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // Each filter is applied only when its value is set. The From and To
                        // bounds are inclusive on Created, and Kind must match exactly. With none
                        // set, every stored operation is considered.
                        IEnumerable<Operation> operations = _operationRepository.All();
                        if (operationListDto.From.HasValue)
                            operations = operations.Where(o => o.Created >= operationListDto.From.Value).AsQueryable();
                        if (operationListDto.To.HasValue)
                            operations = operations.Where(o => o.Created <= operationListDto.To.Value).AsQueryable();
                        if (operationListDto.OperationKind.HasValue)
                            operations = operations
                                .Where(o => o.Kind == operationListDto.OperationKind.Value)
                                .AsQueryable();

                        // Collects the processed operations among the filtered ones; they are used
                        // only to hide unprocessed entries below and are never sent.
                        var processed = operations
                            .Where(o => o.Status == (int)OperationStatus.Processed)
                            .ToArray();

                        // Keeps the unprocessed operations that have no processed operation with
                        // the same ExValue1 and Kind. Example: A (kind 1, ExValue1 x, processed),
                        // B (kind 1, x, unprocessed) and C (kind 2, x, unprocessed) give [C]. The
                        // filtered sequence is enumerated twice, here and above.
                        var unprocessed = operations.ToArray()
                            .Where(o => o.Status != (int)OperationStatus.Processed).ToArray()
                            .Where(item => !(processed.Any(x => x.ExValue1 == item.ExValue1 && x.Kind == item.Kind)))
                            .ToArray();

                        // Only the unprocessed array is sent; an empty array still comes with
                        // Status true.
                        Clients.Caller.SendAsync("sendGetListOperations",
                            new
                            {
                                Status = true,
                                Operations = unprocessed
                            });
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, ex.Message);
                        Clients.Caller.SendAsync("sendGetListOperations",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.LocalOperations, ErrorCodeEnum.Unknown)}"
                            });
                    }
                });
            }
        }

        /// <summary>
        /// Przywołuje czytnik
        /// </summary>
        public Task DoDocumentScan()
        {
            // Passes Clients.Caller to the scanner, so the scan result reaches the client through
            // the scanner itself. This method sends sendDocumentScanResult only when there is no
            // scanner or the scan call throws.
            using (LoggingManager.SetLogFileScope(LogFile.DocumentScanner, "ScanDocument"))
            {
                return Task.Factory.StartNew(() =>
                {
                    var documentScanner = _deviceFactory.Create<IDocumentScanner>(_selectedDevicesSettings.SelectedDocumentScanner);
                    if (documentScanner == null)
                    {
                        Logger.Error("Document scanner is not connected.");
                        Clients.Caller.SendAsync("sendDocumentScanResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.DocumentScanner, ErrorCodeEnum.DeviceNotConnected)}"
                            });
                        return;
                    }
                    try
                    {
                        // ScanDocument runs on the worker task and this task does not end until
                        // the call returns.
                        documentScanner.ScanDocument(Clients.Caller);
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        Logger.Error(ex, "Failed to scan document, the device might not be available");
                        Clients.Caller.SendAsync("sendDocumentScanResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.DocumentScanner, ErrorCodeEnum.DeviceNotAvailable)}"
                            });
                    }
                    catch (FileNotFoundException ex)
                    {
                        // FileNotFoundException derives from IOException, so its catch must stay
                        // before the IOException one. Both report DeviceNotAvailable, while
                        // anything else reports Unknown.
                        Logger.Error(ex, "Failed to scan document, the device might not be available");
                        Clients.Caller.SendAsync("sendDocumentScanResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.DocumentScanner, ErrorCodeEnum.DeviceNotAvailable)}"
                            });
                    }
                    catch (IOException ex)
                    {
                        Logger.Error(ex, "Failed to scan document, the device might not be available");
                        Clients.Caller.SendAsync("sendDocumentScanResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.DocumentScanner, ErrorCodeEnum.DeviceNotAvailable)}"
                            });
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Failed to scan document, error occurred");
                        Clients.Caller.SendAsync("sendDocumentScanResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.DocumentScanner, ErrorCodeEnum.Unknown)}"
                            });
                    }
                });
            }
        }

        /// <summary>
        /// Otwiera port skanera dowodów, sprawdza czy jest "podłączony". 
        /// Nie zamyka portu!
        /// </summary>
        public Task DoCheckDocumentScanner()
        {
            using (LoggingManager.SetLogFileScope(LogFile.DocumentScanner, "CheckDocumentScanner"))
            {
                return Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // With no scanner selected, the answer is Status true with Connected
                        // false, and the factory is not asked for a device.
                        if (string.IsNullOrWhiteSpace(_selectedDevicesSettings.SelectedDocumentScanner))
                        {
                            Clients.Caller.SendAsync("sendCheckDocumentScannerResult",
                                new
                                {
                                    Status = true,
                                    Connected = false
                                });
                            return;
                        }
                        // Connected is true exactly when the factory returns a scanner object;
                        // creation errors fall into the catch blocks below instead.
                        var documentScanner = _deviceFactory.Create<IDocumentScanner>(_selectedDevicesSettings.SelectedDocumentScanner);
                        Clients.Caller.SendAsync("sendCheckDocumentScannerResult",
                            new
                            {
                                Status = true,
                                Connected = documentScanner != null
                            });
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        // UnauthorizedAccessException and COMException give DeviceNotAvailable;
                        // any other exception gives Unknown.
                        Logger.Error(ex, "Unauthorized access exception occured");
                        Clients.Caller.SendAsync("sendCheckDocumentScannerResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.DocumentScanner, ErrorCodeEnum.DeviceNotAvailable)}"
                            });
                    }
                    catch (System.Runtime.InteropServices.COMException ex)
                    {
                        Logger.Error(ex, "COM exception occured");
                        Clients.Caller.SendAsync("sendCheckDocumentScannerResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.DocumentScanner, ErrorCodeEnum.DeviceNotAvailable)}"
                            });
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, ex.Message);
                        Clients.Caller.SendAsync("sendCheckDocumentScannerResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.DocumentScanner, ErrorCodeEnum.Unknown)}"
                            });
                    }
                });
            }
        }

        /// <summary>
        /// Looks up one locker by the number the client sends, which is passed on unchecked, and
        /// returns the manager's DTO as LockerDto in sendGetLockerInfoResult.
        /// </summary>
        public Task DoGetLockerInfo(string lockerNumber)
        {
            using (LoggingManager.SetLogFileScope(LogFile.LockerManager, $"GetLockerInfo::{lockerNumber}"))
            {
                return Task.Factory.StartNew(() =>
                {
                    // Created outside the try, so a factory exception faults the task. A null
                    // manager gets the LockerManager DeviceNotConnected code.
                    var lockerManager = _deviceFactory.Create<ILockerManager>(_selectedDevicesSettings.SelectedLockerManager);
                    if (lockerManager == null)
                    {
                        Logger.Error("Locker manager is not connected.");
                        Clients.Caller.SendAsync("sendGetLockerInfoResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.LockerManager, ErrorCodeEnum.DeviceNotConnected)}"
                            });
                        return;
                    }
                    try
                    {
                        var lockerDto = lockerManager.GetLockerInfoByLockerNumber(lockerNumber);

                        Clients.Caller.SendAsync("sendGetLockerInfoResult",
                            new
                            {
                                Status = true,
                                LockerDto = lockerDto
                            });
                    }
                    catch (CommunicationException ex)
                    {
                        // CommunicationException gives DeviceNotAvailable; any other exception
                        // gives Unknown.
                        Logger.Error(ex, "Failed to get locker info, the device might not be available");
                        Clients.Caller.SendAsync("sendGetLockerInfoResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.LockerManager, ErrorCodeEnum.DeviceNotAvailable)}"
                            });
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Failed to get locker info, error occurred.");
                        Clients.Caller.SendAsync("sendGetLockerInfoResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.LockerManager, ErrorCodeEnum.Unknown)}"
                            });
                    }
                });
            }
        }

        /// <summary>
        /// Returns the manager's list of used lockers as Lockers in sendGetUsedLockersResult.
        /// Unlike DoGetLockerInfo, a missing manager is answered without a log entry.
        /// </summary>
        public Task DoGetUsedLockers()
        {
            using (LoggingManager.SetLogFileScope(LogFile.LockerManager, "GetUsedLockers"))
            {
                return Task.Factory.StartNew(() =>
                {
                    var lockerManager = _deviceFactory.Create<ILockerManager>(_selectedDevicesSettings.SelectedLockerManager);
                    if (lockerManager == null)
                    {
                        Clients.Caller.SendAsync("sendGetUsedLockersResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.LockerManager, ErrorCodeEnum.DeviceNotConnected)}"
                            });
                        return;
                    }
                    try
                    {
                        var lockers = lockerManager.GetUsedLockers();

                        Clients.Caller.SendAsync("sendGetUsedLockersResult",
                            new
                            {
                                Status = true,
                                Lockers = lockers
                            });
                    }
                    catch (CommunicationException ex)
                    {
                        // Both catch blocks log only the exception message text;
                        // CommunicationException maps to DeviceNotAvailable and anything else to
                        // Unknown.
                        Logger.Error(ex, ex.Message);
                        Clients.Caller.SendAsync("sendGetUsedLockersResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.LockerManager, ErrorCodeEnum.DeviceNotAvailable)}"
                            });
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, ex.Message);
                        Clients.Caller.SendAsync("sendGetUsedLockersResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.LockerManager, ErrorCodeEnum.Unknown)}"
                            });
                    }
                });
            }
        }

        /// <summary>
        /// Przypisanie karty do szafki
        /// </summary>
        public Task DoAssignCard(LockerAssigmentDto dto)
        {
            // Assigns a card to a locker through the selected locker manager. The local sendError
            // captures Clients and so sends to the caller of this hub call, under the
            // LockerManager prefix with the given code.
            using (LoggingManager.SetLogFileScope(LogFile.LockerManager, $"AssignCard::{dto?.CardNumber}"))
            {
                void sendError(ErrorCodeEnum errCode)
                {
                    Clients.Caller.SendAsync("sendAssignCardResult",
                        new
                        {
                            Status = false,
                            FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.LockerManager, errCode)}"
                        });
                }

                return Task.Factory.StartNew(() =>
                {
                    // Created outside the try, so a factory exception faults the task. A null
                    // manager gets DeviceNotConnected.
                    var lockerManager = _deviceFactory.Create<ILockerManager>(_selectedDevicesSettings.SelectedLockerManager);
                    if (lockerManager == null)
                    {
                        sendError(ErrorCodeEnum.DeviceNotConnected);
                        return;
                    }
                    try
                    {
                        // dto is not null-checked. A null dto throws here, inside the try, and
                        // ends in the generic catch with the Unknown code.
                        var assignCardDto = new DeviceIntegrator.Devices.Lockers.AssignCardDto(dto.CardNumber, dto.LockerId, dto.UserId, dto.UserFirstName,
                            dto.UserLastName, dto.LockerNumber, dto.StartDate, dto.ValidTo);
                        // Status true is sent only after AssignCardEx returns without throwing.
                        lockerManager.AssignCardEx(assignCardDto);

                        Clients.Caller.SendAsync("sendAssignCardResult",
                            new
                            {
                                Status = true
                            });
                    }
                    catch (CommunicationException ex)
                    {
                        Logger.Error(ex, "Failed to assign card, the device might not be available");

                        sendError(ErrorCodeEnum.DeviceNotAvailable);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Failed to assign card, error occurred");

                        sendError(ErrorCodeEnum.Unknown);
                    }
                });
            }
        }

        /// <summary>
        /// Odpięcie karty do szafki
        /// </summary>
        public Task DoDetachCard(LockerAssigmentDto dto)
        {
            // Detaches a card from a locker. The request uses the same DTO type as DoAssignCard,
            // but only four of its fields are sent on.
            using (LoggingManager.SetLogFileScope(LogFile.LockerManager, $"DetachCard::{dto?.CardNumber}"))
            {
                void sendError(ErrorCodeEnum errCode)
                {
                    Clients.Caller.SendAsync("sendDetachCardResult",
                        new
                        {
                            Status = false,
                            FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.LockerManager, errCode)}"
                        });
                }

                return Task.Factory.StartNew(() =>
                {
                    var lockerManager = _deviceFactory.Create<ILockerManager>(_selectedDevicesSettings.SelectedLockerManager);
                    if (lockerManager == null)
                    {
                        sendError(ErrorCodeEnum.DeviceNotConnected);
                        return;
                    }
                    try
                    {
                        // Only card number, locker id, locker number and user id go into the
                        // LockerDto. The card number is also passed as the first argument of
                        // DetachCard.
                        var locker = new LockerDto()
                        {
                            CardNumber = dto.CardNumber,
                            LockerId = dto.LockerId,
                            LockerNumber = dto.LockerNumber,
                            UserId = dto.UserId
                        };
                        lockerManager.DetachCard(dto.CardNumber, locker);

                        Clients.Caller.SendAsync("sendDetachCardResult",
                            new
                            {
                                Status = true
                            });
                    }
                    catch (CommunicationException ex)
                    {
                        // CommunicationException gives DeviceNotAvailable; any other exception,
                        // including a null dto, gives Unknown.
                        Logger.Error(ex, "Failed to assign card, the device might not be available");

                        sendError(ErrorCodeEnum.DeviceNotAvailable);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Failed to assign card, error occurred");

                        sendError(ErrorCodeEnum.Unknown);
                    }
                });
            }
        }

        /// <summary>
        /// Forwards a signature DTO to every connected client through Clients.All, not only the
        /// caller. The DTO is passed on unchanged and the send is not awaited.
        /// </summary>
        public void SendSignature(SignatureDto signature)
        {
            using (LoggingManager.SetLogFileScope(LogFile.SignatureReader, nameof(SendSignature)))
            {
                // The logged length is null when either the DTO or its Signature is null; the
                // broadcast below still happens in that case.
                Logger.Debug("Received a signature ({0} bytes)", signature?.Signature?.Length);

                Clients.All.SendAsync("sendSignature", signature);
            }
        }

        /// <summary>
        /// Reports whether the selected signature reader can be created. Status true with Connected
        /// false means the factory returned null. Creation errors are caught and map to
        /// DeviceNotAvailable or Unknown.
        /// </summary>
        public async Task DoCheckSignatureReader()
        {
            using (LoggingManager.SetLogFileScope(LogFile.SignatureReader, "CheckSignatureReader"))
            {
                // Runs the rest of the method as a continuation, so the caller gets an incomplete
                // task before the reader is created.
                await Task.Yield();

                try
                {
                    Logger.Debug("Checking the signature reader.");
                    var signatureReader = _deviceFactory.Create<ISignatureReader>(_selectedDevicesSettings.SelectedSignatureReader);

                    await Clients.Caller.SendAsync("sendCheckSignatureReaderResult",
                        new
                        {
                            Status = true,
                            Connected = signatureReader != null,
                        });
                }
                catch (UnauthorizedAccessException ex)
                {
                    Logger.Error(ex, "Failed to check signature reader, the device might not be available");
                    await Clients.Caller.SendAsync("sendCheckSignatureReaderResult",
                        new
                        {
                            Status = false,
                            FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.SignatureReader, ErrorCodeEnum.DeviceNotAvailable)}",
                        });
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    Logger.Error(ex, "Failed to check signature reader, the device might not be available");
                    await Clients.Caller.SendAsync("sendCheckSignatureReaderResult",
                        new
                        {
                            Status = false,
                            FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.SignatureReader, ErrorCodeEnum.DeviceNotAvailable)}",
                        });
                }
                catch (IOException ex)
                {
                    Logger.Error(ex, "Failed to check signature reader, the device might not be available");
                    await Clients.Caller.SendAsync("sendCheckSignatureReaderResult",
                        new
                        {
                            Status = false,
                            FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.SignatureReader, ErrorCodeEnum.DeviceNotAvailable)}",
                        });
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Failed to check signature reader, error occurred");
                    await Clients.Caller.SendAsync("sendCheckSignatureReaderResult",
                        new
                        {
                            Status = false,
                            FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.SignatureReader, ErrorCodeEnum.Unknown)}",
                        });
                }
            }
        }

        /// <summary>
        /// Otwiera formularz do przyjmowania podpisu i zwraca natychmiast. Podpisany podpis
        /// zostanie przesłany eventem SendSignature.
        /// </summary>
        /// <param name="dto">Obiekt reprezentujący rozmiar formularza w formacie mm.</param>
        public async Task DoShowSignatureForm(ShowSignatureFormDto dto)
        {
            // The reader is created outside the try, so an exception from Create escapes this
            // method and reaches SignalR as a failed call. A null reader gets the SignatureReader
            // DeviceNotConnected code.
            using (LoggingManager.SetLogFileScope(LogFile.SignatureReader, "ShowSignature"))
            {
                await Task.Yield();

                var signatureReader = _deviceFactory.Create<ISignatureReader>(_selectedDevicesSettings.SelectedSignatureReader);
                if (signatureReader == null)
                {
                    Logger.Error("Signature reader is not connected.");
                    await Clients.Caller.SendAsync("sendShowSignatureFormResult",
                        new
                        {
                            Status = false,
                            FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.SignatureReader, ErrorCodeEnum.DeviceNotConnected)}",
                        });
                    return;
                }

                try
                {
                    Logger.Debug("Showing the signature reader.");
                    // Status true below means only that ShowForm returned without throwing.
                    signatureReader.ShowForm(dto);

                    await Clients.Caller.SendAsync("sendShowSignatureFormResult",
                        new
                        {
                            Status = true,
                        });
                }
                catch (UnauthorizedAccessException ex)
                {
                    // UnauthorizedAccessException, COMException and IOException give
                    // DeviceNotAvailable; anything else gives Unknown.
                    Logger.Error(ex, "Failed to show signature, the device might not be available");
                    await Clients.Caller.SendAsync("sendShowSignatureFormResult",
                        new
                        {
                            Status = false,
                            FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.SignatureReader, ErrorCodeEnum.DeviceNotAvailable)}",
                        });
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    Logger.Error(ex, "Failed to show signature, the device might not be available");
                    await Clients.Caller.SendAsync("sendShowSignatureFormResult",
                        new
                        {
                            Status = false,
                            FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.SignatureReader, ErrorCodeEnum.DeviceNotAvailable)}",
                        });
                }
                catch (IOException ex)
                {
                    Logger.Error(ex, "Failed to show signature, the device might not be available");
                    await Clients.Caller.SendAsync("sendShowSignatureFormResult",
                        new
                        {
                            Status = false,
                            FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.SignatureReader, ErrorCodeEnum.DeviceNotAvailable)}",
                        });
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Failed to show signature, error occurred");
                    await Clients.Caller.SendAsync("sendShowSignatureFormResult",
                        new
                        {
                            Status = false,
                            FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.SignatureReader, ErrorCodeEnum.Unknown)}",
                        });
                }
            }
        }

        /// <summary>
        /// Closes the signature form on the selected reader. It has the same structure and error
        /// mapping as DoShowSignatureForm, including the reader being created outside the try, and
        /// answers with sendCloseSignatureFormResult.
        /// </summary>
        public async Task DoCloseSignatureForm()
        {
            using (LoggingManager.SetLogFileScope(LogFile.SignatureReader, "CloseSignatureForm"))
            {
                await Task.Yield();

                var signatureReader = _deviceFactory.Create<ISignatureReader>(_selectedDevicesSettings.SelectedSignatureReader);
                if (signatureReader == null)
                {
                    Logger.Error("Signature reader is not connected.");
                    await Clients.Caller.SendAsync("sendCloseSignatureFormResult",
                        new
                        {
                            Status = false,
                            FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.SignatureReader, ErrorCodeEnum.DeviceNotConnected)}",
                        });
                    return;
                }

                try
                {
                    Logger.Debug("Closing the signature reader.");
                    signatureReader.CloseForm();

                    await Clients.Caller.SendAsync("sendCloseSignatureFormResult",
                        new
                        {
                            Status = true,
                        });
                }
                catch (UnauthorizedAccessException ex)
                {
                    Logger.Error(ex, "Failed to close signature form, the device might not be available");
                    await Clients.Caller.SendAsync("sendCloseSignatureFormResult",
                        new
                        {
                            Status = false,
                            FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.SignatureReader, ErrorCodeEnum.DeviceNotAvailable)}",
                        });
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    Logger.Error(ex, "Failed to close signature form, the device might not be available");
                    await Clients.Caller.SendAsync("sendCloseSignatureFormResult",
                        new
                        {
                            Status = false,
                            FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.SignatureReader, ErrorCodeEnum.DeviceNotAvailable)}",
                        });
                }
                catch (IOException ex)
                {
                    Logger.Error(ex, "Failed to close signature form, the device might not be available");
                    await Clients.Caller.SendAsync("sendCloseSignatureFormResult",
                        new
                        {
                            Status = false,
                            FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.SignatureReader, ErrorCodeEnum.DeviceNotAvailable)}",
                        });
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Failed to close signature form, error occurred");
                    await Clients.Caller.SendAsync("sendCloseSignatureFormResult",
                        new
                        {
                            Status = false,
                            FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.SignatureReader, ErrorCodeEnum.Unknown)}",
                        });
                }
            }
        }

        public Task DoPrintTicket(TicketDto ticketDto)
        {
            // Prints a booking ticket. The log scope is named after the event name and ticket
            // number, both read with ?. so a null DTO is caught by the check below.
            using (LoggingManager.SetLogFileScope(LogFile.TicketPrinter, $"{ticketDto?.EventName}::{ticketDto?.Number}"))
            {
                Logger.Debug($"{nameof(NotificationHub)}.{nameof(DoPrintTicket)} ENTER");
                if (ticketDto == null)
                {
                    Logger.Error($"{nameof(NotificationHub)}.{nameof(DoPrintTicket)}:: Parametr {nameof(ticketDto)} jest nullem.");

                    return Clients.Caller.SendAsync("sendPrintTicketResult",
                    new
                    {
                        Status = false,
                        FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.BookingTicketPrinter, ErrorCodeEnum.InvalidArgument)}"
                    });
                }
                return Task.Factory.StartNew(() =>
                {
                    Logger.Debug($"{nameof(NotificationHub)}.{nameof(DoPrintTicket)} TASK START");
                    try
                    {
                        // Created inside the try, so factory exceptions are reported like printing
                        // errors.
                        var ticketPrinter = _deviceFactory.Create<ITicketPrinter>(_selectedDevicesSettings.SelectedTicketPrinter);
                        if (ticketPrinter == null)
                        {
                            Logger.Error("Booking ticket printer is not connected.");
                            Clients.Caller.SendAsync("sendPrintTicketResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.BookingTicketPrinter, ErrorCodeEnum.DeviceNotConnected)}"
                            });
                            return;
                        }
                        else
                        {
                            Logger.Debug($"{nameof(NotificationHub)}.{nameof(DoPrintTicket)} TICKET PRINTER START PRINT");
                            // PrintTicket blocks the worker task until it returns, and its status
                            // alone decides the reply.
                            var printStatus = ticketPrinter.PrintTicket(ticketDto);
                            switch (printStatus)
                            {
                                case PrintTicketStatus.OK:
                                    {
                                        Clients.Caller.SendAsync("sendPrintTicketResult",
                                        new { Status = true });
                                        break;
                                    }
                                // SuccessOutOfTickets is reported with Status false and the fixed
                                // code "1" under the ticket printer prefix, so the client can tell
                                // it apart from OK and from Error.
                                case PrintTicketStatus.SuccessOutOfTickets:
                                    {
                                        Clients.Caller.SendAsync("sendPrintTicketResult",
                                            new
                                            {
                                                Status = false,
                                                FailureReason =
                                                    $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.BookingTicketPrinter, "1")}"
                                            });
                                        break;
                                    }
                                case PrintTicketStatus.Error:
                                    {
                                        Clients.Caller.SendAsync("sendPrintTicketResult",
                                            new
                                            {
                                                Status = false,
                                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.BookingTicketPrinter, ErrorCodeEnum.Unknown)}"
                                            });
                                        break;
                                    }
                                // Any other status sends no sendPrintTicketResult at all.
                                default: { break; }
                            }
                        }
                    }
                    catch (IOException ex)
                    {
                        // IOException gives DeviceNotAvailable; anything else gives Unknown.
                        Logger.Error(ex, "Failed to print ticket, the device might not be available");
                        Clients.Caller.SendAsync("sendPrintTicketResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.BookingTicketPrinter, ErrorCodeEnum.DeviceNotAvailable)}"
                            });
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Failed to print ticket, error occurred");
                        Clients.Caller.SendAsync("sendPrintTicketResult",
                            new
                            {
                                Status = false,
                                FailureReason = $"{ErrorCodes.CreateErrorCode(ErrorPrefixEnum.BookingTicketPrinter, ErrorCodeEnum.Unknown)}"
                            });
                    }
                });
            }
        }

        /// <summary>
        /// Fetches receipt information for a payment key from the facade. Only DeviceException is
        /// turned into a Status false message; any other exception reaches SignalR as a failed
        /// call. The receipt-printer calls below follow this pattern.
        /// </summary>
        public async Task DoGetReceiptInfo(string paymentKey)
        {
            using (LoggingManager.SetLogFileScope(LogFile.ReceiptPrinter, $"GetReceiptInfo::{paymentKey}"))
            {
                try
                {
                    var result = await _receiptPrinterFacade.GetReceiptInfo(paymentKey);

                    await Clients.Caller.SendAsync("sendGetReceiptInfo", new
                    {
                        Status = true,
                        DeviceResult = result
                    });
                }
                catch (DeviceException ex)
                {
                    await Clients.Caller.SendAsync("sendGetReceiptInfo", new
                    {
                        Status = false,
                        FailureReason = ex.Message
                    });
                }
            }
        }

        /// <summary>
        /// Same pattern as DoGetReceiptInfo, sending the facade's additional data collection as
        /// Result in sendGetReceiptAdditionalData.
        /// </summary>
        public async Task DoGetReceiptAdditionalData(string paymentKey)
        {
            using (LoggingManager.SetLogFileScope(LogFile.ReceiptPrinter, $"GetReceiptAdditionalData::{paymentKey}"))
            {
                try
                {
                    var dataCollection = await _receiptPrinterFacade.GetReceiptAdditionalData(paymentKey);

                    await Clients.Caller.SendAsync("sendGetReceiptAdditionalData", new
                    {
                        Status = true,
                        Result = dataCollection
                    });
                }
                catch (DeviceException ex)
                {
                    await Clients.Caller.SendAsync("sendGetReceiptAdditionalData", new
                    {
                        Status = false,
                        FailureReason = ex.Message
                    });
                }
            }
        }

        /// <summary>
        /// Sends the facade's fiscalization check result as Result. Status is true whenever the
        /// facade returned, whatever that result says.
        /// </summary>
        public async Task DoCheckIsFiscalized()
        {
            using (LoggingManager.SetLogFileScope(LogFile.ReceiptPrinter, "CheckIsFiscalized"))
            {
                try
                {
                    var result = await _receiptPrinterFacade.CheckIsFiscalized();

                    await Clients.Caller.SendAsync("sendCheckIsFiscalizedResult", new
                    {
                        Status = true,
                        Result = result
                    });
                }
                catch (DeviceException ex)
                {
                    await Clients.Caller.SendAsync("sendCheckIsFiscalizedResult", new
                    {
                        Status = false,
                        FailureReason = ex.Message
                    });
                }
            }
        }

        /// <summary>
        /// Closes the fiscal day. Status is the inverse of the result's ErrorOccurred flag, and the
        /// other flags are copied to the top level of the payload. The facade's result is also sent
        /// whole as DeviceResult.
        /// </summary>
        public async Task DoCloseFiscalDay(ReportDto report)
        {
            using (LoggingManager.SetLogFileScope(LogFile.ReceiptPrinter, "CloseFiscalDay"))
            {
                try
                {
                    var result = await _receiptPrinterFacade.CloseFiscalDay(report);

                    await Clients.Caller.SendAsync("sendCloseFiscalDayResult",
                        new
                        {
                            Status = !result.ErrorOccurred,
                            result.ElavonPackageSent,
                            DeviceResult = result,
                            result.OtherOperationInProgress
                        });
                }
                catch (DeviceException ex)
                {
                    // Unlike the other receipt calls, this catch reads the CloseFiscalDayResultDto
                    // object stored directly in ex.Data, with no JSON step, and it does not look
                    // at InnerException.
                    CloseFiscalDayResultDto model = null;
                    // The key is checked first and then the value's type, so the cast below cannot
                    // fail. A key holding some other type leaves model null, and both flags in the
                    // reply then fall back to false.
                    if (ex.Data.Contains(typeof(CloseFiscalDayResultDto).Name) && ex.Data[typeof(CloseFiscalDayResultDto).Name] is CloseFiscalDayResultDto)
                        model = (CloseFiscalDayResultDto)ex.Data[typeof(CloseFiscalDayResultDto).Name];
                    await Clients.Caller.SendAsync("sendCloseFiscalDayResult",
                        new
                        {
                            Status = false,
                            FailureReason = ex.Message,
                            DeviceResult = model,
                            ElavonPackageSent = model?.ElavonPackageSent ?? false,
                            OtherOperationInProgress = model?.OtherOperationInProgress ?? false
                        });
                }
            }
        }

        /// <summary>
        /// Status is the facade's own boolean result; a DeviceException gives Status false with the
        /// exception message.
        /// </summary>
        public async Task DoOpenCashDrawer()
        {
            using (LoggingManager.SetLogFileScope(LogFile.ReceiptPrinter, "OpenCashDrawer"))
            {
                try
                {
                    var openCashDrawerResult = await _receiptPrinterFacade.OpenCashDrawer();
                    await Clients.Caller.SendAsync("sendOpenCashDrawerResult",
                        new
                        {
                            Status = openCashDrawerResult
                        });
                }
                catch (DeviceException ex)
                {
                    await Clients.Caller.SendAsync("sendOpenCashDrawerResult",
                        new
                        {
                            Status = false,
                            FailureReason = ex.Message
                        });
                }
            }
        }

        /// <summary>
        /// Should only be used when fiscalization control is enabled
        /// </summary>
        public async Task DoCloseFiscalShift(ReportDto report)
        {
            // Status is the inverse of ErrorOccurred. On DeviceException the report result is read
            // from the exception data, through GetReportResultFromExceptionData, so the client may
            // still get the device's report details.
            using (LoggingManager.SetLogFileScope(LogFile.ReceiptPrinter, "CloseFiscalShift"))
            {
                try
                {
                    var closeFiscalShiftResult = await _receiptPrinterFacade.CloseFiscalShift(report);

                    await Clients.Caller.SendAsync("sendCloseFiscalShiftResult",
                        new
                        {
                            Status = !closeFiscalShiftResult.ErrorOccurred,
                            DeviceResult = closeFiscalShiftResult,
                            closeFiscalShiftResult.OtherOperationInProgress
                        });
                }
                catch (DeviceException ex)
                {
                    var errorResult = GetReportResultFromExceptionData(ex);
                    // Falls back one level to InnerException when the outer exception carries no
                    // result. For example, a DeviceException wrapping one whose Data holds the
                    // JSON result gives that result; deeper nesting is not searched.
                    if (errorResult == null && ex.InnerException != null) errorResult = GetReportResultFromExceptionData(ex.InnerException);
                    await Clients.Caller.SendAsync("sendCloseFiscalShiftResult",
                        new
                        {
                            Status = false,
                            FailureReason = ex.Message,
                            DeviceResult = errorResult,
                            OtherOperationInProgress = errorResult?.OtherOperationInProgress ?? false
                        });
                }
            }
        }

        /// <summary>
        /// Same structure as DoCloseFiscalShift for a cash deposit printout, answered with
        /// sendPrintCashDeposit.
        /// </summary>
        public async Task DoPrintCashDeposit(ReportDto reportDto)
        {
            using (LoggingManager.SetLogFileScope(LogFile.ReceiptPrinter, "PrintCashDeposit"))
            {
                try
                {
                    var printConfirmationResult = await _receiptPrinterFacade.PrintCashDeposit(reportDto);

                    await Clients.Caller.SendAsync("sendPrintCashDeposit",
                        new
                        {
                            Status = !printConfirmationResult.ErrorOccurred,
                            DeviceResult = printConfirmationResult,
                            printConfirmationResult.OtherOperationInProgress
                        });
                }
                catch (DeviceException ex)
                {
                    var errorResult = GetReportResultFromExceptionData(ex);
                    if (errorResult == null && ex.InnerException != null) errorResult = GetReportResultFromExceptionData(ex.InnerException);
                    await Clients.Caller.SendAsync("sendPrintCashDeposit",
                        new
                        {
                            Status = false,
                            FailureReason = ex.Message,
                            DeviceResult = errorResult,
                            OtherOperationInProgress = errorResult?.OtherOperationInProgress ?? false
                        });
                }
            }
        }

        /// <summary>
        /// Same structure as DoPrintCashDeposit for a cash withdrawal, answered with
        /// sendPrintCashWithdraw.
        /// </summary>
        public async Task DoPrintCashWithdraw(ReportDto reportDto)
        {
            using (LoggingManager.SetLogFileScope(LogFile.ReceiptPrinter, "PrintCashWithdraw"))
            {
                try
                {
                    var printConfirmationResult = await _receiptPrinterFacade.PrintCashWithdraw(reportDto);

                    await Clients.Caller.SendAsync("sendPrintCashWithdraw",
                        new
                        {
                            Status = !printConfirmationResult.ErrorOccurred,
                            DeviceResult = printConfirmationResult,
                            printConfirmationResult.OtherOperationInProgress
                        });
                }
                catch (DeviceException ex)
                {
                    var errorResult = GetReportResultFromExceptionData(ex);
                    if (errorResult == null && ex.InnerException != null) errorResult = GetReportResultFromExceptionData(ex.InnerException);
                    await Clients.Caller.SendAsync("sendPrintCashWithdraw",
                        new
                        {
                            Status = false,
                            FailureReason = ex.Message,
                            DeviceResult = errorResult,
                            OtherOperationInProgress = errorResult?.OtherOperationInProgress ?? false
                        });
                }
            }
        }

        /// <summary>
        /// Status is the boolean the facade returns for opening the printer port; a DeviceException
        /// gives Status false with its message.
        /// </summary>
        public async Task DoOpenReceiptPrinterPort()
        {
            using (LoggingManager.SetLogFileScope(LogFile.ReceiptPrinter, "OpenReceiptPrinterPort"))
            {
                try
                {
                    var openConnectionsResult = await _receiptPrinterFacade.OpenPrinterPort();

                    await Clients.Caller.SendAsync("sendOpenReceiptPrinterPortResult",
                        new
                        {
                            Status = openConnectionsResult
                        });
                }
                catch (DeviceException ex)
                {
                    await Clients.Caller.SendAsync("sendOpenReceiptPrinterPortResult",
                        new
                        {
                            Status = false,
                            FailureReason = ex.Message
                        });
                }
            }
        }

        /// <summary>
        /// Counterpart of DoOpenReceiptPrinterPort for closing the port, answered with
        /// sendCloseReceiptPrinterPortResult.
        /// </summary>
        public async Task DoCloseReceiptPrinterPort()
        {
            using (LoggingManager.SetLogFileScope(LogFile.ReceiptPrinter, "CloseReceiptPrinterPort"))
            {
                try
                {
                    var closeConnectionsResult = await _receiptPrinterFacade.ClosePrinterPort();

                    await Clients.Caller.SendAsync("sendCloseReceiptPrinterPortResult",
                        new
                        {
                            Status = closeConnectionsResult
                        });
                }
                catch (DeviceException ex)
                {
                    await Clients.Caller.SendAsync("sendCloseReceiptPrinterPortResult",
                        new
                        {
                            Status = false,
                            FailureReason = ex.Message
                        });
                }
            }
        }

        /// <summary>
        /// Sends the printer identity the facade returns as Identity in
        /// sendReceiptPrinterIdentityResult.
        /// </summary>
        public async Task DoGetReceiptPrinterIdentity()
        {
            using (LoggingManager.SetLogFileScope(LogFile.ReceiptPrinter, "GetReceiptPrinterIdentity"))
            {
                try
                {
                    var identity = await _receiptPrinterFacade.GetIdentity();

                    await Clients.Caller.SendAsync("sendReceiptPrinterIdentityResult",
                        new
                        {
                            Status = true,
                            Identity = identity
                        });
                }
                catch (DeviceException ex)
                {
                    await Clients.Caller.SendAsync("sendReceiptPrinterIdentityResult",
                        new
                        {
                            Status = false,
                            FailureReason = ex.Message
                        });
                }
            }
        }

        /// <summary>
        /// Prints a refund receipt. Status comes from the result's IsSuccess; the whole result goes
        /// out as DeviceResult, and OtherOperationInProgress is copied to the top level of the
        /// payload.
        /// </summary>
        public async Task DoPrintRefund(PrintReceiptDto receiptDto)
        {
            using (LoggingManager.SetLogFileScope(LogFile.ReceiptPrinter, "PrintRefund"))
            {
                try
                {
                    var refundPrinterResult = await _receiptPrinterFacade.PrintRefund(receiptDto);

                    await Clients.Caller.SendAsync("sendPrintRefundResult",
                        new
                        {
                            Status = refundPrinterResult.IsSuccess,
                            DeviceResult = refundPrinterResult,
                            refundPrinterResult.OtherOperationInProgress
                        });
                }
                catch (DeviceException ex)
                {
                    var errorResult = GetReceiptResultFromExceptionData(ex);
                    if (errorResult == null && ex.InnerException != null) errorResult = GetReceiptResultFromExceptionData(ex.InnerException);
                    // Even after a DeviceException, Status is true when the recovered receipt
                    // result says IsSuccess. With no recovered result, errorResult?.IsSuccess ==
                    // true is false, so Status is false.
                    await Clients.Caller.SendAsync("sendPrintRefundResult",
                        new
                        {
                            Status = errorResult?.IsSuccess == true,
                            FailureReason = ex.Message,
                            DeviceResult = errorResult,
                            OtherOperationInProgress = errorResult?.OtherOperationInProgress ?? false
                        });
                }
            }
        }

        /// <summary>
        /// Same flow as DoPrintRefund for a sale receipt. The log scope is named after the
        /// transaction id, read with ?. so a null DTO does not break the scope name.
        /// </summary>
        public async Task DoPrintReceipt(PrintReceiptDto receiptDto)
        {
            using (LoggingManager.SetLogFileScope(LogFile.ReceiptPrinter, $"PrintReceipt::{receiptDto?.TransactionId}"))
            {
                try
                {
                    var printResult = await _receiptPrinterFacade.PrintReceipt(receiptDto);

                    await Clients.Caller.SendAsync("sendPrintReceiptResult",
                        new
                        {
                            Status = printResult.IsSuccess,
                            DeviceResult = printResult,
                            printResult.OtherOperationInProgress
                        });
                }
                catch (DeviceException ex)
                {
                    var errorResult = GetReceiptResultFromExceptionData(ex);
                    if (errorResult == null && ex.InnerException != null) errorResult = GetReceiptResultFromExceptionData(ex.InnerException);
                    await Clients.Caller.SendAsync("sendPrintReceiptResult",
                        new
                        {
                            Status = errorResult?.IsSuccess == true,
                            FailureReason = ex.Message,
                            DeviceResult = errorResult,
                            OtherOperationInProgress = errorResult?.OtherOperationInProgress ?? false
                        });
                }
            }
        }

        /// <summary>
        /// Asks the facade to repair a receipt. Unlike the print calls, a DeviceException here
        /// sends only the message, with no DeviceResult and no OtherOperationInProgress.
        /// </summary>
        public async Task DoTryRepairReceipt(RepairReceiptRequestDto dto)
        {
            using (LoggingManager.SetLogFileScope(LogFile.ReceiptPrinter, $"TryRepairReceipt::{dto?.TransactionId}"))
            {
                try
                {
                    var repairReceiptResult = await _receiptPrinterFacade.TryRepairReceipt(dto);

                    await Clients.Caller.SendAsync("sendTryRepairReceiptResult",
                        new
                        {
                            Status = repairReceiptResult.IsSuccess,
                            DeviceResult = repairReceiptResult,
                            repairReceiptResult.OtherOperationInProgress
                        });
                }
                catch (DeviceException ex)
                {
                    await Clients.Caller.SendAsync("sendTryRepairReceiptResult",
                        new
                        {
                            Status = false,
                            FailureReason = ex.Message
                        });
                }
            }
        }

        /// <summary>
        /// Hub name and facade name differ: this call uses PrintConfirmation. The report-style
        /// result handling is the same as in DoPrintCashDeposit.
        /// </summary>
        public async Task DoPrintUserConfirmation(ReportDto reportDto)
        {
            using (LoggingManager.SetLogFileScope(LogFile.ReceiptPrinter, "PrintUserConfirmation"))
            {
                try
                {
                    var printConfirmationResult = await _receiptPrinterFacade.PrintConfirmation(reportDto);

                    await Clients.Caller.SendAsync("sendPrintUserConfirmationResult",
                        new
                        {
                            Status = !printConfirmationResult.ErrorOccurred,
                            DeviceResult = printConfirmationResult,
                            printConfirmationResult.OtherOperationInProgress
                        });
                }
                catch (DeviceException ex)
                {
                    var errorResult = GetReportResultFromExceptionData(ex);
                    if (errorResult == null && ex.InnerException != null) errorResult = GetReportResultFromExceptionData(ex.InnerException);
                    await Clients.Caller.SendAsync("sendPrintUserConfirmationResult",
                        new
                        {
                            Status = false,
                            FailureReason = ex.Message,
                            DeviceResult = errorResult,
                            OtherOperationInProgress = errorResult?.OtherOperationInProgress ?? false
                        });
                }
            }
        }

        /// <summary>
        /// Report-style handling as in DoPrintUserConfirmation, for the fiscal state printout,
        /// answered with sendPrintFiscalStateResult.
        /// </summary>
        public async Task DoPrintFiscalState(ReportDto report)
        {
            using (LoggingManager.SetLogFileScope(LogFile.ReceiptPrinter, "PrintFiscalState"))
            {
                try
                {
                    var result = await _receiptPrinterFacade.PrintFiscalState(report);
                    await Clients.Caller.SendAsync("sendPrintFiscalStateResult",
                        new
                        {
                            Status = !result.ErrorOccurred,
                            DeviceResult = result,
                            result.OtherOperationInProgress
                        });
                }
                catch (DeviceException ex)
                {
                    var errorResult = GetReportResultFromExceptionData(ex);
                    if (errorResult == null && ex.InnerException != null) errorResult = GetReportResultFromExceptionData(ex.InnerException);
                    await Clients.Caller.SendAsync("sendPrintFiscalStateResult",
                        new
                        {
                            Status = false,
                            FailureReason = ex.Message,
                            DeviceResult = errorResult,
                            OtherOperationInProgress = errorResult?.OtherOperationInProgress ?? false
                        });
                }
            }
        }

        /// <summary>
        /// Recovers a receipt result attached to an exception as JSON text in Data, under the key
        /// ReceiptResultDto. A missing key returns null. Otherwise the stored value's ToString is
        /// parsed by Newtonsoft.Json; for example, the JSON text {"IsSuccess":true} gives a result
        /// whose IsSuccess is true.
        /// </summary>
        private static ReceiptResultDto GetReceiptResultFromExceptionData(Exception ex)
        {
            var typeName = typeof(ReceiptResultDto).Name;
            if (!ex.Data.Contains(typeName)) return null;
            return JsonConvert.DeserializeObject<ReceiptResultDto>(ex.Data[typeName].ToString());
        }

        /// <summary>
        /// Same recovery for report results, under the key ReportResultDto. The report and receipt
        /// helpers use separate keys, so a result attached under one type name is not found by the
        /// other helper.
        /// </summary>
        private static ReportResultDto GetReportResultFromExceptionData(Exception ex)
        {
            var typeName = typeof(ReportResultDto).Name;
            if (!ex.Data.Contains(typeName)) return null;
            return JsonConvert.DeserializeObject<ReportResultDto>(ex.Data[typeName].ToString());
        }

        /// <summary>
        /// The facade's IsTransactionRefundSupported is sent under the name
        /// IsRefundByTransactionSupported; IsAmountRefundSupported keeps its name.
        /// </summary>
        public async Task DoGetSupportedRefundType()
        {
            using (LoggingManager.SetLogFileScope(LogFile.TransactionTerminal, "GetSupportedRefundType"))
            {
                try
                {
                    var supportedRefundTypeResponse = await _transactionTerminalFacade.GetSupportedRefundType();

                    await Clients.Caller.SendAsync("sendDoGetSupportedRefundTypeResult", new
                    {
                        Status = true,
                        IsRefundByTransactionSupported = supportedRefundTypeResponse.IsTransactionRefundSupported,
                        IsAmountRefundSupported = supportedRefundTypeResponse.IsAmountRefundSupported
                    });
                }
                catch (DeviceException ex)
                {
                    await Clients.Caller.SendAsync("sendDoGetSupportedRefundTypeResult", new
                    {
                        Status = false,
                        FailureReason = ex.Message
                    });
                }
            }
        }

        /// <summary>
        /// Runs a refund on the payment terminal while forwarding its status events to the caller.
        /// The handler is attached before the facade call and detached in finally, so events reach
        /// this caller only during this refund.
        /// </summary>
        public async Task DoRefund(RefundRequest refundRequest)
        {
            using (LoggingManager.SetLogFileScope(LogFile.TransactionTerminal, $"Refund::{refundRequest?.TransactionId}"))
            {
                try
                {
                    _transactionTerminalFacade.TerminalStatusChanged += TerminalStatusChanged;
                    var refundResult = await _transactionTerminalFacade.Refund(refundRequest);

                    await Clients.Caller.SendAsync("sendRefundResult",
                        new
                        {
                            Status = refundResult.IsSuccess,
                            DeviceResult = refundResult,
                            FailureReason = refundResult.IsSuccess ? string.Empty : $"{ErrorCodes.TransactionTerminal.CreateFromStatus(refundResult.TransactionStatus)}"
                        });
                }
                catch (DeviceException ex)
                {
                    // After a DeviceException the client still gets a DeviceResult of the payment
                    // response type, an empty one marked UnableToProcess, together with the
                    // exception message.
                    await Clients.Caller.SendAsync("sendRefundResult", new
                    {
                        Status = false,
                        DeviceResult = CardPaymentResponse.Empty(TransactionStatusOut.UnableToProcess),
                        FailureReason = ex.Message
                    });
                }
                finally
                {
                    _transactionTerminalFacade.TerminalStatusChanged -= TerminalStatusChanged;
                }
            }
        }

        /// <summary>
        /// Passes the customer's confirmation on to the terminal facade and acknowledges it with
        /// Status true. A DeviceException gives Status false with its message.
        /// </summary>
        public async Task DoContinueWithCustomerConfirmation(ContinueWithCustomerConfirmationDto dto)
        {
            using (LoggingManager.SetLogFileScope(LogFile.TransactionTerminal, "ContinueWithCustomerConfirmation"))
            {
                try
                {
                    await _transactionTerminalFacade.ContinueWithCustomerConfirmation(dto);

                    await Clients.Caller.SendAsync("sendDoContinueWithCustomerConfirmation", new
                    {
                        Status = true
                    });
                }
                catch (DeviceException ex)
                {
                    await Clients.Caller.SendAsync("sendDoContinueWithCustomerConfirmation", new
                    {
                        Status = false,
                        FailureReason = ex.Message
                    });
                }
            }
        }

        /// <summary>
        /// Cancels the running terminal transaction through the facade; success and DeviceException
        /// are answered in the same way as in DoContinueWithCustomerConfirmation.
        /// </summary>
        public async Task DoCancelTerminalTransaction()
        {
            using (LoggingManager.SetLogFileScope(LogFile.TransactionTerminal, "CancelTerminalTransaction"))
            {
                try
                {
                    await _transactionTerminalFacade.CancelTransaction();

                    await Clients.Caller.SendAsync("sendCancelTransactionResult", new
                    {
                        Status = true
                    });
                }
                catch (DeviceException ex)
                {
                    await Clients.Caller.SendAsync("sendCancelTransactionResult", new
                    {
                        Status = false,
                        FailureReason = ex.Message
                    });
                }
            }
        }

        /// <summary>
        /// Continues a transaction after the signature has been checked, reporting through
        /// sendContinueTransactionAfterSignatureVerificationResult.
        /// </summary>
        public async Task DoContinueTransactionAfterSignatureVerification(ContinueTransactionAfterSignatureVerificationDto dto)
        {
            using (LoggingManager.SetLogFileScope(LogFile.TransactionTerminal, "ContinueTransactionAfterSignatureVerification"))
            {
                try
                {
                    await _transactionTerminalFacade.ContinueTransactionAfterSignatureVerification(dto);

                    await Clients.Caller.SendAsync("sendContinueTransactionAfterSignatureVerificationResult", new
                    {
                        Status = true
                    });
                }
                catch (DeviceException ex)
                {
                    await Clients.Caller.SendAsync("sendContinueTransactionAfterSignatureVerificationResult", new
                    {
                        Status = false,
                        FailureReason = ex.Message
                    });
                }
            }
        }

        /// <summary>
        /// Reports the terminal's IsActive and IsConfigured state for the given transaction id.
        /// This is the only terminal call here that logs the DeviceException before replying.
        /// </summary>
        public async Task DoCheckCardTerminal(string transactionId)
        {
            using (LoggingManager.SetLogFileScope(LogFile.TransactionTerminal, $"CheckTerminal::{transactionId}"))
            {
                try
                {
                    var terminalState = await _transactionTerminalFacade.CheckTerminal(transactionId);
                    await Clients.Caller.SendAsync("sendCheckCardTerminalResult", new
                    {
                        Status = true,
                        IsActive = terminalState.IsActive,
                        IsConfigured = terminalState.IsConfigured
                    });
                }
                catch (DeviceException ex)
                {
                    Logger.Error(ex, "Terminal connection or initialization problem");
                    await Clients.Caller.SendAsync("sendCheckCardTerminalResult", new
                    {
                        Status = false,
                        FailureReason = ex.Message
                    });
                }
            }
        }

        /// <summary>
        /// Status is the facade's confirmation result itself; a DeviceException gives Status false
        /// with its message.
        /// </summary>
        public async Task DoConfirmPayment(ConfirmPaymentDto confirmPaymentDto)
        {
            using (LoggingManager.SetLogFileScope(LogFile.TransactionTerminal, $"ConfirmPayment::{confirmPaymentDto?.TransactionId}"))
            {
                try
                {
                    var confirmationResult = await _transactionTerminalFacade.ConfirmPayment(confirmPaymentDto);
                    await Clients.Caller.SendAsync("sendConfirmPayment", new
                    {
                        Status = confirmationResult
                    });
                }
                catch (DeviceException ex)
                {
                    await Clients.Caller.SendAsync("sendConfirmPayment", new
                    {
                        Status = false,
                        FailureReason = ex.Message
                    });
                }
            }
        }

        /// <summary>
        /// Runs a card payment. The outer try exists only for its finally, which detaches the
        /// status handler whatever happens, while the inner catch handles DeviceException alone.
        /// Other exceptions go through the finally and then reach SignalR as a failed call.
        /// </summary>
        public async Task DoCardPayment(CardPaymentDtoEx cardPaymentDto)
        {
            using (LoggingManager.SetLogFileScope(LogFile.TransactionTerminal, $"CardPayment::{cardPaymentDto?.TransactionId}"))
            {
                try
                {
                    try
                    {
                        // A null DTO throws here, before the handler is attached. That exception
                        // is not a DeviceException, so it escapes after the finally's detach,
                        // which does nothing when the handler was never attached.
                        Logger.Info("Starting transaction terminal payment for transactionId => {0}", cardPaymentDto.TransactionId);
                        _transactionTerminalFacade.TerminalStatusChanged += TerminalStatusChanged;
                        // Logs a dump of the whole payment DTO and, below, of the facade result,
                        // so every field of both ends up in the log.
                        Logger.Info("cardPaymentDto: " + cardPaymentDto.Dump());
                        var paymentResult = await _transactionTerminalFacade.Pay(cardPaymentDto);
                        Logger.Info("_transactionTerminalFacade.Pay result: " + paymentResult.Dump());

                        // On failure, FailureReason is the code CreateFromStatus gives for the
                        // result's TransactionStatus; on success it is an empty string, never
                        // null.
                        await Clients.Caller.SendAsync("sendCardPaymentResult",
                            new
                            {
                                Status = paymentResult.IsSuccess,
                                DeviceResult = paymentResult,
                                FailureReason = paymentResult.IsSuccess ? string.Empty : $"{ErrorCodes.TransactionTerminal.CreateFromStatus(paymentResult.TransactionStatus)}"
                            });
                    }
                    catch (DeviceException ex)
                    {
                        // The client always receives a DeviceResult of the same type as on
                        // success, here an empty response marked UnableToProcess.
                        var result = CardPaymentResponse.Empty(TransactionStatusOut.UnableToProcess);

                        Logger.Error(ex, "result: " + result.Dump());
                        await Clients.Caller.SendAsync("sendCardPaymentResult", new
                        {
                            Status = false,
                            DeviceResult = result,
                            FailureReason = ex.Message
                        });
                    }
                }
                finally
                {
                    _transactionTerminalFacade.TerminalStatusChanged -= TerminalStatusChanged;
                }
            }
        }

        /// <summary>
        /// Runs terminal pre-settlement with status forwarding, like DoRefund. Here every exception
        /// type is caught, and its message is sent as FailureReason.
        /// </summary>
        public async Task DoPreSettlement()
        {
            using (LoggingManager.SetLogFileScope(LogFile.TransactionTerminal, "PreSettlement"))
            {
                try
                {
                    _transactionTerminalFacade.TerminalStatusChanged += TerminalStatusChanged;
                    bool result = await _transactionTerminalFacade.DoPreSettlement();

                    await Clients.Caller.SendAsync("sendPreSettlementResult",
                        new
                        {
                            Status = result
                        });
                }
                catch (Exception ex)
                {
                    await Clients.Caller.SendAsync("sendPreSettlementResult",
                        new
                        {
                            Status = false,
                            FailureReason = ex.Message
                        });
                }
                finally
                {
                    _transactionTerminalFacade.TerminalStatusChanged -= TerminalStatusChanged;
                }
            }
        }

        /// <summary>
        /// Passes a transaction status to the terminal facade with status forwarding active,
        /// catching every exception type like DoPreSettlement.
        /// </summary>
        public async Task DoNotifyTxStatus(TransactionTerminalTxStatusDto dto)
        {
            using (LoggingManager.SetLogFileScope(LogFile.TransactionTerminal, "NotifyTxStatus"))
            {
                try
                {
                    _transactionTerminalFacade.TerminalStatusChanged += TerminalStatusChanged;

                    await _transactionTerminalFacade.DoNotifyTxStatus(dto);

                    await Clients.Caller.SendAsync("sendNotifyTxStatus", new
                    {
                        Status = true
                    });
                }
                catch (Exception ex)
                {
                    await Clients.Caller.SendAsync("sendNotifyTxStatus", new
                    {
                        Status = false,
                        FailureReason = ex.Message
                    });
                }
                finally
                {
                    _transactionTerminalFacade.TerminalStatusChanged -= TerminalStatusChanged;
                }
            }
        }

        /// <summary>
        /// Forwards each terminal status event to the caller of the hub call that attached this
        /// handler, passing the event arguments unchanged as sendTransactionStatus. The send is not
        /// awaited, so the event source is never held up by it.
        /// </summary>
        private void TerminalStatusChanged(object sender, TerminalStatusEventArgs e)
        {
            Clients.Caller.SendAsync("sendTransactionStatus", e);
        }

        /// <summary>
        /// Shape of each entry that DoGetDevices returns. Kind is the device kind as a string, and
        /// IsActive and IsConnected are always set to true there.
        /// </summary>
        public class DeviceSimpleConfig
        {
            public string Name { get; set; }

            public string Kind { get; set; }

            public bool IsActive { get; set; }

            public bool IsConnected { get; set; }
        }
    }
}
