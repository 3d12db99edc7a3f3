/*
 * Numeric precondition checks for int, long, short, float, double and decimal. Each method wraps a
 * comparison in a lambda and passes it with the caller's message to ContractValidation.Validate.
 * The first argument is the value under test and the second is the bound it is compared against.
 */
using System;

namespace DeviceIntegrator.Infrastructure.Validation
{
    public class EqualityValidation
    {
        /// <summary>
        /// Integral and decimal overloads test exact equality with ==.
        /// </summary>
        public void IsEqual(int value, int than, string message)
        {
            ContractValidation.Validate(() => value == than, message);
        }

        public void IsEqual(long value, long than, string message)
        {
            ContractValidation.Validate(() => value == than, message);
        }

        public void IsEqual(short value, short than, string message)
        {
            ContractValidation.Validate(() => value == than, message);
        }

        /// <summary>
        /// float.Epsilon is the smallest positive float, so the difference must be effectively
        /// zero: IsEqual(0.1f, 0.1f) passes, but values one step apart fail. A NaN on either side
        /// always fails, because the comparison with NaN is false.
        /// </summary>
        public void IsEqual(float value, float than, string message)
        {
            ContractValidation.Validate(() => Math.Abs(value - than) < float.Epsilon, message);
        }

        /// <summary>
        /// Same rule for double: double.Epsilon is the smallest positive double, so this amounts to
        /// exact equality, and NaN never passes.
        /// </summary>
        public void IsEqual(double value, double than, string message)
        {
            ContractValidation.Validate(() => Math.Abs(value - than) < double.Epsilon, message);
        }

        public void IsEqual(decimal value, decimal than, string message)
        {
            ContractValidation.Validate(() => value == than, message);
        }

        /// <summary>
        /// Strict comparison: IsGreaterThan(5, 5, ...) fails, IsGreaterThan(6, 5, ...) passes. The
        /// float and double overloads fail whenever either side is NaN.
        /// </summary>
        public void IsGreaterThan(int value, int than, string message)
        {
            ContractValidation.Validate(() => value > than, message);
        }

        public void IsGreaterThan(long value, long than, string message)
        {
            ContractValidation.Validate(() => value > than, message);
        }

        public void IsGreaterThan(short value, short than, string message)
        {
            ContractValidation.Validate(() => value > than, message);
        }

        public void IsGreaterThan(float value, float than, string message)
        {
            ContractValidation.Validate(() => value > than, message);
        }

        public void IsGreaterThan(double value, double than, string message)
        {
            ContractValidation.Validate(() => value > than, message);
        }

        public void IsGreaterThan(decimal value, decimal than, string message)
        {
            ContractValidation.Validate(() => value > than, message);
        }

        /// <summary>
        /// Strict comparison: IsLowerThan(5, 5, ...) fails, IsLowerThan(4, 5, ...) passes.
        /// </summary>
        public void IsLowerThan(int value, int than, string message)
        {
            ContractValidation.Validate(() => value < than, message);
        }

        public void IsLowerThan(long value, long than, string message)
        {
            ContractValidation.Validate(() => value < than, message);
        }

        public void IsLowerThan(short value, short than, string message)
        {
            ContractValidation.Validate(() => value < than, message);
        }

        public void IsLowerThan(float value, float than, string message)
        {
            ContractValidation.Validate(() => value < than, message);
        }

        public void IsLowerThan(double value, double than, string message)
        {
            ContractValidation.Validate(() => value < than, message);
        }

        public void IsLowerThan(decimal value, decimal than, string message)
        {
            ContractValidation.Validate(() => value < than, message);
        }

        /// <summary>
        /// Inclusive: IsGreaterOrEqualThan(5, 5, ...) passes.
        /// </summary>
        public void IsGreaterOrEqualThan(int value, int than, string message)
        {
            ContractValidation.Validate(() => value >= than, message);
        }

        public void IsGreaterOrEqualThan(long value, long than, string message)
        {
            ContractValidation.Validate(() => value >= than, message);
        }

        public void IsGreaterOrEqualThan(short value, short than, string message)
        {
            ContractValidation.Validate(() => value >= than, message);
        }

        public void IsGreaterOrEqualThan(float value, float than, string message)
        {
            ContractValidation.Validate(() => value >= than, message);
        }

        public void IsGreaterOrEqualThan(double value, double than, string message)
        {
            ContractValidation.Validate(() => value >= than, message);
        }

        public void IsGreaterOrEqualThan(decimal value, decimal than, string message)
        {
            ContractValidation.Validate(() => value >= than, message);
        }

        /// <summary>
        /// Inclusive: IsLowerOrEqualThan(5, 5, ...) passes, IsLowerOrEqualThan(6, 5, ...) fails.
        /// </summary>
        public void IsLowerOrEqualThan(int value, int than, string message)
        {
            ContractValidation.Validate(() => value <= than, message);
        }

        public void IsLowerOrEqualThan(long value, long than, string message)
        {
            ContractValidation.Validate(() => value <= than, message);
        }

        public void IsLowerOrEqualThan(short value, short than, string message)
        {
            ContractValidation.Validate(() => value <= than, message);
        }

        public void IsLowerOrEqualThan(float value, float than, string message)
        {
            ContractValidation.Validate(() => value <= than, message);
        }

        public void IsLowerOrEqualThan(double value, double than, string message)
        {
            ContractValidation.Validate(() => value <= than, message);
        }

        public void IsLowerOrEqualThan(decimal value, decimal than, string message)
        {
            ContractValidation.Validate(() => value <= than, message);
        }

        /// <summary>
        /// Both bounds are inclusive: IsBetween(5, 1, 5, ...) passes and IsBetween(6, 1, 5, ...)
        /// fails.
        /// </summary>
        public void IsBetween(int value, int lower, int greater, string message)
        {
            ContractValidation.Validate(() => value >= lower && value <= greater, message);
        }

        /// <summary>
        /// Every IsBetween overload takes int bounds whatever the value's type; the bounds are
        /// widened to the value's type for the comparison, so a long value can be checked only
        /// against int-range limits.
        /// </summary>
        public void IsBetween(long value, int lower, int greater, string message)
        {
            ContractValidation.Validate(() => value >= lower && value <= greater, message);
        }

        public void IsBetween(short value, int lower, int greater, string message)
        {
            ContractValidation.Validate(() => value >= lower && value <= greater, message);
        }

        /// <summary>
        /// Fractional values are compared against whole-number bounds: 5.5f fails for the range 1
        /// to 5, and NaN fails for any range.
        /// </summary>
        public void IsBetween(float value, int lower, int greater, string message)
        {
            ContractValidation.Validate(() => value >= lower && value <= greater, message);
        }

        public void IsBetween(double value, int lower, int greater, string message)
        {
            ContractValidation.Validate(() => value >= lower && value <= greater, message);
        }

        public void IsBetween(decimal value, int lower, int greater, string message)
        {
            ContractValidation.Validate(() => value >= lower && value <= greater, message);
        }
    }
}
