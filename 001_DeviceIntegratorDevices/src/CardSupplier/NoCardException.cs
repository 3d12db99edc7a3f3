/*
 * DeviceException subtype that only passes a message, and optionally an inner exception, to its
 * base.
 */
using DeviceIntegrator.Devices.Errors;

namespace DeviceIntegrator.Devices.CardSupplier
{
    public class NoCardException : DeviceException
    {
        public NoCardException(string message) : base(message) { }
        public NoCardException(string message, System.Exception ex) : base(message, ex) { }
    }
}
