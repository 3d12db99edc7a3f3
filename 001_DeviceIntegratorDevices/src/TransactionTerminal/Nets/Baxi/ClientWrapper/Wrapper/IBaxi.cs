/*
 * Declares over the BBS.BAXI types an interface for a terminal library instance: eleven events
 * deliver display and print text, local mode, results, errors and received TLD, JSON and barcode
 * data; get/set properties carry connection, logging and feature settings; and most commands
 * return an int, with MethodRejectCode and MethodRejectInfo available for reading.
 */
using BBS.BAXI;

namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Wrapper;

public interface IBaxi
{
    event DisplayTextEventHandler OnDisplayText;
    event TerminalReadyEventHandler OnTerminalReady;
    event PrintTextEventHandler OnPrintText;
    event LocalModeEventHandler OnLocalMode;
    event LastFinancialResultEventHandler OnLastFinancialResult;
    event BaxiErrorEventHandler OnError;
    event TLDReceivedHandler OnTLDReceived;
    event StdRspReceivedHandler OnStdRsp;
    event JsonReceivedHandler OnJsonReceived;
    event BarcodeReaderEventHandler OnBarcodeReader;
    event ActivateBTCompanionEventHandler OnActivateBTCompanion;
    string LogFilePrefix { get; set; }
    string LogFilePath { get; set; }
    string HostIpAddress { get; set; }
    string VendorInfoExtended { get; set; }
    int TraceLevel { get; set; }
    int BaudRate { get; set; }
    int ComPort { get; set; }
    string DeviceString { get; set; }
    int HostPort { get; set; }
    int IndicateEotTransaction { get; set; }
    int CutterSupport { get; set; }
    int PrinterWidth { get; set; }
    int DisplayWidth { get; set; }
    int PowerCycleCheck { get; set; }
    int TidSupervision { get; set; }
    int AutoGetCustomerInfo { get; set; }
    int TerminalReady { get; set; }
    /// <summary>
    /// Version, TermType, TerminalSwVersion, TerminalDeviceData_TLD, MethodRejectInfo and
    /// MethodRejectCode are get-only; every other property can also be set.
    /// </summary>
    string Version { get; }
    string TermType { get; }
    string TerminalID { get; set; }
    byte[] TerminalDeviceData_TLD { get; }
    string MethodRejectInfo { get; }
    /// <summary>
    /// This int can be cast to MethodRejectCodes, whose members include names matching the
    /// properties here, for example 7402 LogFilePath and 7407 COMPort.
    /// </summary>
    int MethodRejectCode { get; }
    int UseDisplayTextID { get; set; }
    int UseExtendedLocalMode { get; set; }
    string SerialDriver { get; set; }
    int MsgRouterOn { get; set; }
    string MsgRouterIpAddress { get; set; }
    int MsgRouterPort { get; set; }
    int UseSplitDisplayText { get; set; }
    string TerminalSwVersion { get; }
    int Use2KBuffer { get; set; }
    int SocketListener { get; set; }
    string SocketListenerAddress { get; set; }
    int SocketListenerPort { get; set; }
    int LogAutoDeleteDays { get; set; }
    int AlwaysUseTotalAmountInExtendedLM { get; set; }
    string ClientID { get; set; }
    string MultiInstanceConfigFile { get; set; }
    int UseMultiInstance { get; set; }
    int BluetoothTunnel { get; set; }
    int MobileInfra { get; set; }
    string MerchantUrl { get; set; }
    string PaymentUrl { get; set; }
    string MerchantId { get; set; }
    string Token { get; set; }
    string BeaconServiceUUID { get; set; }
    string CurrencyCode { get; set; }
    string BLESerialPort { get; set; }
    int LedEnabled { get; set; }
    int UseMultiCurrency { get; set; }
    string MultiCurrencyPath { get; set; }
    int PreventLoyaltyFromPurchase { get; set; }
    int PinByPass { get; set; }
    int EnableEcrForm { get; set; }
    string EcrFormLanguage { get; set; }
    int Open();
    int Close();
    void DeallocateEcrWindow();
    bool IsOpen();
    /// <summary>
    /// Admin and SendJsonPinByPassEcr take BaxiEcrGui nested argument types, while Administration
    /// and SendJson take the plain BBS.BAXI argument types.
    /// </summary>
    int Admin(BaxiEcrGui.AdministrationArgsEcr a);
    int SendJsonPinByPassEcr(BaxiEcrGui.SendJsonArgsEcr a);
    int Administration(AdministrationArgs args);
    int TransferAmount(TransferAmountArgs args);
    void StartEcrWindow(bool isBankMode);
    int SendTLD(SendTldArgs args);
    int SendJson(SendJsonArgs jsonArgs);
    int TransferCardData(TransferCardDataArgs args);
    int BiBAdministration(BiBAdministrationArgs args);
    int BiBTransaction(BiBTransactionArgs args);
    /// <summary>
    /// The bool result pairs with the out value wantedTldTagValue in the try pattern;
    /// TerminalDeviceData_TLD is a byte[] of the type tldBuffer takes.
    /// </summary>
    bool GetTLDTag(byte[] wantedTldTag, byte[] tldBuffer, out byte[] wantedTldTagValue);
    /// <summary>
    /// This returns a string of the type that ActivateCompanion accepts as its address.
    /// </summary>
    string GetFirstPairedCompanionAddress();
    bool ActivateCompanion(string address);
    int sendPendingPrintJsonMsg();
    void cleanUpJsonMessagesToSendList();
}
