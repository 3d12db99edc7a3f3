/*
 * Marks a tag enum member with an allowed content length range; Min defaults to 0 and Max to
 * int.MaxValue, so an argumentless use only rules out negative lengths.
 */
using System;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Attributes
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(int min = 0, int max = int.MaxValue)
        {
            Min = min;
            Max = max;
        }

        public int Min { get; }

        public int Max { get; }
    }
}
