/*
 * WCF contract for the remote gate service. Sessions are not allowed, so each operation call
 * stands on its own.
 */
namespace DeviceIntegrator.Devices.AccessServer.Remote;

using System.ServiceModel;

[ServiceContract(Name = "GateService", SessionMode = SessionMode.NotAllowed)]
public partial interface IGateService
{
    [OperationContract]
    bool AccessGate(string sessionId, string gateName, long userId);

    [OperationContract]
    bool OpenGateAndPrintTicket(string sessionId, string gateName, int time);
}
