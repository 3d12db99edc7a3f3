/*
 * Carries a LEGIC status together with the card data string; the error factory sets only the
 * status and leaves Data null.
 */
namespace DeviceIntegrator.Devices.CardReader.EvoLegic.LegicSdk
{
    public class LegicReadCardResult
    {
        public static LegicReadCardResult CreateErrorResult(LegicResultStatus status)
        {
            return new LegicReadCardResult() { LegicStatus = status };
        }

        public LegicResultStatus LegicStatus { get; set; }
        public string Data { get; set; }
    }
}
