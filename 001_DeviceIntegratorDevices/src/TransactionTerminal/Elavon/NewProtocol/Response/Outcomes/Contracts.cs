/*
 * Outcome builders turn extracted tags into a whole outcome; part builders turn them into one
 * reference-type piece of it.
 */
using System.Collections.Generic;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums.Factories;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes
{
    public interface IOutcomeBuilder<out TOutcome>
    {
        TOutcome Build(IEnumerable<Tag> tags);
    }

    public interface IOutcomePartBuilder<out TPart> where TPart : class
    {
        TPart Build(IEnumerable<Tag> tags);
    }
}
