/*
 * Policy that treats a positive whole number as a user card read and runs after the Magtek policy
 * because its CheckOrder is higher. Use wraps the input unchanged, with an empty string as the
 * second value.
 */
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using System.Linq;

namespace DeviceIntegrator.Devices.BarcodeReader.Policy
{
    [Dependency]
    public sealed class UserCardScanPolicy : IUserCardScanPolicy
    {
        public short CheckOrder => 256;

        public Result<UserCardScanNotification> Use(string input)
        {
            return new Result<UserCardScanNotification>(
                new UserCardScanNotification(input, string.Empty));
        }

        public new Result<bool> CanBeUsed(string input)
        {
            return new Result<bool>(
                !string.IsNullOrWhiteSpace(input) &&
                long.TryParse(input, out var parsed) &&
                parsed > 0);
        }

        Result<CardScanNotification> ICardScanPolicy.Use(string input)
        {
            var result = Use(input);
            return new Result<CardScanNotification>(result.Errors.ToArray(), result.Outcome);
        }
    }
}
