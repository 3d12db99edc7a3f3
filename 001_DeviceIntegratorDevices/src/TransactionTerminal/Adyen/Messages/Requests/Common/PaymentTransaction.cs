/*
 * Wraps the amount block of a payment request; the constructor builds the nested AmountsRequest,
 * so callers pass only a currency and an amount.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base.Converter;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Common
{
    public class PaymentTransaction
    {
        public PaymentTransaction(string currency, decimal requestedAmount)
        {
            AmountsReq = new AmountsRequest(currency, requestedAmount);
        }

        public AmountsRequest AmountsReq { get; }
    }
}
