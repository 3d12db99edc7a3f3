/*
 * Translates a ThermalPaymentMethod into the PaymentCode that FiscalWire uses.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire;

public interface IPaymentMethodMapper
{
    PaymentCode Map(ThermalPaymentMethod method);
}
