/*
 * Holds the printer name chosen by a print dialog as one settable property.
 */
namespace DeviceIntegrator.Devices.RdlcPrinting {    
    public class CustomPrintDialogResult {
        public string PrinterName { get; set; }
    }
}
