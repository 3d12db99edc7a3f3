/*
 * Attached to enum fields to give the payment method that GetValue sends instead.
 */
using System;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Dto
{
    [AttributeUsage(AttributeTargets.Field)]
    internal class ThermalPaymentMethodSwapAttribute : Attribute
    {
        public ThermalPaymentMethod SwapTo { get; set; }
    }
}
