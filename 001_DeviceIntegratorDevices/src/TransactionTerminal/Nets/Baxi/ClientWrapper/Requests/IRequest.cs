/*
 * Converts a request into a library argument object; TBaxiType is covariant (out).
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Requests;

public interface IRequest<out TBaxiType> where TBaxiType : class
{
    TBaxiType Transform();
}
