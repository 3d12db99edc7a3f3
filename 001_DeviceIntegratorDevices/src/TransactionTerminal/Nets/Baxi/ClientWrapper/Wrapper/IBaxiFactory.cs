/*
 * Supplies IBaxi instances through a single parameterless Create call.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Wrapper;

public interface IBaxiFactory
{
    IBaxi Create();
}
