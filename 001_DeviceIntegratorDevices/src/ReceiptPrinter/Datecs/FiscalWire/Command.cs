/*
 * Builds the text lines of a cash register command format: a sale line, a department sale line and
 * an end-of-receipt line. Each sale command stores its typed field values and joins them with ';'
 * after a fixed header. The price is rounded to two decimals, midpoint away from zero, and written
 * with an invariant '.' separator. Every other field appears as its own string conversion.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire;
using System;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;

public sealed class EcrNormalSaleCommand : ICommand
{
    private readonly Item _item;
    private readonly Price _price;
    private readonly Quantity _quantity;
    private readonly Stand _stand;
    private readonly ItemGroup _itemGroup;
    private readonly TaxGroup _taxGroup;

    public EcrNormalSaleCommand(
        Item item,
        Price price,
        Quantity quantity,
        Stand stand,
        ItemGroup itemGroup,
        TaxGroup taxGroup)
    {
        _item = item;
        _price = price;
        _quantity = quantity;
        _stand = stand;
        _itemGroup = itemGroup;
        _taxGroup = taxGroup;
    }

    /// <summary>
    /// E.g. price 2.345 rounds to 2.35 and is written "2.35"; the line ends with two fixed zero
    /// fields and a trailing ';'.
    /// </summary>
    public string Build() => $"S,1,______,_,__;{_item};{Math.Round(_price.Value, 2, MidpointRounding.AwayFromZero).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)};{_quantity};{_stand};{_itemGroup};{_taxGroup};0;0;";
}

public sealed class EcrDepartmentSaleCommand : ICommand
{
    private readonly Item _item;
    private readonly Price _price;
    private readonly Quantity _quantity;
    private readonly Stand _stand;
    private readonly ItemGroup _itemGroup;
    private readonly DepartmentNumber _departmentNumber;

    public EcrDepartmentSaleCommand(
        Item item,
        Price price,
        Quantity quantity,
        Stand stand,
        ItemGroup itemGroup,
        DepartmentNumber departmentNumber)
    {
        _item = item;
        _price = price;
        _quantity = quantity;
        _stand = stand;
        _itemGroup = itemGroup;
        _departmentNumber = departmentNumber;
    }

    /// <summary>
    /// Same layout as the normal sale, but with prefix E and the department number in the place of
    /// the tax group.
    /// </summary>
    public string Build() => $"E,1,______,_,__;{_item};{Math.Round(_price.Value, 2, MidpointRounding.AwayFromZero).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)};{_quantity};{_stand};{_itemGroup};{_departmentNumber};0;0;";
}

public sealed class EcrEndOfReceiptCommand : ICommand
{
    /// <summary>
    /// Fixed line with no fields after the header.
    /// </summary>
    public string Build() => "T,1,______,_,__;";
}
