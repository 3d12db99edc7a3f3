/*
 * Runs a manual settlement on the Smartlink Pro terminal through the ECR library's
 * SettlementClass. It then logs a snapshot of the settlement output fields and reports success
 * when the returned status code is zero. DoSettlement runs to completion before any output is
 * read.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using ECRUtilATLLib;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.SmartlinkPro.Handler;

[Dependency]
public class ElavonSmartlinkProSettlementHandler : IElavonSmartlinkProSettlementHandler
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

    public bool DoSettlement()
    {
        // Message number "01" and ReturnApmDataIn 1 are fixed inputs; nothing from settings
        // changes a settlement.
        var settlement = new SettlementClass {MessageNumberIn = "01", ReturnApmDataIn = 1};
        settlement.DoSettlement();
        var response = GetSettlementResponse(settlement);

        Logger.Info("Settlement result: {Result}", response);

        // The status text is parsed as an integer, so "0" or "00" mean success and any other
        // number means failure. A non-numeric or missing status throws here, after the report is
        // logged, and the exception reaches the caller.
        return int.Parse(settlement.SettlementStatusOut) == 0;
    }

    /// <summary>
    /// Copies the output properties into an anonymous object so the whole settlement report is
    /// written as one log value.
    /// </summary>
    private static object GetSettlementResponse(Settlement settlement)
    {
        return new
        {
            settlement.MessageNumberOut,
            settlement.SettlementStatusOut,
            settlement.SettlementDateTimeOut,
            settlement.SettleResponseOut,
            settlement.HelpDeskNumberOut,
            settlement.MerchantNameOut,
            settlement.MerchantAddress1Out,
            settlement.MerchantAddress2Out,
            settlement.MerchantAddress3Out,
            settlement.MerchantAddress4Out,
            settlement.AcquirerMerchantIDOut,
            settlement.TerminalIdentifierOut,
            settlement.TerminalCountryCodeOut,
            settlement.TerminalCurrencyCodeOut,
            settlement.TerminalCurrencyExponentOut,
            settlement.BatchNumberOut,
            settlement.AcquirerNameOut,
            settlement.CashbacksAmountOut,
            settlement.CashbacksCountOut,
            settlement.DebitAmountOut,
            settlement.DebitCountOut,
            settlement.CreditAmountOut,
            settlement.CreditCountOut,
            settlement.SalesVoidAmountOut,
            settlement.SalesVoidCountOut,
            settlement.RefundsVoidAmountOut,
            settlement.RefundsVoidCountOut,
            settlement.IsGratuityEnabledOut,
            settlement.GratuityAmountOut,
            settlement.IsShiftProcessEnabledOut,
            settlement.SumOrDetailReportOut,
            settlement.TransactionDetailDataRecordNumberOut,
            settlement.DiagRequestOut,
            settlement.AutoRefundsCountOut,
            settlement.AutoRefundsAmountOut
        };
    }
}
