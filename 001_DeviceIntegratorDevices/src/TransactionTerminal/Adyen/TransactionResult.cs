/*
 * Turns a payment reply into a transaction result. Every value is read on demand from the stored
 * response through null-conditional chains, so a null or partial reply gives NotAuthorised, zero,
 * empty strings or no card instead of throwing. On failure, ErrorMessage builds readable text from
 * the result and the percent-escaped AdditionalResponse.
 */
using System;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Common;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Payment;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;
using DeviceIntegrator.Infrastructure.Extension;
using System.Linq;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen
{
    public class TransactionResult : ITransactionResult
    {
        private readonly PaymentResponse _response;

        public TransactionResult(PaymentResponse response)
        {
            _response = response;
        }
        
        public decimal CollectedAmount => _response?.PaymentResult?.AmountsResp?.AuthorizedAmount ?? default;

        public TransactionStatusOut TransactionStatusOut => _response?.Response?.Result == ResultEnum.Success.ToString()
            ? TransactionStatusOut.Authorised
            : TransactionStatusOut.NotAuthorised;

        public string GetPaymentNumber() => _response?.PoiData?.PoiTransactionId?.TransactionId ?? string.Empty;

        public bool VerifyIsSuccess() => TransactionStatusOut == TransactionStatusOut.Authorised;

        public string ErrorMessage
        {
            get
            {
                if(!VerifyIsSuccess())
                {
                    return PrepareErrorMsg();
                }
                return string.Empty;
            }
        }

        public IOptional<CreditCardInfo> CreditCardInfo
        { 
            get
            {
                var cardData = _response?.PaymentResult?.PaymentInstrumentData?.CardData;
                
                // Card information is offered only when a masked PAN is present, and the brand and
                // PAN are both trimmed.
                if(string.IsNullOrWhiteSpace(cardData?.MaskedPan))
                {
                    return Optional<CreditCardInfo>.None();
                }
                return Optional<CreditCardInfo>.Some(new CreditCardInfo(cardData.PaymentBrand.Trim(), cardData.MaskedPan.Trim()));
            }
        }

        public TerminalReceipt TerminalReceipt { get; }

        private string PrepareErrorMsg()
        {
            if(_response==null)
            {
                return "Response is null.";
            }

            // Removes every occurrence of "message=", not only a leading one.
            var adRes = _response.Response?.AdditionalResponse?.Replace("message=", string.Empty) ?? string.Empty;

            // The first piece comes before any '%' and pieces shorter than two characters are not escapes;
            // all of them map to a bare "%", which ends up first after Distinct and is dropped.
            var keys = adRes.Split('%').Select((n, i) => i == 0 || n.Length < 2 ? "%" : "%" + n[..2]).Distinct().ToList();
            // Index 0 always yields the bare "%", so the list is never empty and this call never
            // throws.
            keys.RemoveAt(0);

            foreach(var key in keys)
            {
                // Example: for "message=A%2CB&code=1", the pieces are "A" and "2CB&code=1", the
                // keys reduce to ["%2C"], and each "%2C" is replaced by what HexStringToString
                // returns for "2C".
                adRes = adRes.Replace(key, key.Replace("%", string.Empty).HexStringToString());
            }
            // Runs after the escapes are replaced, so the text it works on already holds the
            // substituted characters.
            adRes = adRes.Replace("&","\n");

            return $"{_response.Response?.Result}: {adRes}";
        }

    }
}
