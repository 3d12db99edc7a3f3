/*
 * Immutable snapshot of a stored receipt record, filled once through the constructor and read
 * through get-only properties.
 */
namespace SignalRHost.Base;

using System;

public class ReceiptInfoDto
{
    /// <summary>
    /// PrintTime and ConfirmTime default to null, so a record that has not yet been printed or
    /// confirmed can be built without them.
    /// </summary>
    public ReceiptInfoDto(string transactionId, string paramNum1, string paramNum2, string deviceIdentity,
        short status, DateTime printRequestTime, DateTime? printTime = null, DateTime? confirmTime = null)
    {
        TransactionId = transactionId;
        ParamNum1 = paramNum1;
        ParamNum2 = paramNum2;
        DeviceIdentity = deviceIdentity;
        Status = status;
        PrintRequestTime = printRequestTime;
        PrintTime = printTime;
        ConfirmTime = confirmTime;
    }

    public string TransactionId { get; }
    public string ParamNum1 { get; }
    public string ParamNum2 { get; }
    public string DeviceIdentity { get; }
    public short Status { get; }
    public DateTime PrintRequestTime { get; }
    public DateTime? PrintTime { get; }
    public DateTime? ConfirmTime { get; }
}
