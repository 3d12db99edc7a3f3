/*
 * Exposes the SDK control BaxiCtrl through the IBaxi interface, and also provides
 * BaxiNullObjectWrapper, a second IBaxi with no device behind it. BaxiWrapper inherits the control
 * and implements each forwarded IBaxi member explicitly, so a call, event subscription or property
 * access made through IBaxi reaches the base control unchanged and returns its result. A few
 * members are implemented in the wrapper itself with empty bodies or fixed return values.
 * BaxiNullObjectWrapper keeps property values in memory, returns fixed values or does nothing in
 * its methods, and raises none of its events, so code holding an IBaxi can run without a terminal.
 */
using System;
using BaxiEcrGui;
using BBS.BAXI;

namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Wrapper
{
    /// <summary>
    /// Class wrapper around 3rd party library Baxi SDK.
    /// </summary>
    /// <remarks>
    /// As the 3rd party class does not implement IBaxi interface, we need this to allow for testing and easy replacement.
    /// </remarks>
    public class BaxiWrapper : BaxiCtrl, IBaxi
    {
        /// <summary>
        /// Each method below calls the base member of the same name with the same arguments and
        /// returns its result untouched; no logging, locking or error translation is added.
        /// </summary>
        int IBaxi.Open() => Open();

        int IBaxi.Close() => Close();

        /// <summary>
        /// Reports the base control's own state, so it reflects whatever the control tracks after
        /// Open and Close.
        /// </summary>
        bool IBaxi.IsOpen() => IsOpen();

        /// <summary>
        /// Argument objects, such as the TransferAmountArgs built by the request classes, reach the
        /// control without inspection.
        /// </summary>
        int IBaxi.Administration(AdministrationArgs args) => Administration(args);

        int IBaxi.TransferAmount(TransferAmountArgs args) => TransferAmount(args);

        int IBaxi.SendTLD(SendTldArgs args) => SendTLD(args);

        int IBaxi.SendJson(SendJsonArgs jsonArgs) => SendJson(jsonArgs);

        int IBaxi.TransferCardData(TransferCardDataArgs args) => TransferCardData(args);

        int IBaxi.BiBAdministration(BiBAdministrationArgs args) => BiBAdministration(args);

        int IBaxi.BiBTransaction(BiBTransactionArgs args) => BiBTransaction(args);

        /// <summary>
        /// The out array is whatever the base call assigns, and the bool result is passed back as
        /// is.
        /// </summary>
        bool IBaxi.GetTLDTag(byte[] wantedTldTag, byte[] tldBuffer, out byte[] wantedTldTagValue) => GetTLDTag(wantedTldTag, tldBuffer, out wantedTldTagValue);

        /// <summary>
        /// Companion and pending-print calls forward the same way; their return values come
        /// straight from the base control.
        /// </summary>
        string IBaxi.GetFirstPairedCompanionAddress() => GetFirstPairedCompanionAddress();

        bool IBaxi.ActivateCompanion(string address) => ActivateCompanion(address);

        int IBaxi.sendPendingPrintJsonMsg() => sendPendingPrintJsonMsg();

        void IBaxi.cleanUpJsonMessagesToSendList() => cleanUpJsonMessagesToSendList();


        /// <summary>
        /// Each event accessor attaches or detaches the handler on the base control's event, so the
        /// handler runs wherever the control raises it; removing needs the same delegate instance
        /// that was added.
        /// </summary>
        event DisplayTextEventHandler IBaxi.OnDisplayText
        {
            add => OnDisplayText += value;
            remove => OnDisplayText -= value;
        }

        event TerminalReadyEventHandler IBaxi.OnTerminalReady
        {
            add => OnTerminalReady += value;
            remove => OnTerminalReady -= value;
        }

        event PrintTextEventHandler IBaxi.OnPrintText
        {
            add => OnPrintText += value;
            remove => OnPrintText -= value;
        }

        event LocalModeEventHandler IBaxi.OnLocalMode
        {
            add => OnLocalMode += value;
            remove => OnLocalMode -= value;
        }

        event LastFinancialResultEventHandler IBaxi.OnLastFinancialResult
        {
            add => OnLastFinancialResult += value;
            remove => OnLastFinancialResult -= value;
        }

        event BaxiErrorEventHandler IBaxi.OnError
        {
            add => OnError += value;
            remove => OnError -= value;
        }

        event TLDReceivedHandler IBaxi.OnTLDReceived
        {
            add => OnTLDReceived += value;
            remove => OnTLDReceived -= value;
        }
        event StdRspReceivedHandler IBaxi.OnStdRsp
        {
            add => OnStdRsp += value;
            remove => OnStdRsp -= value;
        }
        event JsonReceivedHandler IBaxi.OnJsonReceived
        {
            add => OnJsonReceived += value;
            remove => OnJsonReceived -= value;
        }
        event BarcodeReaderEventHandler IBaxi.OnBarcodeReader
        {
            add => OnBarcodeReader += value;
            remove => OnBarcodeReader -= value;
        }
        event ActivateBTCompanionEventHandler IBaxi.OnActivateBTCompanion
        {
            add => OnActivateBTCompanion += value;
            remove => OnActivateBTCompanion -= value;
        }
        /// <summary>
        /// Properties forward both get and set to the base control, so values are read live, and a
        /// set through IBaxi changes the control's own setting rather than a copy.
        /// </summary>
        string IBaxi.LogFilePrefix
        {
            get => LogFilePrefix;
            set => LogFilePrefix = value;
        }
        string IBaxi.LogFilePath
        {
            get => LogFilePath;
            set => LogFilePath = value;
        }
        string IBaxi.HostIpAddress
        {
            get => HostIpAddress;
            set => HostIpAddress = value;
        }
        string IBaxi.VendorInfoExtended
        {
            get => VendorInfoExtended;
            set => VendorInfoExtended = value;
        }
        /// <summary>
        /// Integer settings such as TraceLevel, BaudRate and ComPort are passed through as given;
        /// the wrapper does no range checking.
        /// </summary>
        int IBaxi.TraceLevel
        {
            get => TraceLevel;
            set => TraceLevel = value;
        }
        int IBaxi.BaudRate
        {
            get => BaudRate;
            set => BaudRate = value;
        }
        int IBaxi.ComPort
        {
            get => ComPort;
            set => ComPort = value;
        }
        string IBaxi.DeviceString
        {
            get => DeviceString;
            set => DeviceString = value;
        }
        int IBaxi.HostPort
        {
            get => HostPort;
            set => HostPort = value;
        }
        int IBaxi.IndicateEotTransaction
        {
            get => IndicateEotTransaction;
            set => IndicateEotTransaction = value;
        }
        int IBaxi.CutterSupport
        {
            get => CutterSupport;
            set => CutterSupport = value;
        }
        int IBaxi.PrinterWidth
        {
            get => PrinterWidth;
            set => PrinterWidth = value;
        }
        int IBaxi.DisplayWidth
        {
            get => DisplayWidth;
            set => DisplayWidth = value;
        }
        int IBaxi.PowerCycleCheck
        {
            get => PowerCycleCheck;
            set => PowerCycleCheck = value;
        }
        int IBaxi.TidSupervision
        {
            get => TidSupervision;
            set => TidSupervision = value;
        }
        int IBaxi.AutoGetCustomerInfo
        {
            get => AutoGetCustomerInfo;
            set => AutoGetCustomerInfo = value;
        }
        /// <summary>
        /// TerminalReady has a setter here, so writing it through IBaxi writes the base control's
        /// value.
        /// </summary>
        int IBaxi.TerminalReady
        {
            get => TerminalReady;
            set => TerminalReady = value;
        }
        /// <summary>
        /// Version, TermType and the other getter-only members expose base values read-only through
        /// IBaxi.
        /// </summary>
        string IBaxi.Version => Version;
        string IBaxi.TermType => TermType;
        string IBaxi.TerminalID
        {
            get => TerminalID;
            set => TerminalID = value;
        }
        /// <summary>
        /// Whatever array the base getter returns is handed back unchanged.
        /// </summary>
        byte[] IBaxi.TerminalDeviceData_TLD => TerminalDeviceData_TLD;
        string IBaxi.MethodRejectInfo => MethodRejectInfo;
        int IBaxi.MethodRejectCode => MethodRejectCode;
        int IBaxi.UseDisplayTextID
        {
            get => UseDisplayTextID;
            set => UseDisplayTextID = value;
        }
        int IBaxi.UseExtendedLocalMode
        {
            get => UseExtendedLocalMode;
            set => UseExtendedLocalMode = value;
        }
        string IBaxi.SerialDriver
        {
            get => SerialDriver;
            set => SerialDriver = value;
        }
        int IBaxi.MsgRouterOn
        {
            get => MsgRouterOn;
            set => MsgRouterOn = value;
        }
        string IBaxi.MsgRouterIpAddress
        {
            get => MsgRouterIpAddress;
            set => MsgRouterIpAddress = value;
        }
        int IBaxi.MsgRouterPort
        {
            get => MsgRouterPort;
            set => MsgRouterPort = value;
        }
        int IBaxi.UseSplitDisplayText
        {
            get => UseSplitDisplayText;
            set => UseSplitDisplayText = value;
        }
        string IBaxi.TerminalSwVersion => TerminalSwVersion;
        int IBaxi.Use2KBuffer
        {
            get => Use2KBuffer;
            set => Use2KBuffer = value;
        }
        int IBaxi.SocketListener
        {
            get => SocketListener;
            set => SocketListener = value;
        }
        string IBaxi.SocketListenerAddress
        {
            get => SocketListenerAddress;
            set => SocketListenerAddress = value;
        }
        int IBaxi.SocketListenerPort
        {
            get => SocketListenerPort;
            set => SocketListenerPort = value;
        }
        int IBaxi.LogAutoDeleteDays
        {
            get => LogAutoDeleteDays;
            set => LogAutoDeleteDays = value;
        }
        int IBaxi.AlwaysUseTotalAmountInExtendedLM
        {
            get => AlwaysUseTotalAmountInExtendedLM;
            set => AlwaysUseTotalAmountInExtendedLM = value;
        }
        string IBaxi.ClientID
        {
            get => ClientID;
            set => ClientID = value;
        }
        string IBaxi.MultiInstanceConfigFile
        {
            get => MultiInstanceConfigFile;
            set => MultiInstanceConfigFile = value;
        }
        int IBaxi.UseMultiInstance
        {
            get => UseMultiInstance;
            set => UseMultiInstance = value;
        }
        int IBaxi.BluetoothTunnel
        {
            get => BluetoothTunnel;
            set => BluetoothTunnel = value;
        }
        int IBaxi.MobileInfra
        {
            get => MobileInfra;
            set => MobileInfra = value;
        }
        string IBaxi.MerchantUrl
        {
            get => MerchantUrl;
            set => MerchantUrl = value;
        }
        string IBaxi.PaymentUrl
        {
            get => PaymentUrl;
            set => PaymentUrl = value;
        }
        string IBaxi.MerchantId
        {
            get => MerchantId;
            set => MerchantId = value;
        }
        string IBaxi.Token
        {
            get => Token;
            set => Token = value;
        }
        string IBaxi.BeaconServiceUUID
        {
            get => BeaconServiceUUID;
            set => BeaconServiceUUID = value;
        }
        string IBaxi.CurrencyCode
        {
            get => CurrencyCode;
            set => CurrencyCode = value;
        }
        string IBaxi.BLESerialPort
        {
            get => BLESerialPort;
            set => BLESerialPort = value;
        }
        int IBaxi.LedEnabled
        {
            get => LedEnabled;
            set => LedEnabled = value;
        }
        int IBaxi.UseMultiCurrency
        {
            get => UseMultiCurrency;
            set => UseMultiCurrency = value;
        }
        string IBaxi.MultiCurrencyPath
        {
            get => MultiCurrencyPath;
            set => MultiCurrencyPath = value;
        }
        int IBaxi.PreventLoyaltyFromPurchase
        {
            get => PreventLoyaltyFromPurchase;
            set => PreventLoyaltyFromPurchase = value;
        }
        int IBaxi.PinByPass
        {
            get => PinByPass;
            set => PinByPass = value;
        }
        /// <summary>
        /// These two are auto-properties declared in this class, so values set here live only in
        /// the wrapper and are not passed to the base control.
        /// </summary>
        public int EnableEcrForm { get; set; }
        public string EcrFormLanguage { get; set; }

        /// <summary>
        /// Empty body: calling it has no effect.
        /// </summary>
        public void DeallocateEcrWindow()
        {

        }

        /// <summary>
        /// Returns 0 without using the argument or calling the base control.
        /// </summary>
        public int Admin(AdministrationArgsEcr a)
        {
            return 0;
        }

        /// <summary>
        /// Returns 0 without using the argument or calling the base control.
        /// </summary>
        public int SendJsonPinByPassEcr(SendJsonArgsEcr a)
        {
            return 0;
        }

        /// <summary>
        /// isBankMode is ignored and nothing is started.
        /// </summary>
        public void StartEcrWindow(bool isBankMode)
        {
            
        }
    }

    /// <summary>
    /// An IBaxi with no device behind it: it needs no constructor arguments, every property is an
    /// in-memory auto-property, and its methods return fixed values without side effects.
    /// </summary>
    public class BaxiNullObjectWrapper : IBaxi
    {
        /// <summary>
        /// Events are declared but never raised in this class; handlers can subscribe and stay
        /// referenced, but none is ever invoked.
        /// </summary>
        public event DisplayTextEventHandler OnDisplayText;
        public event TerminalReadyEventHandler OnTerminalReady;
        public event PrintTextEventHandler OnPrintText;
        public event LocalModeEventHandler OnLocalMode;
        public event LastFinancialResultEventHandler OnLastFinancialResult;
        public event BaxiErrorEventHandler OnError;
        public event TLDReceivedHandler OnTLDReceived;
        public event StdRspReceivedHandler OnStdRsp;
        public event JsonReceivedHandler OnJsonReceived;
        public event BarcodeReaderEventHandler OnBarcodeReader;
        public event ActivateBTCompanionEventHandler OnActivateBTCompanion;
        /// <summary>
        /// Settable properties keep the last value assigned and start at null or 0.
        /// </summary>
        public string LogFilePrefix { get; set; }
        public string LogFilePath { get; set; }
        public string HostIpAddress { get; set; }
        public string VendorInfoExtended { get; set; }
        public int TraceLevel { get; set; }
        public int BaudRate { get; set; }
        public int ComPort { get; set; }
        public string DeviceString { get; set; }
        public int HostPort { get; set; }
        public int IndicateEotTransaction { get; set; }
        public int CutterSupport { get; set; }
        public int PrinterWidth { get; set; }
        public int DisplayWidth { get; set; }
        public int PowerCycleCheck { get; set; }
        public int TidSupervision { get; set; }
        public int AutoGetCustomerInfo { get; set; }
        public int TerminalReady { get; set; }
        /// <summary>
        /// Get-only properties with no initializer and no constructor to set them: Version,
        /// TermType, TerminalDeviceData_TLD, MethodRejectInfo, MethodRejectCode and
        /// TerminalSwVersion always read as null or 0, so callers must handle a null string or
        /// array.
        /// </summary>
        public string Version { get;  }
        public string TermType { get;  }
        public string TerminalID { get; set; }
        public byte[] TerminalDeviceData_TLD { get;  }
        public string MethodRejectInfo { get;  }
        public int MethodRejectCode { get;  }
        public int UseDisplayTextID { get; set; }
        public int UseExtendedLocalMode { get; set; }
        public string SerialDriver { get; set; }
        public int MsgRouterOn { get; set; }
        public string MsgRouterIpAddress { get; set; }
        public int MsgRouterPort { get; set; }
        public int UseSplitDisplayText { get; set; }
        public string TerminalSwVersion { get;}
        public int Use2KBuffer { get; set; }
        public int SocketListener { get; set; }
        public string SocketListenerAddress { get; set; }
        public int SocketListenerPort { get; set; }
        public int LogAutoDeleteDays { get; set; }
        public int AlwaysUseTotalAmountInExtendedLM { get; set; }
        public string ClientID { get; set; }
        public string MultiInstanceConfigFile { get; set; }
        public int UseMultiInstance { get; set; }
        public int BluetoothTunnel { get; set; }
        public int MobileInfra { get; set; }
        public string MerchantUrl { get; set; }
        public string PaymentUrl { get; set; }
        public string MerchantId { get; set; }
        public string Token { get; set; }
        public string BeaconServiceUUID { get; set; }
        public string CurrencyCode { get; set; }
        public string BLESerialPort { get; set; }
        public int LedEnabled { get; set; }
        public int UseMultiCurrency { get; set; }
        public string MultiCurrencyPath { get; set; }
        public int PreventLoyaltyFromPurchase { get; set; }
        public int PinByPass { get; set; }
        /// <summary>
        /// EnableEcrForm and EcrFormLanguage are stored like the other settable properties and
        /// affect nothing.
        /// </summary>
        public int EnableEcrForm { get; set; }
        public string EcrFormLanguage { get; set; }

        /// <summary>
        /// Open and Close report 0 and change nothing, so IsOpen below stays false even after Open.
        /// </summary>
        public int Open() => 0;
        public int Close() => 0;
        public void DeallocateEcrWindow()
        {
        }
        public bool IsOpen() => false;
        /// <summary>
        /// Admin and SendJsonPinByPassEcr return 0, matching BaxiWrapper's own versions of these
        /// members.
        /// </summary>
        public int Admin(AdministrationArgsEcr a)
        {
            return 0;
        }

        public int SendJsonPinByPassEcr(SendJsonArgsEcr a)
        {
            return 0;
        }

        /// <summary>
        /// Terminal commands return 0 and ignore their arguments. No event follows, so code waiting
        /// for a terminal callback after a command is never woken by this class.
        /// </summary>
        public int Administration(AdministrationArgs args) => 0;
        public int TransferAmount(TransferAmountArgs args) => 0;
        /// <summary>
        /// Does nothing, as in BaxiWrapper.
        /// </summary>
        public void StartEcrWindow(bool isBankMode)
        {
            
        }
        public int SendTLD(SendTldArgs args) => 0;
        public int SendJson(SendJsonArgs jsonArgs) => 0;
        public int TransferCardData(TransferCardDataArgs args) => 0;
        public int BiBAdministration(BiBAdministrationArgs args) => 0;
        public int BiBTransaction(BiBTransactionArgs args) => 0;
        /// <summary>
        /// Always reports success with a zero-length value, so a caller that trusts the true result
        /// gets an empty, non-null array whatever tag it asked for.
        /// </summary>
        public bool GetTLDTag(byte[] wantedTldTag, byte[] tldBuffer, out byte[] wantedTldTagValue)
        {
            wantedTldTagValue = new byte[0] { };
            return true;
        }
        /// <summary>
        /// Returns an empty string, not null; ActivateCompanion below returns true for any address.
        /// </summary>
        public string GetFirstPairedCompanionAddress() => string.Empty;
        public bool ActivateCompanion(string address) => true;
        /// <summary>
        /// Returns 0 and sends nothing.
        /// </summary>
        public int sendPendingPrintJsonMsg() => 0;
        /// <summary>
        /// Empty body; this class holds no message list to clear.
        /// </summary>
        public void cleanUpJsonMessagesToSendList()
        {
            
        }
    }

}
