/*
 * Maps the reply to /register: a TraC object with a sequence number, a result code, fiscal numbers
 * and the receipt date, each read from its short JSON key.
 */
using System;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonItalyPrinter.EpsonItalyApiClient.Response
{
    public class RegisterTransactionResponse
    {
        [JsonProperty("TraC")]
        public TransactionCompletion TransactionCompletion { get; set; }
    }

    public class TransactionCompletion
    {
        /// <summary>
        /// Non-nullable, so a reply without SQ leaves this at 0.
        /// </summary>
        [JsonProperty("SQ")]
        public int SequenceNumber { get; set; }
        [JsonProperty("Result")]
        public Result Result { get; set; }
        [JsonProperty("Fis")]
        public FiscalData FiscalData { get; set; }
        [JsonProperty("ESR")]
        public SimpleReceiptResult SimpleReceiptResult { get; set; }
    }

    public class Result
    {
        [JsonProperty("RC")]
        public string ResultCode { get; set; }
        [JsonProperty("ErrorCode")]
        public string ErrorCode { get; set; }
    }

    public class FiscalData
    {
        [JsonProperty("FN")]
        public string FiscalNumber { get; set; } //Fiskaliseringsnummer
        [JsonProperty("DN")]
        public string DocumentNumber { get; set; } //Numer dokumentu
        [JsonProperty("ZI")]
        public string ZIndex { get; set; } //Indek Z
        [JsonProperty("ID")]
        public string DeviceSerial { get; set; } //seryjny skarbowy
    }

    public class SimpleReceiptResult
    {
        /// <summary>
        /// Non-nullable, so a missing D leaves DateTime.MinValue rather than null, and an explicit
        /// null D makes Newtonsoft throw.
        /// </summary>
        [JsonProperty("D")]
        public DateTime DateTime { get; set; }
    }

}
