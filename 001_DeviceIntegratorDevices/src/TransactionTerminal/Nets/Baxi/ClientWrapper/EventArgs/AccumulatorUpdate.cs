/*
 * Codes for how a transaction affected the accumulator, each a single character code: '!' is 33,
 * '"' is 34 and '0' is 48.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.EventArgs
{
    public enum AccumulatorUpdate
    {
        IndicatesStandardUpdateOfAccumulator = 32, // 0x00000020
        NotUsedInCurrentSoftwareInTheITU = '!' /*33*/,
        IndicatesTransactionIsFinalisedAsOfflineTransaction = '\"' /*34*/,
        NotUsed = 35, // 0x00000023
        IndicatesNoUpdateOfAccumulator = '0' /*48*/,
    }
}
