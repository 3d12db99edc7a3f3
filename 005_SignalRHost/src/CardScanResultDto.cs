namespace SignalRHost
{
    /// <summary>
    /// Result of a card scan holding only a success flag.
    /// </summary>
    public class CardScanResultDto
    {
        /// <summary>
        /// skan się udał
        /// </summary>
        public bool IsSuccess { set; get; }
    }
}
