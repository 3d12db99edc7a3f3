/*
 * Carries the currency and the requested amount that a payment or refund request asks the terminal
 * to take.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Common
{
    public class AmountsRequest
    {
        public AmountsRequest(string currency, decimal requestedAmount)
        {
            Currency = currency;
            RequestedAmount = requestedAmount;
        }

        public string Currency { get; }
        public decimal RequestedAmount { get; }
    }
}
