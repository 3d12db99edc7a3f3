/*
 * Fiscalization errors: a failed call is 2, and receipt and tax problems start at 20.
 */
namespace DeviceIntegrator.Devices.Errors;

public enum FiscalizationControlErrorCodeEnum
{
    UnableToCallDevice = 0x02,
    NotAbleToRegisterReceipt = 20,
    TooManyTaxes = 21,
    Malfunction = 22
}
