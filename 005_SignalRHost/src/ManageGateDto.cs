/*
 * Names a gate and one of four actions: three open variants or close.
 */
namespace SignalRHost
{
    public class ManageGateDto
    {
        public enum GateAction
        {
            OpenShort, OpenGroup, OpenLong, Close
        }
        public string Gate { set; get; }
        public GateAction Action { set; get; }
    }
}
