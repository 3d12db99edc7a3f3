/*
 * Currencies that a CmDotCom transaction can be in: EUR, USD or GBP.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.CmDotCom.Api.Enum;

public enum CmDotComTransactionCurrencyEnum
{
    EUR,
    USD,
    GBP
}
