/*
 * Holds the settlement outcome fields of a terminal response as one object. The constructor copies
 * its nine arguments into properties with private setters, so code outside the class can read them
 * but not change them afterwards. Dates, amounts and numbers are kept as strings with no parsing
 * or validation; only the status and the two flags are typed.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes.SettlementInformations;

public sealed class BaseSettlementInformation
{
    public BaseSettlementInformation(
        SettlementStatus settlementStatus,
        string settlementDateTime,
        string settleResponse,
        string helpDeskNumber,
        string batchNumber,
        string acquirerName,
        bool isGratuityEnabled,
        string gratuityAmount,
        bool isShiftProcessEnabled)
    {
        SettlementStatus = settlementStatus;
        SettlementDateTime = settlementDateTime;
        SettleResponse = settleResponse;
        HelpDeskNumber = helpDeskNumber;
        BatchNumber = batchNumber;
        AcquirerName = acquirerName;
        IsGratuityEnabled = isGratuityEnabled;
        GratuityAmount = gratuityAmount;
        IsShiftProcessEnabled = isShiftProcessEnabled;
    }

    /// <summary>
    /// The private setters are assigned only in the constructor, so every instance keeps the values
    /// it was built with.
    /// </summary>
    public SettlementStatus SettlementStatus { get; private set; }
    public string SettlementDateTime { get; private set; }
    public string SettleResponse { get; private set; }
    public string HelpDeskNumber { get; private set; }
    public string BatchNumber { get; private set; }
    public string AcquirerName { get; private set; }
    public bool IsGratuityEnabled { get; private set; }
    public string GratuityAmount { get; private set; }
    public bool IsShiftProcessEnabled { get; private set; }
}
