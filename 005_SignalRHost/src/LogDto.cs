/*
 * Wraps a single log message string as settable data.
 */
namespace SignalRHost
{
    public class LogDto
    {
        public string Message { set; get; }
    }
}
