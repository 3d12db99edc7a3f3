/*
 * Kinds of CmDotCom transaction: purchase, pre-authorization or refund, each with its serialized
 * text.
 */
using System.Runtime.Serialization;

namespace DeviceIntegrator.Devices.TransactionTerminal.CmDotCom.Api.Enum;

public enum CmDotComTransactionTypeEnum
{
    [EnumMember(Value = "PURCHASE")] Purchase,
    [EnumMember(Value = "PRE_AUTH")] PreAuth,
    [EnumMember(Value = "REFUND")] Refund
}
