/*
 * Payload with a single result string, used by several responses.
 */
namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Responses
{
    public class ResultParameter
    {
        public string Result { get; set; }
    }
}
