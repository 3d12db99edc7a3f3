namespace DeviceIntegrator.Devices.AccessServer.Remote;

using System.ServiceModel;

/// <summary>
/// Sessions are not allowed, which matches the new channel per call in AccessServerChannelFactory.
/// </summary>
[ServiceContract(SessionMode = SessionMode.NotAllowed)]
public interface IGateService
{
    [OperationContract]
    bool AccessGate(string sessionId, string gateName, long userId);

    /// <summary>
    /// AccessServer sends state 0 through this operation to close a gate.
    /// </summary>
    [OperationContract]
    bool SetGateState(string sessionId, string gateName, int state);

    [OperationContract]
    bool OpenGate(string sessionId, string gateName, int time);

    [OperationContract]
    bool OpenGateAndPrintTicket(string sessionId, string gateName, int time);

    /// <summary>
    /// AccessServer reads a null result as no fingerprint reader being connected.
    /// </summary>
    [OperationContract]
    EnrollFingerprintResult EnrollFingerprint(string deviceId);

    [OperationContract]
    EnrollFingerprintResult EnrollFingerprintWith1Image(string deviceId, byte[] image);

    [OperationContract]
    EnrollFingerprintResult EnrollFingerprintWith2Image(string deviceId, byte[] image1, byte[] image2);
}
