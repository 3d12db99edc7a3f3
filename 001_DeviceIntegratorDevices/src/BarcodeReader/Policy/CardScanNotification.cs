/*
 * Immutable notification values for a scanned card: the base carries the card number, and the
 * sealed user variant adds a locker number, both set only through constructors.
 */
using System.Text.Json.Serialization;

namespace DeviceIntegrator.Devices.BarcodeReader.Policy
{
    public abstract class CardScanNotification
    {
        protected CardScanNotification(string cardNumber)
        {
            CardNumber = cardNumber;
        }

        public string CardNumber { get; }
    }
    public sealed class UserCardScanNotification : CardScanNotification
    {
        public UserCardScanNotification(string cardNumber, string lockerNumber) : base(cardNumber)
        {
            LockerNumber = lockerNumber;
        }

        public string LockerNumber { get; }
    }
}
