using DeviceIntegrator.Infrastructure.Devices;

namespace DeviceIntegrator.Devices.Lockers
{
    /// <summary>
    /// Common base for locker managers, where subclasses supply every operation.
    /// LockerManagerImplementationName yields the concrete class name, e.g. "DefaultLockerManager",
    /// for log text.
    /// </summary>
    public abstract class BaseLockerManager : ILockerManager
    {
        #region Properties

        /// <summary>
        /// Gets the type of the locker manager implementation (class name).
        /// </summary>
        protected string LockerManagerImplementationName => GetType().Name;
        
        #endregion Properties
        
        /// <summary>
        ///     Assign card to locker
        /// </summary>
        /// <param name="cardNumber"></param>
        /// <param name="lockerId"></param>
        public abstract void AssignCard(string cardNumber, long lockerId);

        /// <summary>
        ///     Assign card to locker
        /// </summary>
        /// <param name="assignCardDto"></param>
        public abstract long? AssignCardEx(AssignCardDto assignCardDto);
        
        /// <summary>
        /// Detach card
        /// </summary>
        /// <param name="cardNumber"></param>
        /// <param name="locker"> </param>
        public abstract void DetachCard(string cardNumber, LockerDto locker);

        /// <summary>
        /// Get used lockers
        /// </summary>
        /// <returns></returns>
        public abstract LockerDto[] GetUsedLockers();

        /// <summary>
        /// Looks up one locker by its number. DefaultLockerManager returns null here, so callers
        /// need to handle a null result.
        /// </summary>
        public abstract LockerDto GetLockerInfoByLockerNumber(string lockerNumber);

        /// <summary>
        /// Dispose
        /// </summary>
        public abstract void Dispose();

        /// <summary>
        /// Initialize
        /// </summary>
        /// <returns></returns>
        public abstract bool Initialize();
    }
}
