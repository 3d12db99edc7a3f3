/*
 * Holds the batch summary figures of an end-of-day run, which are bound to the end-day report as
 * BatchResultDataSet. Date and time are kept as strings.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Dto
{
    public class BatchResult
    {
        public decimal Amount { get; set; }
        public long Count { get; set; }
        public long BatchStatus { get; set; }
        public long AcquierIdenfifier { get; set; }
        public long BatchNumber { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public int PrintingIndicator { get; set; }
        public string Tid { get; set; }
        public long SeqNumber { get; set; }
        public long CashIdentifier { get; set; }
    }
}
