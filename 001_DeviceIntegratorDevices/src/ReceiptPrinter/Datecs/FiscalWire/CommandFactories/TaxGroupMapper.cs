/*
 * Maps a VAT rate letter to a numeric tax group: A to D give 1 to 4, G gives 5, and any other
 * character falls back to 1.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire.CommandFactories;

public static class TaxGroupMapper
{
    public static TaxGroup Map(char rate)
    {
        return rate switch
        {
            'A' => new TaxGroup(1),
            'B' => new TaxGroup(2),
            'C' => new TaxGroup(3),
            'D' => new TaxGroup(4),
            'G' => new TaxGroup(5),
            _ => new TaxGroup(1)
        };

    }
}
