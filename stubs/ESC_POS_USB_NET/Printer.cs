// Stand-in for the ESC_POS_USB_NET library: the ESC/POS commands are built for real; the raw print
// spooler is stood in for by writing the document's bytes to a file in the print folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ESC_POS_USB_NET.Printer
{
    public class Printer
    {
        /// <summary>ESC p m t1 t2: pulse on drawer pin 2 (m = 0), on for 25 × 2 ms, off for 250 × 2 ms.</summary>
        private static readonly byte[] OpenDrawerCommand = { 0x1B, 0x70, 0x00, 0x19, 0xFA };

        private const string PrintFolderVariable = "DEVICE_INTEGRATOR_PRINT_FOLDER";

        private readonly string _printerName;
        private readonly List<byte> _buffer = new List<byte>();

        /// <summary>The code page only matters for text, and the members used send none.</summary>
        public Printer(string printerName, string codesPageName)
        {
            _printerName = printerName;
        }

        public void OpenDrawer() => _buffer.AddRange(OpenDrawerCommand);

        /// <summary>Adds a line of text to the document.</summary>
        public void Append(string value) => _buffer.AddRange(System.Text.Encoding.UTF8.GetBytes(value + "\n"));

        /// <summary>
        /// Hands the document to the spooler (here: a file named after the printer) and starts a new one.
        /// </summary>
        public void PrintDocument()
        {
            var folder = Environment.GetEnvironmentVariable(PrintFolderVariable);
            if (string.IsNullOrWhiteSpace(folder))
                folder = Path.Combine(Path.GetTempPath(), "DeviceIntegratorPrints");
            Directory.CreateDirectory(folder);

            var invalid = Path.GetInvalidFileNameChars();
            var printer = new string((_printerName ?? string.Empty).Select(c => invalid.Contains(c) ? '_' : c).ToArray());
            var file = Path.Combine(folder, $"{printer}-{DateTime.Now:yyyyMMddHHmmssfff}-{Guid.NewGuid():N}.escpos");
            File.WriteAllBytes(file, _buffer.ToArray());
            _buffer.Clear();
        }
    }
}
