/*
 * Carries a single settable card number as request data.
 */
namespace SignalRHost
{
    public class GetLockerNumberDto
    {
        public string CardNumber { get; set; }
    }
}
