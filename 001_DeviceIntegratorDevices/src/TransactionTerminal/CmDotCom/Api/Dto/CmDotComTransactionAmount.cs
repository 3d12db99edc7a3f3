/*
 * Money value paired with a currency that must name a member of the currency enum.
 */
using DeviceIntegrator.Devices.TransactionTerminal.CmDotCom.Api.Enum;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace DeviceIntegrator.Devices.TransactionTerminal.CmDotCom.Api.Dto
{
    public class CmDotComTransactionAmount
    {
        public CmDotComTransactionAmount(decimal value, string currency)
        {
            // Parsing is case-insensitive, so lower-case text matches an upper-case member name.
            // An invalid currency throws before anything is sent. Enum.TryParse also accepts
            // numeric text.
            if(!System.Enum.TryParse<CmDotComTransactionCurrencyEnum>(currency, true, out var parsedCurrency))
            {
                var choices = string.Join(", ", System.Enum.GetNames(typeof(CmDotComTransactionCurrencyEnum)));
                throw new ArgumentException("Invalid currency for CmDotCom terminal. Accepted currencies: " + choices, nameof(currency));
            }

            Currency = parsedCurrency;
            Value = value;
        }

        [JsonProperty("value")]
        public decimal Value { get; set; }

        [JsonProperty("currency")]
        [JsonConverter(typeof(StringEnumConverter))]
        public CmDotComTransactionCurrencyEnum Currency { get; }
    }
}
