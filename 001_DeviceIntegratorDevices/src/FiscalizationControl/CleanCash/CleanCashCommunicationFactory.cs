/*
 * Each Create call returns a new CommunicationClass; the fiscalization control calls it once in
 * its constructor and keeps that object.
 */
using CleanCash_1_1;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.FiscalizationControl.CleanCash
{
    [Dependency]
    public sealed class CleanCashCommunicationFactory : ICleanCashCommunicationFactory
    {
        public ICommunication Create()
        {
            return new CommunicationClass();
        }
    }
}
