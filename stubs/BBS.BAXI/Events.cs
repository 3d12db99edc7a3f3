// Stand-in for the Nets BAXI terminal SDK (a payment terminal): the control's events, their
// handlers and arguments.
using System;

namespace BBS.BAXI
{
    public delegate void DisplayTextEventHandler(object sender, DisplayTextEventArgs e);
    public delegate void TerminalReadyEventHandler(object sender, TerminalReadyEventArgs e);
    public delegate void PrintTextEventHandler(object sender, PrintTextEventArgs e);
    public delegate void LocalModeEventHandler(object sender, LocalModeEventArgs e);
    public delegate void BaxiErrorEventHandler(object sender, BaxiErrorEventArgs e);
    public delegate void JsonReceivedHandler(object sender, JsonReceivedArgs e);
    public delegate void LastFinancialResultEventHandler(object sender, EventArgs e);
    public delegate void TLDReceivedHandler(object sender, EventArgs e);
    public delegate void StdRspReceivedHandler(object sender, EventArgs e);
    public delegate void BarcodeReaderEventHandler(object sender, EventArgs e);
    public delegate void ActivateBTCompanionEventHandler(object sender, EventArgs e);

    public class DisplayTextEventArgs : EventArgs
    {
        public string DisplayText { get; set; }
    }

    public class TerminalReadyEventArgs : EventArgs
    {
    }

    public class PrintTextEventArgs : EventArgs
    {
        public string PrintText { get; set; }
    }

    public class JsonReceivedArgs : EventArgs
    {
        public string JsonString { get; set; }
    }

    public class BaxiErrorEventArgs : EventArgs
    {
        public int ErrorCode { get; set; }
        public string ErrorString { get; set; }
    }

    /// <summary>The result of a transaction or administration, as the terminal reports it.</summary>
    public class LocalModeEventArgs : EventArgs
    {
        public string LocalModeResultData { get; set; }
        public int Result { get; set; }
        public int AccumulatorUpdate { get; set; }
        public int IssuerId { get; set; }
        public string TruncatedPan { get; set; }
        public string Timestamp { get; set; }
        public int VerificationMethod { get; set; }
        public string SessionNumber { get; set; }
        public string StanAuth { get; set; }
        public string SequenceNumber { get; set; }
        public int TotalAmount { get; set; }
        public int RejectionSource { get; set; }
        public string RejectionReason { get; set; }
        public int TipAmount { get; set; }
        public int SurchargeAmount { get; set; }
        public string TerminalID { get; set; }
        public string AcquirerMerchantID { get; set; }
        public string CardIssuerName { get; set; }
        public string ResponseCode { get; set; }
        public string TCC { get; set; }
        public string AID { get; set; }
        public string TVR { get; set; }
        public string TSI { get; set; }
        public string ATC { get; set; }
        public string AED { get; set; }
        public string IAC { get; set; }
        public string OrganisationNumber { get; set; }
        public string BankAgent { get; set; }
        public string EncryptedPAN { get; set; }
        public string AccountType { get; set; }
        public string OptionalData { get; set; }
        public string XZCounter { get; set; }
    }
}
