/*
 * Models an optional reference: Optional.Some and Optional.None build the two cases, and callers
 * check HasValue before reading Value.
 */
using System;
namespace DeviceIntegrator.Infrastructure.BaseTypes.Monads
{
    public abstract class Optional<T> : IOptional<T> where T : class
    {
        public abstract T Value { get; }
        public abstract bool HasValue { get; }

        public static IOptional<T> Some(T value) => new Some<T>(value);
        public static IOptional<T> None() => new None<T>();
    }

    public class Some<T> : Optional<T> where T : class
    {
        public override T Value { get; }
        /// <summary>
        /// A Some wrapping null still reports no value, so HasValue is the check to trust, not the
        /// case type.
        /// </summary>
        public override bool HasValue => Value != null;

        public Some(T value)
        {
            Value = value;
        }
    }

    public class None<T> : Optional<T> where T : class
    {
        /// <summary>
        /// Reading Value on None throws rather than returning null.
        /// </summary>
        public override T Value => throw new NullReferenceException("None don't have any value");
        public override bool HasValue => false;
    }
}
