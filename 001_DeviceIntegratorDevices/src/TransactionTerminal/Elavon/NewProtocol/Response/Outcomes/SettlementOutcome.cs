/*
 * Groups the results of a settlement into one immutable object: a message number plus base,
 * merchant, terminal and cash sections that are built elsewhere from reply tags. ToString writes
 * selected fields as one labelled line each for logging. IsValid reduces the whole outcome to
 * whether the settlement status is Authorized.
 */
using System.Text;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes.SettlementInformations;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes;
using TerminalInformation = DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes.SettlementInformations.TerminalInformation;

public sealed class SettlementOutcome
{
    public int MessageNumber { get; }
    public BaseSettlementInformation BaseSettlementInformation { get; }
    public MerchantInformation MerchantInformation { get; }
    public TerminalInformation TerminalInformation { get; }
    public CashInformation CashInformation { get; }

    /// <summary>
    /// No argument is checked, so a null section is stored as given and fails only later, when
    /// ToString or IsValid dereferences it.
    /// </summary>
    public SettlementOutcome(int messageNumber, MerchantInformation merchantInformation, TerminalInformation terminalInformation, CashInformation cashInformation, BaseSettlementInformation baseSettlementInformation)
    {
        MessageNumber = messageNumber;
        MerchantInformation = merchantInformation;
        TerminalInformation = terminalInformation;
        CashInformation = cashInformation;
        BaseSettlementInformation = baseSettlementInformation;
    }

    /// <summary>
    /// Reads from all four sections, so none of them may be null. Each line takes the form label,
    /// dash, value and ends with AppendLine's newline, for example "MessageNumberOut - 7".
    /// </summary>
    public override string ToString()
    {
        var sb = new StringBuilder();

        sb.AppendLine($"SettleResponse - {BaseSettlementInformation.SettleResponse}");
        sb.AppendLine($"SettlementStatus - {BaseSettlementInformation.SettlementStatus}");
        sb.AppendLine($"MessageNumberOut - {MessageNumber}");
        sb.AppendLine($"SettlementDateTimeOut - {BaseSettlementInformation.SettlementDateTime}");
        sb.AppendLine($"AcquirerMerchantIDOut - {MerchantInformation.AcquirerMerchantID}");
        sb.AppendLine($"TerminalIdentifierOut - {TerminalInformation.TerminalIdentifier}");
        sb.AppendLine($"TerminalCountryCodeOut - {TerminalInformation.TerminalCountryCode}");
        sb.AppendLine($"TerminalCurrencyCodeOut - {TerminalInformation.TerminalCurrencyCode}");
        sb.AppendLine($"BatchNumberOut  - {BaseSettlementInformation.BatchNumber}");
        sb.AppendLine($"CashbacksCountOut  - {CashInformation.CashbacksCount}");
        sb.AppendLine($"DebitCountOut  - {CashInformation.DebitCount}");
        sb.AppendLine($"CreditCountOut  - {CashInformation.CreditCount}");
        sb.AppendLine($"SalesVoidCountOut  - {CashInformation.SalesVoidCount}");
        sb.AppendLine($"RefundsVoidCountOut  - {CashInformation.RefundsVoidCount}");

        return sb.ToString();
    }

    /// <summary>
    /// Only the base section's status counts; the cash counts and the merchant and terminal data do
    /// not affect validity.
    /// </summary>
    public bool IsValid() => BaseSettlementInformation.SettlementStatus == SettlementStatus.Authorized;
}
