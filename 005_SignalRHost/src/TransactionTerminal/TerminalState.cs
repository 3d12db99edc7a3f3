namespace SignalRHost.TransactionTerminal
{
    /// <summary>
    /// Stan terminalu bankowego. 
    /// </summary>
    public class TerminalState
    {
        /// <summary>
        /// True if terminal is powered on, otherwise false.
        /// </summary>
        public bool IsActive { set; get; }

        /// <summary>
        /// True if configuration was loaded. 
        /// </summary>
        public bool IsConfigured { set; get; }
    }
}
