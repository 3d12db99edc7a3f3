/*
 * Locker manager that does nothing, registered through the Device attribute under the
 * LockerManager kind with ILockerManagerSettings as its settings type. Each operation only writes
 * an info log line and then returns a neutral value: AssignCardEx and GetLockerInfoByLockerNumber
 * return null, GetUsedLockers returns an empty array, and Initialize reports success.
 */
using NLog;

using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using Quaratro.Common.Devices;

namespace DeviceIntegrator.Devices.Lockers
{
    [Device(DeviceKind.LockerManager, "DefaultLockerManager", "Default locker manager", new[] { typeof(ILockerManagerSettings) })]
    public class DefaultLockerManager : BaseLockerManager
    {
        private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        #region Constructors

        // The settings are accepted but not stored, so this manager ignores every setting.
        public DefaultLockerManager(ILockerManagerSettings lockerManagerSettings)
        {
        }

        #endregion

        public override void AssignCard(string cardNumber, long lockerId)
        {
            Logger.Info("DefaultLockerManager.AssignCard:: Empty implementation.");
        }

        public override long? AssignCardEx(AssignCardDto assignCardDto)
        {
            Logger.Info("DefaultLockerManager.AssignCardEx:: Empty implementation.");

            // Null signals that no operation id was produced for the assignment.
            return null;
        }

        public override void DetachCard(string lockerNumber, LockerDto locker)
        {
            Logger.Info("DefaultLockerManager.DetachCard:: Empty implementation.");
        }

        public override LockerDto GetLockerInfoByLockerNumber(string lockerNumber)
        {
            Logger.Info("DefaultLockerManager.GetLockerInfoByLockerNumber:: Empty implementation.");

            return null;
        }

        public override LockerDto[] GetUsedLockers()
        {
            Logger.Info("DefaultLockerManager.GetUsedLockers:: Empty implementation.");

            // An empty array rather than null, so callers can iterate the result without a null
            // check.
            return new LockerDto[0];
        }

        public override void Dispose()
        {
            Logger.Info("DefaultLockerManager.InnerDispose:: Empty implementation.");
        }

        public override bool Initialize()
        {
            Logger.Info("DefaultLockerManager.InnerInitialize:: Empty implementation.");

            // Returns true so that startup treats this manager as initialized.
            return true;
        }
    }
}
