/*
 * Per-field validation results for a report, combined into one IsValid flag.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.Dto
{
    public class ReportValidationDto
    {
        public ValidationResult TillName { get; set; }
        public ValidationResult Cashier { get; set; }
        public ValidationResult ShiftName { get; set; }
        public ValidationResult Amount { get; set; }

        /// <summary>
        /// Only Invalid fails a field, so any other value, including the enum's default on an unset
        /// property, counts as valid.
        /// </summary>
        public bool IsValid => this.TillName != ValidationResult.Invalid
                            && this.Cashier != ValidationResult.Invalid
                            && this.ShiftName != ValidationResult.Invalid
                            && this.Amount != ValidationResult.Invalid;
    }
}
