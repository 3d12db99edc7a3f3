/*
 * Generic device error codes counting down from Unknown at 100 to OperationIsNotSupported at 95.
 */
namespace DeviceIntegrator.Devices.Errors
{
    public enum ErrorCodeEnum
    {
        Unknown = 100,
        InvalidArgument = 99,
        DeviceNotConnected = 98,
        DeviceNotAvailable = 97,
        InternalValidationError = 96,
        OperationIsNotSupported = 95
    }
}
