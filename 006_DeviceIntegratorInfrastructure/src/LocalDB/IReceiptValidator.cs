/*
 * Checks whether a given receipt was printed correctly.
 */
using DeviceIntegrator.Infrastructure.LocalDB.Structure;

namespace DeviceIntegrator.Infrastructure.LocalDB
{
    public interface IReceiptValidator
    {
        bool CheckIfReceiptPrintedCorrectly(ReceiptInfo last);
    }
}
