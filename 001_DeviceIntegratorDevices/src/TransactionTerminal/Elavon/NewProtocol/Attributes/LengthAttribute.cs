/*
 * Marks a tag enum member with a fixed content length, which the tag factory and length evaluator
 * use instead of the content's own length.
 */
using System;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Attributes
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public sealed class LengthAttribute : Attribute
    {
        public LengthAttribute(int value)
        {
            Value = value;
        }

        public int Value { get; }
    }
}
