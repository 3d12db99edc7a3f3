/*
 * Input for PrintReceiptLogger: the transaction and device identities, the request time, and
 * key-value pairs copied into a new receipt row.
 */
namespace DeviceIntegrator.Infrastructure.LocalDB
{
    public class ReceiptLoggerDto
    {
        public DateTime PrintRequestTime { get; set; }

        public string TransactionId { get; set; }

        public string DeviceIdentity { get; set; }

        public IList<KeyValueStruct> AdditionalData { get; set; }
    }
}
