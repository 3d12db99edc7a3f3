/*
 * Drives a serial fiscal device through a communication object created once in the constructor.
 * Each public call opens the port from the configured COM settings, does its work, and closes the
 * port in a finally block, so the port is closed after success and after an exception alike.
 * CheckStatus only polls the device status. SendReceipt also registers the POS, validates and
 * formats up to four VAT pairs with comma decimals, polls status, starts a receipt, sends it and
 * returns the device's transaction control code. Status, receipt-start and send failures throw
 * DeviceException with a fiscalization error code, while open, register and close failures are
 * logged and reported as false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using CleanCash_1_1;
using DeviceIntegrator.Devices.Errors;
using NLog;

namespace DeviceIntegrator.Devices.FiscalizationControl.CleanCash
{
    public abstract class CleanCashFiscalizationControl : BaseFiscalizationControl
    {
        #region Fields

        /// <summary>
        /// Wait between status polls in Check. With three attempts, a device that stays busy costs
        /// about two seconds before the error is raised.
        /// </summary>
        private const Int32 _checkStatusInterval = 1000; // Interval is in milliseconds.

        private static readonly new Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Supplies the COM port, baud rate and flow for the connection string, the organization
        /// and POS IDs for registration, and TestMode for choosing the receipt type.
        /// </summary>
        private readonly ICleanCashSettings _settings;
        
        /// <summary>
        /// The settings to determine whether to do fiscalization.
        /// </summary>
        protected readonly ISwedenFiscalizationOnSettings _swedenFiscalizationOnSettings;
        
        #region Error codes

        /// <summary>
        /// Each of these maps turns a failing CommunicationResult from one API call into extra log
        /// text; results not listed log only the result name.
        /// </summary>
        private static readonly Dictionary<CommunicationResult, String> OpenResultErrorExtendedMsg = new Dictionary<CommunicationResult, String>
        {
            { CommunicationResult.Illegal, "(call to Open() illegal from current state)" },
            { CommunicationResult.PortBusy, "(the port/link requested is busy)" },
            { CommunicationResult.PortNotFound, "(the port/link requested does not exist)" },
            { CommunicationResult.ConnectStringNull, "(the connection string is null)" },
            { CommunicationResult.ConnectStringInvalid, "(the connection string is invalid)" }
        };

        private static readonly Dictionary<CommunicationResult, String> RegisterResultErrorExtendedMsg = new Dictionary<CommunicationResult, String>
        {
            { CommunicationResult.Illegal, "(call to RegisterPos() illegal from current state)" },
            { CommunicationResult.Failed, "(RegisterPos() failed)" },
            { CommunicationResult.OutOfResources, "(the maximum number of active pos id:s in the CleanCash unit has been exceeded)" },
            { CommunicationResult.NullParameter, "(one or more null parameter(s) has been sent)" },
            { CommunicationResult.InvalidParameter, "(one or more parameter(s) has an invalid value )" }
        };

        /// <summary>
        /// Used by Close; only Illegal has extra text.
        /// </summary>
        private static readonly Dictionary<CommunicationResult, String> CloseResultErrorExtendedMsg = new Dictionary<CommunicationResult, String>
        {
            { CommunicationResult.Illegal, "(call to Close() illegal from current state)" }
        };

        /// <summary>
        /// Used by ProcessSendReceiptResult; Ok results return before any lookup.
        /// </summary>
        private static readonly Dictionary<CommunicationResult, String> SendReceiptResultErrorExtendedMsg = new Dictionary<CommunicationResult, String>
        {
            { CommunicationResult.Illegal, "(call to SendReceipt() illegal from current state)" },
            { CommunicationResult.Failed, "(SendReceipt() failed)" },
            { CommunicationResult.NullParameter, "(one or more null parameter(s) has been sent)" },
            { CommunicationResult.InvalidParameter, "(one or more parameter(s) has an invalid value )" }
        };

        /// <summary>
        /// Used by Check when the CheckStatus call itself fails; Ok never reaches the lookup.
        /// </summary>
        private static readonly Dictionary<CommunicationResult, String> CheckStatusResultErrorExtendedMsg = new Dictionary<CommunicationResult, String>
        {
            { CommunicationResult.Illegal, "(call to CheckStatus() illegal from current state)" },
            { CommunicationResult.Failed, "(CheckStatus() failed)" }
        };

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the communication object once, so one instance keeps the same object across
        /// every Open/Close cycle.
        /// </summary>
        protected CleanCashFiscalizationControl(
            IFiscalizationControlSettings fiscalizationControlSettings,
            ICleanCashSettings settings,
            ISwedenFiscalizationOnSettings swedenFiscalizationOnSettings,
            ICleanCashCommunicationFactory cleanCashCommunicationFactory)
            : base(fiscalizationControlSettings)
        {
            _settings = settings;
            _swedenFiscalizationOnSettings = swedenFiscalizationOnSettings;
            Communication = cleanCashCommunicationFactory.Create();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Set once in the constructor. Subclasses can call the device directly through it but
        /// cannot replace it.
        /// </summary>
        protected ICommunication Communication { get; private set; }

        #endregion

        /// <summary>
        /// Delegates to the Sweden on/off setting on each access rather than caching it.
        /// </summary>
        public override bool IsFiscalizationSettingsOn => _swedenFiscalizationOnSettings.IsFiskalizationOn;

        #region Methods

        /// <summary>
        ///     Starts a CheckStatus procedure.
        /// </summary>
        /// <exception cref="DeviceException">Thrown on error.</exception>
        public override void CheckStatus()
        {
            try
            {
                Logger.Trace($"{FiscalizationControlImplementationName}.{nameof(CheckStatus)}:: START");

                Open();

                Check();
            }
            finally
            {
                // Close runs even when Open or Check throws, so the port is released after a
                // failed poll; a failed close is only logged.
                Close();

                Logger.Trace($"{FiscalizationControlImplementationName}.{nameof(CheckStatus)}:: END");
            }
        }
        
        /// <summary>
        /// Sends one receipt and returns the device's transaction control code. Any failure in
        /// validation, status, start or send throws DeviceException, and the port is closed in
        /// every case.
        /// </summary>
        public override string SendReceipt(SendReceiptDto sendReceiptDto)
        {
            try
            {
                Logger.Trace($"{FiscalizationControlImplementationName}.{nameof(SendReceipt)}:: START");

                Open();

                // Registration uses the configured organization and POS IDs before anything
                // receipt-specific happens.
                RegisterPos();

                // The device API takes exactly four tax slots, so five or more VAT entries are
                // rejected with TooManyTaxes before anything is sent.
                if(sendReceiptDto.Vat.Count > 4)
                {
                    Logger.Error("Too many taxes, only 4 taxes are allowed (received {0}).", sendReceiptDto.Vat.Count);
                    throw new
                        DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.FiscalizationControl,
                            FiscalizationControlErrorCodeEnum.TooManyTaxes));
                }

                // Uses comma decimals and no group separator, independent of the machine's
                // culture: 1234.5 formats as "1234,50".
                var numberFormatInfo = new NumberFormatInfo
                {
                    CurrencyDecimalSeparator = ",", CurrencyGroupSeparator = string.Empty, NumberDecimalSeparator = ",",
                    NumberGroupSeparator = string.Empty
                };
                var strTaxRateAndTaxAmt = new List<string>(4);
                // Always fills four slots, matching the four tax arguments of the device call, and
                // missing or null entries become "0,00;0,00". With Vat holding one tax of rate 25
                // and value 12.5, the slots are "25,00;12,50" followed by three zero pairs.
                for (int iLoopCount = 0; iLoopCount < 4; iLoopCount++)
                {
                    var strTaxRateAndTaxAmtTemp =
                        sendReceiptDto.Vat.Count <= iLoopCount || sendReceiptDto.Vat[iLoopCount] == null
                            ? "0,00;0,00"
                            : sendReceiptDto.Vat[iLoopCount].Rate.ToString("0.00", numberFormatInfo) + ";" + sendReceiptDto.Vat[iLoopCount].Value.ToString("0.00", numberFormatInfo);
                    strTaxRateAndTaxAmt.Add(strTaxRateAndTaxAmtTemp);
                }

                // The status poll comes after POS registration and before StartReceipt, so a busy
                // or erroring device stops the receipt before it is started.
                Check();

                StartReceipt();

                // The chosen type is mapped to the device enum by MapToCleanCashApi in the call
                // below.
                var receiptType = DetermineReceiptType(sendReceiptDto.ReceiptType);

                // Totals use the same two-decimal comma format as the tax pairs; the date and ID
                // are passed through as strings unchanged.
                var result = Communication.SendReceipt(
                    sendReceiptDto.ReceiptDate,
                    sendReceiptDto.ReceiptId,
                    receiptType.MapToCleanCashApi(),
                    sendReceiptDto.BruttoTotal.ToString("0.00", numberFormatInfo),
                    sendReceiptDto.BruttoNegativeTotal.ToString("0.00", numberFormatInfo),
                    strTaxRateAndTaxAmt[0],
                    strTaxRateAndTaxAmt[1],
                    strTaxRateAndTaxAmt[2],
                    strTaxRateAndTaxAmt[3]);

                // Returns the control code on Ok and throws otherwise, so SendReceipt never
                // returns after a failed send.
                var transactionControlCode = ProcessSendReceiptResult(result,sendReceiptDto);

                return transactionControlCode;
            }
            finally
            {
                Close();

                Logger.Trace($"{FiscalizationControlImplementationName}.{nameof(SendReceipt)}:: END");
            }
        }

        /// <summary>
        /// Determines the receipt type to be registered with the fiscal device.
        /// </summary>
        protected ReceiptType DetermineReceiptType(ReceiptType typeToBeRegistered)
        {
            // A copy stays a copy even in test mode.
            if (typeToBeRegistered == ReceiptType.Copy)
                return ReceiptType.Copy;

            // Otherwise TestMode overrides the requested type: ProForma with TestMode on becomes
            // Training, and with TestMode off any type passes through.
            return _settings.TestMode ? ReceiptType.Training : typeToBeRegistered;
        }

        /// <summary>
        ///     Check if the device is ready.
        /// </summary>
        /// <exception cref="DeviceException">Thrown on error.</exception>
        private void Check()
        {
            // On a busy status, attempts 1 and 2 wait one interval and let the loop poll again;
            // attempt 3 throws DeviceNotAvailable.
            void ProcessIfBusy(int attempt)
            {
                if (attempt < 3)
                {
                    Logger.Warn("The device is busy, will wait 1s and check again (attempt {0}/3).", attempt);
                    Thread.Sleep(_checkStatusInterval);
                }
                else
                {
                    Logger.Error(
                        "The fiscalization control device is still busy (attempt {0}/3). Process will be stopped.",
                        attempt);
                    throw new
                        DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.FiscalizationControl,
                            ErrorCodeEnum.DeviceNotAvailable));
                }
            }

            // Applies the same retry rule to warning statuses such as a nearly full journal, with
            // the device's LastError in the log.
            void ProcessIfNonFatalError(int attempt)
            {
                if (attempt < 3)
                {
                    Logger.Warn(
                        $"The device reports error {Communication.LastError}, will wait 1s and check again (attempt {attempt}/3).");
                    Thread.Sleep(_checkStatusInterval);
                }
                else
                {
                    Logger.Error(
                        $"The device still reports error {Communication.LastError} (attempt {attempt}/3). Process will be stopped.");
                    throw new
                        DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.FiscalizationControl,
                            ErrorCodeEnum.DeviceNotAvailable));
                }
            }

            // Malfunction is not retried: it logs the device's status code list and throws
            // Malfunction on the first poll that reports it.
            void ProcessIfFatalError()
            {
                Logger.Error(
                    $"{FiscalizationControlImplementationName}.{nameof(Check)}:: The device seems to be broken, check the status code list below:{Environment.NewLine}{Communication.LastUnitStatusCodeList}");
                throw new
                    DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.FiscalizationControl,
                        FiscalizationControlErrorCodeEnum.Malfunction));
            }

            // Attempt numbers start at 1, so the local functions' attempt < 3 test allows two
            // waits before the third report throws.
            const int maxAttempts = 3;
            for (var i = 1; i <= maxAttempts; i++)
            {
                // A failing CheckStatus call is not retried, unlike a busy or warning status
                // reported by a successful call; it throws UnableToCallDevice at once.
                var result = Communication.CheckStatus();

                if (result != CommunicationResult.Ok)
                {
                    // Read through the guarded helper, so a throwing LastExtendedError property
                    // cannot hide the status error being reported.
                    var lastExtendedError = GetSafeCommunicationLastExtendedError();
                    var msg = CheckStatusResultErrorExtendedMsg.TryGetValue(result, out var errorExtended)
                        ? $"Could not check the device's status: {result} and last extended error: {lastExtendedError} ({errorExtended})."
                        : $"Could not check the device's status: {result} and last extended error: {lastExtendedError}.";
                    Logger.Error(msg);
                    throw new
                        DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.FiscalizationControl,
                            FiscalizationControlErrorCodeEnum.UnableToCallDevice));
                }

                // ReSharper disable once SwitchStatementMissingSomeCases
                switch (Communication.LastUnitStatus)
                {
                    // Only a ready status ends the poll without an exception.
                    case CommunicationStatus.Ok:
                        return;

                    case CommunicationStatus.DeviceBusy:
                        ProcessIfBusy(i);
                        continue;

                    case CommunicationStatus.ReceiptJournalNearlyFull:
                    case CommunicationStatus.DisplayEnabled:
                    case CommunicationStatus.ReceiptJournalAlmostFull:
                        ProcessIfNonFatalError(i);
                        continue;

                    case CommunicationStatus.Malfunction:
                        ProcessIfFatalError();
                        continue;
                }
            }
        }

        /// <summary>
        /// Returns the extended error as text for log messages, or null if Communication is null or
        /// reading the property throws.
        /// </summary>
        private string GetSafeCommunicationLastExtendedError()
        {
            try
            {
                return Communication?.LastExtendedError.ToString();
            }
            catch (Exception exception)
            {
                // The exception is logged and swallowed, so the caller still throws its own
                // DeviceException with a null in the message.
                Logger.Error(exception, "Exception occurred when getting the CleanCash LastExtendedError value");
                return null;
            }
        }

        /// <summary>
        ///     Start a new receipt.
        /// </summary>
        /// <exception cref="DeviceException">Thrown on error.</exception>
        private void StartReceipt()
        {
            // Runs after Check has seen a ready status; any non-Ok result aborts the receipt with
            // NotAbleToRegisterReceipt.
            var result = Communication.StartReceipt();
            if (result == CommunicationResult.Ok)
                return;


            Logger.Error($"{FiscalizationControlImplementationName}.{nameof(StartReceipt)}:: Not able to start a new receipt => {result}");
            throw new
                DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.FiscalizationControl,
                    FiscalizationControlErrorCodeEnum.NotAbleToRegisterReceipt));
        }

        /// <summary>
        ///     Closes the device.
        /// </summary>
        /// <returns>True if the device has been closed.</returns>
        private Boolean Close()
        {
            // Called from the finally blocks, so failures are logged and reported as false rather
            // than thrown.
            var result = Communication.Close();

            if (result == CommunicationResult.Ok)
            {
                Logger.Info($"{FiscalizationControlImplementationName}.{nameof(Close)}:: The communication with the device has been closed => {result}.");
                return true;
            }

            Logger.Error(CloseResultErrorExtendedMsg.ContainsKey(result)
                ? $"{FiscalizationControlImplementationName}.{nameof(Close)}:: Could not close the device => {result} {CloseResultErrorExtendedMsg[result]}."
                : $"{FiscalizationControlImplementationName}.{nameof(Close)}:: Could not close the device => {result}.");

            return false;
        }

        /// <summary>
        ///     Open the device.
        /// </summary>
        /// <returns>true if the device is opened.</returns>
        private Boolean Open()
        {
            // Example: ComPort 3, ComBaudRate 9600 and ComFlow N give "COM3:9600,N".
            var connectionString = $"COM{_settings.ComPort}:{_settings.ComBaudRate},{_settings.ComFlow}";

            Logger.Info($"{FiscalizationControlImplementationName}.{nameof(Open)}:: Trying to open the device with the connection string '{connectionString}'.");

            // The result is logged by ProcessOpenResult and returned as a bool.
            var result = Communication.Open(connectionString);

            return ProcessOpenResult(result);
        }


        /// <summary>
        ///     Checks whether the device has been successfully opened.
        /// </summary>
        /// <param name="openResult">The open result.</param>
        /// <returns>True if operation was successful.</returns>
        private Boolean ProcessOpenResult(CommunicationResult openResult)
        {
            if (openResult == CommunicationResult.Ok)
            {
                Logger.Info($"{FiscalizationControlImplementationName}.{nameof(ProcessOpenResult)}:: The communication with the device has been opened => {openResult}.");
                return true;
            }

            // Unknown result codes fall back to the message without the extra text.
            Logger.Error(OpenResultErrorExtendedMsg.ContainsKey(openResult)
                ? $"{FiscalizationControlImplementationName}.{nameof(ProcessOpenResult)}:: Could not open the device => {openResult} {OpenResultErrorExtendedMsg[openResult]}."
                : $"{FiscalizationControlImplementationName}.{nameof(ProcessOpenResult)}:: Could not open the device => {openResult}.");

            return false;
        }

        /// <summary>
        ///     Register a POS.
        /// </summary>
        /// <returns>The registration result.</returns>
        private Boolean RegisterPos()
        {
            Logger.Info($"{FiscalizationControlImplementationName}.{nameof(RegisterPos)}:: Trying to register pos station '{_settings.OrganizationId};{_settings.PosId}'.");

            // Both IDs come straight from settings; the result is logged by ProcessRegisterResult.
            var result = Communication.RegisterPos(_settings.OrganizationId, _settings.PosId);

            return ProcessRegisterResult(result);
        }

        /// <summary>
        ///     Checks whether the POS has been successfully registered.
        /// </summary>
        /// <param name="registerResult">The registration result.</param>
        /// <returns>True if operation was successful.</returns>
        private Boolean ProcessRegisterResult(CommunicationResult registerResult)
        {
            // Returns true on Ok; a failure is logged and returned as false, not thrown.
            if (registerResult == CommunicationResult.Ok)
            {
                Logger.Info($"{FiscalizationControlImplementationName}.{nameof(ProcessRegisterResult)}:: The pos station has been registered => {registerResult}.");
                return true;
            }
            var extendedInformation = string.Empty;
            // The device's LastExtendedError is appended only for parameter errors, and it is read
            // directly rather than through the guarded helper.
            if (registerResult == CommunicationResult.InvalidParameter || registerResult == CommunicationResult.NullParameter)
            {
                extendedInformation = $" ({Communication.LastExtendedError})";
            }
            Logger.Error(RegisterResultErrorExtendedMsg.ContainsKey(registerResult)
                ? $"{FiscalizationControlImplementationName}.{nameof(ProcessRegisterResult)}:: Could not register pos station => {registerResult} {RegisterResultErrorExtendedMsg[registerResult]}{extendedInformation}."
                : $"{FiscalizationControlImplementationName}.{nameof(ProcessRegisterResult)}:: Could not register pos station => {registerResult}{extendedInformation}.");

            return false;
        }

        /// <summary>
        ///     Checks whether the receipt has been successfully sent.
        /// </summary>
        /// <param name="sendReceiptResult">The registration result.</param>
        /// <returns>The transaction control code of the registered receipt.</returns>
        /// <exception cref="DeviceException">Thrown on error.</exception>
        private string ProcessSendReceiptResult(
            CommunicationResult sendReceiptResult,
            SendReceiptDto sendReceiptDto)
        {
            if (sendReceiptResult == CommunicationResult.Ok)
            {
                // LastControlCode is read here, before the finally block in SendReceipt closes the
                // port.
                var transactionControlCode = Communication.LastControlCode;
                Logger.Info($"{FiscalizationControlImplementationName}.{nameof(ProcessSendReceiptResult)}:: The receipt {sendReceiptDto.ReceiptId} has been registered with the code {transactionControlCode}.");
                return transactionControlCode;
            }

            var extendedInformation = string.Empty;

            // As with registration, parameter errors add the device's LastExtendedError to the log
            // message.
            if (sendReceiptResult == CommunicationResult.InvalidParameter || sendReceiptResult == CommunicationResult.NullParameter)
            {
                extendedInformation = $"({Communication.LastExtendedError})";
            }

            Logger.Error(SendReceiptResultErrorExtendedMsg.ContainsKey(sendReceiptResult)
                ? $"{FiscalizationControlImplementationName}.{nameof(ProcessSendReceiptResult)}:: Registration of the receipt {sendReceiptDto.ReceiptId} has failed => {sendReceiptResult} {SendReceiptResultErrorExtendedMsg[sendReceiptResult]}{extendedInformation}."
                : $"{FiscalizationControlImplementationName}.{nameof(ProcessSendReceiptResult)}:: Registration of the receipt {sendReceiptDto.ReceiptId} has failed => {sendReceiptResult}{extendedInformation}.");

            // Every non-Ok send result ends here, so callers see NotAbleToRegisterReceipt for all
            // send failures.
            throw new
                DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.FiscalizationControl,
                    FiscalizationControlErrorCodeEnum.NotAbleToRegisterReceipt));
        }

        #endregion
    }
}
