/*
 * Result of a CmDotCom transaction, serialized as "APPROVED" or "DECLINED".
 */
using System.Runtime.Serialization;

namespace DeviceIntegrator.Devices.TransactionTerminal.CmDotCom.Api.Enum;

public enum CmDotComTransactionResultEnum
{
    [EnumMember(Value = "APPROVED")]
    Approved,

    [EnumMember(Value = "DECLINED")]
    Declined
}
