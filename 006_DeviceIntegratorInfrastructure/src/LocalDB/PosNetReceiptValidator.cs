/*
 * Judges a stored receipt: null passes, Status 2 fails, and a print time without ParamNum2 fails.
 * When both numbers parse, ParamNum2 must be ParamNum1 plus one, so 41 and 42 pass while 41 and 43
 * fail.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.LocalDB.Structure;

namespace DeviceIntegrator.Infrastructure.LocalDB
{
    [Dependency]
    public class PosNetReceiptValidator : IReceiptValidator
    {
        public bool CheckIfReceiptPrintedCorrectly(ReceiptInfo receipt)
        {
            if (receipt == null)
                return true;
            if (receipt.Status == 2)
                return false;
            if (receipt.PrintTime.HasValue && String.IsNullOrEmpty(receipt.ParamNum2))
                return false;

            if (int.TryParse(receipt.ParamNum1, out int param1) && int.TryParse(receipt.ParamNum2, out int param2) && (param2 - 1) != param1)
                return false;

            return true;
        }
    }
}
