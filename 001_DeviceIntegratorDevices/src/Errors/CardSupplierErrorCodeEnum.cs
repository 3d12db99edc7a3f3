namespace DeviceIntegrator.Devices.Errors;

/// <summary>
/// Device error codes 1 to 9, in the order the device reports them; Unknown is the generic 100.
/// </summary>
public enum CardSupplierErrorCodeEnum
{
    UndefinedCommand = 0x01,
    WrongCommandData = 0x02,
    NoCard = 0x03,
    CardJam = 0x04,
    StackerError1 = 0x05,
    StackerError2 = 0x06,
    PlateJam = 0x07,
    PlateEncoderError = 0x08,
    RfCommunicationError = 0x09,
    Unknown = 100
}
