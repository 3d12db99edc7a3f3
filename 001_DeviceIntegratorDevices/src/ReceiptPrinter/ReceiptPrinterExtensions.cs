/*
 * Reports whether a receipt printer's class carries a Device attribute named exactly
 * "RemoteFiscalPrinter". A class without that attribute, or with any other name, counts as local.
 */
using System.Linq;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Devices.ReceiptPrinter
{
    public static class ReceiptPrinterExtensions
    {
        public static bool IsRemote(this IReceiptPrinter printer)
        {
            return printer.GetType().GetCustomAttributes(typeof(DeviceAttribute), false)
                .FirstOrDefault() is DeviceAttribute deviceAttribute && deviceAttribute.Name.Equals("RemoteFiscalPrinter");
        }
    }
}
