/*
 * Wraps a single value that only subclasses set; ToString returns the value's own text.
 */
using System.Diagnostics.CodeAnalysis;

namespace DeviceIntegrator.Infrastructure.BaseTypes
{
    public abstract class ValueObject<TValue>
    {
        public TValue Value { get; protected set; }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
