/*
 * Holds the tags parsed from a PED state reply and passes them, unchecked, to the PedStateOutcome
 * builder given to GetOutcome. ElavonTransactionHandler polls this reply to decide whether a
 * payment may start.
 */
using System.Collections.Generic;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums.Factories;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response;

public class GetPedStateResponse : IResponse<PedStateOutcome>
{
    private readonly IEnumerable<Tag> _parsedTags;
    public GetPedStateResponse(IEnumerable<Tag> parsedTags)
    {
        _parsedTags = parsedTags;
    }
    
    public PedStateOutcome GetOutcome(IOutcomeBuilder<PedStateOutcome> builder)
    {
        return builder.Build(_parsedTags);
    }
}
