/*
 * Tag numbers 4000 to 4005 for report and financial data, each carrying a Lenght or Range bound.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Tags
{
    public enum FinancialTransactionDataTags
    {
        [Lenght(23)]
        ReportsDataHeader = 4000, // 0x00000FA0
        /// <summary>
        /// The lower bound here is 41, whereas every other Range in this enum starts at 1.
        /// </summary>
        [Range(41, 1000)]
        ReconciliationDataAmounts = 4001, // 0x00000FA1
        [Range(1, 1000)]
        XReportDataAmounts = 4002, // 0x00000FA2
        [Range(1, 1000)]
        ZReportDataAmounts = 4003, // 0x00000FA3
        [Range(1, 1000)]
        INFOField = 4004, // 0x00000FA4
        [Range(1, 1000)]
        TopUpCodes = 4005, // 0x00000FA5
    }
}
