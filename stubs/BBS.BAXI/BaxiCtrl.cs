// Stand-in for the Nets BAXI terminal SDK (a payment terminal): the BaxiCtrl control (a plain class
// here), answering as a control with no terminal attached.
using System;
using BaxiEcrGui;

namespace BBS.BAXI
{
    public class BaxiCtrl
    {
        /// <summary>Returned by the int methods: 0 means the call was refused or did not start.</summary>
        private const int Failed = 0;
        private const int Succeeded = 1;

        /// <summary>Error code of the error event when nothing answers at Open.</summary>
        private const int NoResponseFromTerminal = 7009;

        /// <summary>Method reject code of a call made while the control is not open.</summary>
        private const int NotActive = 7103;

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
        public string Version { get; private set; }
        public string TermType { get; private set; }
        public string TerminalID { get; set; }
        public byte[] TerminalDeviceData_TLD { get; private set; }
        public string MethodRejectInfo { get; private set; }
        public int MethodRejectCode { get; private set; }
        public int UseDisplayTextID { get; set; }
        public int UseExtendedLocalMode { get; set; }
        public string SerialDriver { get; set; }
        public int MsgRouterOn { get; set; }
        public string MsgRouterIpAddress { get; set; }
        public int MsgRouterPort { get; set; }
        public int UseSplitDisplayText { get; set; }
        public string TerminalSwVersion { get; private set; }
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
        public int EnableEcrForm { get; set; }
        public string EcrFormLanguage { get; set; }

        /// <summary>
        /// Nothing is attached: the error event tells so, and the open fails.
        /// </summary>
        public int Open()
        {
            RaiseError(NoResponseFromTerminal, "No response from terminal");
            return Failed;
        }

        public int Close() => Succeeded;

        public bool IsOpen() => false;

        public void DeallocateEcrWindow()
        {
        }

        public void StartEcrWindow(bool isBankMode)
        {
        }

        public int Admin(AdministrationArgsEcr a) => RejectNotActive();
        public int SendJsonPinByPassEcr(SendJsonArgsEcr a) => RejectNotActive();
        public int Administration(AdministrationArgs args) => RejectNotActive();
        public int TransferAmount(TransferAmountArgs args) => RejectNotActive();
        public int SendTLD(SendTldArgs args) => RejectNotActive();
        public int SendJson(SendJsonArgs jsonArgs) => RejectNotActive();
        public int TransferCardData(TransferCardDataArgs args) => RejectNotActive();
        public int BiBAdministration(BiBAdministrationArgs args) => RejectNotActive();
        public int BiBTransaction(BiBTransactionArgs args) => RejectNotActive();
        public int sendPendingPrintJsonMsg() => RejectNotActive();

        public void cleanUpJsonMessagesToSendList()
        {
        }

        /// <summary>No TLD data has come from a terminal, so no tag is found.</summary>
        public bool GetTLDTag(byte[] wantedTldTag, byte[] tldBuffer, out byte[] wantedTldTagValue)
        {
            wantedTldTagValue = Array.Empty<byte>();
            return false;
        }

        /// <summary>No companion is paired.</summary>
        public string GetFirstPairedCompanionAddress() => string.Empty;

        public bool ActivateCompanion(string address) => false;

        private void RaiseError(int errorCode, string errorString) => OnError?.Invoke(this, new BaxiErrorEventArgs { ErrorCode = errorCode, ErrorString = errorString });

        private int RejectNotActive()
        {
            MethodRejectCode = NotActive;
            MethodRejectInfo = "Not active: the terminal is not open";
            return Failed;
        }
    }
}
