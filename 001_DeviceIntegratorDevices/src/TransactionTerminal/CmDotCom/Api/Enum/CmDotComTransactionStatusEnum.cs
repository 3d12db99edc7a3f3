/*
 * Lifecycle states of a CmDotCom transaction, with the serialized text given by each EnumMember
 * value.
 */
using System.Runtime.Serialization;

namespace DeviceIntegrator.Devices.TransactionTerminal.CmDotCom.Api.Enum;

public enum CmDotComTransactionStatusEnum
{
    /// <summary>
    /// Unknown has no EnumMember value and, being first, is the enum's default.
    /// </summary>
    Unknown,
    
    [EnumMember(Value = "CREATED")]
    Created,

    [EnumMember(Value = "AUTHORIZED")]
    Authorized,

    [EnumMember(Value = "CLEARED")]
    Cleared,

    [EnumMember(Value = "CANCELLED")]
    Cancelled
}
