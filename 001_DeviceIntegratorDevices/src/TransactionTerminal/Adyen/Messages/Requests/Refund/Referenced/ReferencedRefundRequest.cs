/*
 * Reversal request body that points at an earlier terminal transaction and reverses an amount,
 * always with the reason MerchantCancel.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base.Converter;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Common;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Refund;
using DeviceIntegrator.Infrastructure.Extension;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Refund.Referenced
{
    public class ReferencedRefundRequest : IAdyenRequest
    {
        private const string MERCHANT_CANCEL = "MerchantCancel";
        
        public ReferencedRefundRequest(Refunds.RefundRequest request)
        {
            // The incoming TransactionId becomes this reversal's own sale id, while PaymentNumber
            // names the transaction being reversed; the two ids go into different blocks and must
            // not be swapped.
            SaleData = new SaleData(request.TransactionId);
            OriginalPoiTransaction = new OriginalPoiTransaction(request.PaymentNumber);
            ReversalReason = MERCHANT_CANCEL;
            ReversedAmount = request.Amount;
        }

        [JsonProperty("OriginalPOITransaction")]
        public OriginalPoiTransaction OriginalPoiTransaction { get; }
        public string ReversalReason { get; }

        /// <summary>
        /// Serialized through DecimalFormatConverter instead of the default decimal output.
        /// </summary>
        [JsonConverter(typeof(DecimalFormatConverter))]
        public decimal ReversedAmount { get; set; }
        public SaleData SaleData { get; set; }
    }
}
