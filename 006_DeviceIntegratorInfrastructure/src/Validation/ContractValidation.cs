/*
 * Provides static contract checks that throw ContractValidationException with the caller's message
 * when a predicate is false. IsNotNull, Fail and the Conditions checks all go through Validate, so
 * they share one failure path and one exception type.
 */
using System;
using System.Runtime.Serialization;

namespace DeviceIntegrator.Infrastructure.Validation
{
    public static class ContractValidation 
    {
        /// <summary>
        /// Each access constructs a fresh instance rather than returning a cached one.
        /// </summary>
        public static EqualityValidation Equality => new EqualityValidation();
        public static StringsValidation Strings => new StringsValidation();
        public static ConditionsValidation Conditions => new ConditionsValidation();

        /// <summary>
        /// The predicate is evaluated once, at call time; a false result throws with the given
        /// message.
        /// </summary>
        public static void Validate(Func<bool> predicate, string message)
        {
            if (!predicate())
            {
                throw new ContractValidationException(message);
            }
        }

        public static void IsNotNull<T>(T value, string message)
            where T : class
        {
            Validate(() => value != null, message);
        }

        /// <summary>
        /// Always throws, because its predicate is the constant false.
        /// </summary>
        public static void Fail(string message)
        {
            Validate(() => false, message);
        }
    }

    [Serializable]
    public class ContractValidationException : Exception
    {
        public ContractValidationException(string message)
            : base(message)
        {
        }

        public ContractValidationException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected ContractValidationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
