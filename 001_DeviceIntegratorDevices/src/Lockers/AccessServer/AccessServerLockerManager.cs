/*
 * Implements the locker manager by forwarding each operation to a remote AccessServer host through
 * a channel factory built in the constructor from the configured address. Each operation logs
 * before and after the remote call and runs that call through the factory's Use method. On any
 * exception it logs the error and rethrows it wrapped in AccessServerDeviceException, with the
 * original as the inner exception. Initialize only checks that an address is configured and opens
 * no connection. Dispose disposes the channel factory.
 */
using System;
using System.Linq;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Devices.AccessServer;
using DeviceIntegrator.Devices.AccessServer.Remote;
using Quaratro.Common.Devices;
using Newtonsoft.Json;
using NLog;

namespace DeviceIntegrator.Devices.Lockers.AccessServer
{
    /// <summary>
    /// A device integration for the locker manager based on the AccessServer access control solution.
    /// </summary>
    [Device(DeviceKind.LockerManager, nameof(AccessServerLockerManager), "AccessServer locker manager",
        typeof(IAccessServerSettings), typeof(ILockerManagerSettings))]
    public class AccessServerLockerManager : BaseLockerManager
    {
        /// <summary>
        /// Read in the constructor to build the factory and again in Initialize to check the
        /// address.
        /// </summary>
        private readonly IAccessServerSettings _accessServerSettings;
        /// <summary>
        /// Created once per manager and shared by all calls; disposed in Dispose.
        /// </summary>
        private readonly AccessServerChannelFactory _accessServerChannelFactory; 

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #region Constructors

        public AccessServerLockerManager(IAccessServerSettings accessServerSettings)
        {
            _accessServerSettings = accessServerSettings;
            // The factory is built even when the address is blank; Initialize is where a blank
            // address is reported.
            _accessServerChannelFactory = new AccessServerChannelFactory(_accessServerSettings.Address);
        }

        #endregion

        #region Implementation of ILockerManager

        public override void AssignCard(String cardNumber, Int64 lockerId)
        {
            // Logging happens before the try, so the attempt is recorded even when the remote call
            // fails.
            Logger.Info("AccessServerLockerManager.AssignCard:: Trying to assign the card {0} to the locker ID {1}.", cardNumber, lockerId);

            try
            {
                Logger.Info("AccessServerLockerManager.AssignCard:: Invoking AssignCard remote method on host.");

                // The locker ID travels as its decimal string form; for example, 42 becomes "42".
                _accessServerChannelFactory.Use(gs => gs.AssignCard(cardNumber, lockerId.ToString()));

                Logger.Info("AccessServerLockerManager.AssignCard:: Remote method AssignCard has been invoked.");
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "AccessServerLockerManager.AssignCard:: Failed to assign the card {0} to the locker ID {1}:\n{2}",
                    cardNumber, lockerId, ex.Message);
                // Any failure, including one from the channel, reaches callers as
                // AccessServerDeviceException carrying the original message and inner exception.
                throw new AccessServerDeviceException(ex.Message, ex);
            }
        }

        public override Int64? AssignCardEx(AssignCardDto assignCardDto)
        {
            Logger.Info("AccessServerLockerManager.AssignCardEx:: Trying to assign the card {0} to the locker ID {1}.",
                assignCardDto.CardNumber, assignCardDto.LockerId);

            try
            {
                Logger.Info("AccessServerLockerManager.AssignCardEx:: Invoking AssignCardEx remote method on host.");

                // An empty string goes in the third argument; the card, locker, user, room and
                // locker number come from the DTO.
                _accessServerChannelFactory.Use(gs => gs.AssignCardEx(assignCardDto.CardNumber, assignCardDto.LockerId,
                    String.Empty,assignCardDto.UserId, assignCardDto.RoomId, assignCardDto.LockerNumber));

                Logger.Info("AccessServerLockerManager.AssignCardEx:: Remote method AssignCardEx has been invoked.");

                // Returns null on success, so callers get no new ID from this implementation.
                return default(Int64?);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "AccessServerLockerManager.AssignCardEx:: Failed to assign the card {0} to the locker ID {1}:\n{2}",
                    assignCardDto.CardNumber, assignCardDto.LockerId, ex.Message);
                throw new AccessServerDeviceException(ex.Message, ex);
            }   
        }

        public override void DetachCard(String cardNumber, LockerDto locker)
        {
            Logger.Info("AccessServerLockerManager.DetachCard:: Trying to detach the card number {0} from the locker ID {1}.",
                cardNumber, locker.LockerId);

            try
            {
                Logger.Info("AccessServerLockerManager.DetachCard:: Invoking DetachCard remote method on host.");

                // Only the locker ID is sent; the card number appears in the logs alone.
                _accessServerChannelFactory.Use(gs => gs.DetachCard(locker.LockerId.ToString()));

                Logger.Info("AccessServerLockerManager.DetachCard:: Remote method DetachCard has been invoked.");
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "AccessServerLockerManager.DetachCard:: Failed to detach the card number {0} from the locker ID {1}:\n{2}.",
                    cardNumber, locker.LockerId, ex.Message);
                throw new AccessServerDeviceException(ex.Message, ex);
            }   
        }

        public override LockerDto GetLockerInfoByLockerNumber(String lockerNumber)
        {
            throw new NotImplementedException("AccessServerLockerManager.GetLockerInfoByCardNumber:: Method is not implemented!");
        }

        public override LockerDto[] GetUsedLockers()
        {
            Logger.Info("AccessServerLockerManager.GetUsedLockers:: Trying to get used lockers.");

            try
            {
                Logger.Info("AccessServerLockerManager.GetUsedLockers:: Invoking GetUsedLockers remote method on host.");

                // Use runs the lambda against a channel and hands back its return value, here the
                // remote locker list.
                LockerInfo[] lockers = _accessServerChannelFactory.Use(gs => gs.GetUsedLockers());

                // Logs just the locker IDs as a JSON array: IDs 5 and 7 give [5,7], and an empty
                // result gives [].
                Logger.Info("AccessServerLockerManager.GetUsedLockers:: Remote method GetUsedLockers has been invoked with the result:\n{0}",
                    JsonConvert.SerializeObject((lockers.Length == 0
                        ? Array.Empty<long>()
                        : lockers.Select(x => x.LockerId).ToArray())));

                // Copies the card number, end date, locker ID and user ID into a LockerDto for
                // each remote entry, keeping the remote order.
                return lockers.Select(x => new LockerDto
                {
                    CardNumber = x.CardNumber,
                    DateTo = x.DateTo,
                    LockerId = x.LockerId,
                    UserId = x.UserId
                }).ToArray();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "AccessServerLockerManager.GetUsedLockers:: Failed to get used lockers.");
                throw new AccessServerDeviceException(ex.Message, ex);
            }
        }

        #endregion

        #region Implementation of IDevice

        public override void Dispose()
        {
            Logger.Info("AccessServerLockerManager.InnerDispose:: Closing the device.");

            Logger.Info("AccessServerLockerManager.InnerDispose:: Device has been closed.");

            // Disposing the channel factory is the only cleanup this manager does.
            _accessServerChannelFactory.Dispose();
        }

        /// <summary>
        /// A missing or blank address logs a failure and returns false; a configured address
        /// returns true.
        /// </summary>
        public override Boolean Initialize()
        {
            Logger.Info("AccessServerLockerManager.InnerInitialize:: Initializing the device.");

            if (String.IsNullOrWhiteSpace(_accessServerSettings.Address))
            {
                Logger.Error("AccessServerLockerManager.InnerInitialize:: Failed to initialize the device!");
                return false;
            }

            Logger.Info("AccessServerLockerManager.InnerInitialize:: The device has been initialized.");

            return true;
        }

        #endregion
    }
}
