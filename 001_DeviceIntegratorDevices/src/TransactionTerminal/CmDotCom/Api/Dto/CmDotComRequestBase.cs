/*
 * Lets each request carry the relative URL path it is sent to.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.CmDotCom.Api.Dto
{
    public abstract class CmDotComRequestBase
    {
        public abstract string Endpoint { get; }
    }
}
