/*
 * Base command result, plus a variant that adds a NAK error code and its description.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication;

public class MonerisUxResponse
{
    public bool IsSuccess { get; set; }
}

public class MonerisUxResponseWithError : MonerisUxResponse
{
    public string ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
}
