/*
 * Abstract base for locker protocols. It declares the locker operations for subclasses and exposes
 * the runtime type name as ImplementationName.
 */
using System;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;

namespace DeviceIntegrator.Devices.Lockers.Gantner.Protocol
{
    public abstract class LockerProtocol : ILockerProtocol
    {
        public const String _I_LOCKER_PROTOCOL = "ILockerProtocol";

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #region Implementation of ILockerProtocol

        /// <summary>
        /// LockerProtocolFactory compares this exact string with the configured protocol selection,
        /// so renaming a subclass changes which setting value selects it.
        /// </summary>
        public String ImplementationName
        {
            get { return GetType().Name; }
        }

        public abstract void AssignCard(String cardNumber, Int64 lockerId);

        public abstract Int64? AssignCardEx(AssignCardDto assignCardDto);

        public abstract void DetachCard(String cardNumber, LockerDto locker);

        public abstract LockerDto GetLockerInfoByLockerNumber(string lockerNumber);

        public abstract LockerDto[] GetUsedLockers();

        #endregion
    }
}
