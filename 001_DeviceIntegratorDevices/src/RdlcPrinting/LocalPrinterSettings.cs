/*
 * Pairs a PrinterSettings object with a force flag. Both are set only by the assembly-internal
 * constructor, and the flag defaults to false.
 */
using System.Drawing.Printing;

namespace DeviceIntegrator.Devices.RdlcPrinting
{
    public class LocalPrinterSettings {
        internal readonly PrinterSettings _PrinterSettings;
        public bool ForcePrinting { get; private set; }

        internal LocalPrinterSettings(PrinterSettings printerSettings, bool force = false) {
            this._PrinterSettings = printerSettings;
            ForcePrinting = force;
        }
    }
}
