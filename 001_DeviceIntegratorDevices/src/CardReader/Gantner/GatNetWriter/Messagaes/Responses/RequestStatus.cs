/*
 * Outcome part of each response. The code shown checks only Successful and uses it to decide
 * whether to use the payload.
 */
namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Responses
{
    public class RequestStatus
    {
        public bool Successful { get; set; }
        public bool Cancelled { get; set; }
        public string ResultText { get; set; }
        public int ResultCode { get; set; }
        public string[] Errors { get; set; }
        public string[] Warnings { get; set; }
    }
}
