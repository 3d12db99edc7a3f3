/*
 * The two states of an instance: Active, or Dead after too many failed update attempts.
 */
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.PosCommunication;

namespace DeviceIntegrator.Infrastructure.ApplicationManager
{
    public enum InstanceStatus
    {
        Active,

        Dead,
    }
}
