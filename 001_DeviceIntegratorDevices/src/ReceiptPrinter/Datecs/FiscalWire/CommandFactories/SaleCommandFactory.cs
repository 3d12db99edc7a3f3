/*
 * Turns every receipt line, in order, into one normal sale command carrying the line's name, price
 * and quantity. Stand and item group are fixed at 1.
 */
using System.Linq;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire.CommandFactories;

[Dependency]
public sealed class SaleCommandFactory : ISaleCommandFactory
{
    public EcrNormalSaleCommand[] Create(PrintReceiptDto dto)
    {
        return dto.Lines.Select(MapToCommand).ToArray();
    }

    private static EcrNormalSaleCommand MapToCommand(ThermalReceiptLine thermalReceiptLine)
    {
        // Only the first character of VatRate picks the tax group, so a rate of "B" gives group 2,
        // and an empty rate fails at the index.
        return new EcrNormalSaleCommand(new Item(thermalReceiptLine.Name), new Price(thermalReceiptLine.Price), new Quantity(thermalReceiptLine.Quantity), new Stand(1), new ItemGroup(1), TaxGroupMapper.Map(thermalReceiptLine.VatRate[0]));
    }
    
}
