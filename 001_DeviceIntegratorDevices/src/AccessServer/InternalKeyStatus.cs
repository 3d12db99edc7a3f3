/*
 * Mutable pair describing whether a card is a key and which locker it is assigned to.
 */
namespace DeviceIntegrator.Devices.AccessServer;

public class InternalKeyStatus
{
    public bool IsKey { get; set; }
    public long? AssignedLockerId { get; set; }
}
