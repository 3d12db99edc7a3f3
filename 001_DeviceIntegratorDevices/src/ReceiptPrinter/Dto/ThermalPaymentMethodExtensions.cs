using System;
using DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Dto
{
    /// <summary>
    /// Maps between enums by member name, not by numeric value.
    /// </summary>
    public static class ThermalPaymentMethodExtensions
    {
        /// <summary>
        /// Any member with no same-named PaymentType becomes PaymentType.Other.
        /// </summary>
        public static PaymentType ToPaymentType(this ThermalPaymentMethod method) => Enum.TryParse(method.ToString(),
            out PaymentType paymentType)
            ? paymentType
            : PaymentType.Other;

        /// <summary>
        /// Any member with no same-named SecondaryPaymentType becomes SecondaryPaymentType.Other.
        /// </summary>
        public static SecondaryPaymentType ToSecondaryPaymentType(this ThermalPaymentMethod method) => Enum.TryParse(method.ToString(),
            out SecondaryPaymentType secondaryPaymentType)
            ? secondaryPaymentType
            : SecondaryPaymentType.Other;

        // Dla urządzeń, które nie posiadają wartości 5 w protokole komunikacji tłumaczymy tą wartość na wartość 10
        // W związku z tym w metodzie toSecondaryPaymentType wartość ThermalPaymentMethod - CardInternet = 10 przekładana na SecondaryPaymentType = 5
        // Poniżej ponownie na podstawie informacji z enuma podmieniam wartość.
        // Alternatywą dla tego rozwiązania byłoby przekazywanie z poziomu drivera do podpiętego urządzenia informacji,
        // czy dane urządzenie obsługuje wartość 5 w protokole, i uzależnienie ponownego przeskoczenia od wyniku warunku if.
        public static int GetValue(this ThermalPaymentMethod method)
        {
            // A member marked with ThermalPaymentMethodSwapAttribute yields the integer of its
            // SwapTo member instead of its own value; unmarked members return their own value.
            return method.MemberHasAttribute<ThermalPaymentMethodSwapAttribute>()
                ? (int)method.GetMemberAttribute<ThermalPaymentMethodSwapAttribute>().SwapTo
                : (int)method;
        }
    }
}
