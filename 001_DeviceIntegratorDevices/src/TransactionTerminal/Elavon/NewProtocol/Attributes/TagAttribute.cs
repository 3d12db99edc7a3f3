/*
 * Marks an enum type as a set of protocol tags; the tag factory accepts, and the extractor
 * searches, only such enums.
 */
using System;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Attributes
{
    [AttributeUsage(AttributeTargets.Enum)]
    public class TagAttribute : Attribute
    {
    }
}
