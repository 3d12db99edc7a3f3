/*
 * Turns each payment method on a receipt into one payment command, keeping the receipt's order.
 * The method goes through the injected mapper, and its value goes into a Sum.
 */
using System;
using System.Linq;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire.CommandFactories;

[Dependency]
public sealed class PaymentCommandFactory : IPaymentCommandFactory
{
    /// <summary>
    /// Lazy delays resolving the mapper until the first payment is mapped, so a receipt with no
    /// payment methods never resolves it.
    /// </summary>
    private readonly Lazy<IPaymentMethodMapper> _paymentMethodMapper;

    public PaymentCommandFactory(Lazy<IPaymentMethodMapper> paymentMethodMapper)
    {
        _paymentMethodMapper = paymentMethodMapper;
    }

    public EcrPaymentCommand[] Create(PrintReceiptDto dto)
    {
        return dto.PaymentMethods.Select(MapToCommand).ToArray();
    }

    private EcrPaymentCommand MapToCommand(ThermalPaymentMethodInfo thermalPaymentMethodInfo)
    {
        return new EcrPaymentCommand(_paymentMethodMapper.Value.Map(thermalPaymentMethodInfo.PaymentMethod), new Sum(thermalPaymentMethodInfo.Value));
    }
}
