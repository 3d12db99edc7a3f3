/*
 * Immutable holder for four custom text lines of a transaction response. Each line is stored
 * exactly as passed to the public constructor, and the private parameterless constructor leaves
 * all four null.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes.TransactionInformations
{
    public sealed class CustomLines
    {
        public string CustomLine1 { get; private set; }
        public string CustomLine2 { get; private set; }
        public string CustomLine3 { get; private set; }
        public string CustomLine4 { get; private set; }

        private CustomLines(){ }

        public CustomLines(string customLine1, string customLine2, string customLine3, string customLine4)
        {
           CustomLine1 = customLine1;
           CustomLine2 = customLine2;
           CustomLine3 = customLine3;
           CustomLine4 = customLine4;
        }
    }
}
