/*
 * Gathers validity flags for a receipt and the positions that were rejected; IsValid is true only
 * when all three flags are true and no position is listed.
 */
using System.Collections.Generic;
using System.Linq;

namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal.Dto
{
    public class ReceiptValidationDto
    {
        public ReceiptValidationDto()
        {
            // Starting with an empty list lets IsValid be read on a fresh instance.
            InvalidPositions = new List<string>();
        }

        public bool IsEmployeeNameValid { get; set; }
        public bool IsTillNameValid { get; set; }
        public bool IsSystemNumberValid { get; set; }
        public IList<string> InvalidPositions { get; set; }

        public bool IsValid => IsEmployeeNameValid && IsTillNameValid && IsSystemNumberValid && !InvalidPositions.Any();
    }
}
