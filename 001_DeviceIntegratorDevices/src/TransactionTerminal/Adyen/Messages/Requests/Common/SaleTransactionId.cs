/*
 * Sale transaction identifier, stamped with the current UTC time when it is built.
 */
using System;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Common
{
    public class SaleTransactionId
    {
        public SaleTransactionId(string transactionId)
        {
            TransactionID = transactionId;
            // The "s" format has no offset, so "Z" is appended to mark UTC, giving
            // yyyy-MM-ddTHH:mm:ssZ.
            TimeStamp = DateTime.UtcNow.ToString("s") + "Z";
        }

        public string TransactionID { get; }
        public string TimeStamp { get; }
    }
}
