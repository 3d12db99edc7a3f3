/*
 * Declares three attribute types that only store metadata: LenghtAttribute holds one number for a
 * field, RangeAttribute holds a Min and Max pair for a field, and BaxiTagAttribute marks an enum
 * type without carrying any value.
 */
using System;

namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class LenghtAttribute : Attribute
    {
        public int Lenght { get; }

        public LenghtAttribute(int lenght)
        {
            Lenght = lenght;
        }
    }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public int Min { get; }
        public int Max { get; }

        /// <summary>
        /// Min and Max are stored exactly as given; no ordering check is made, so a Min greater
        /// than Max is accepted.
        /// </summary>
        public RangeAttribute(int min, int max)
        {
            Min = min;
            Max = max;
        }
    }

    [AttributeUsage(AttributeTargets.Enum)]
    public sealed class BaxiTagAttribute : Attribute
    {
        public BaxiTagAttribute()
        {
        }
    }
}
