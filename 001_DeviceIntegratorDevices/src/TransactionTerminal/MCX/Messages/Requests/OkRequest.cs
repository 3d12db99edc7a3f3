/*
 * Builds a TrData reply carrying the cash register number, the number of the prompt being answered
 * as text, and a two-character marker. It differs from StopRequest only in that marker.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Requests
{
    public sealed class OkRequest : RequestBase
    {
        private readonly int _cashRegisterNumber;
        private readonly int _lastPromptNumber;

        public OkRequest(int cashRegisterNumber, int lastPromptNumber) : base(FunctionIdentifiers.TrData)
        {
            _cashRegisterNumber = cashRegisterNumber;
            _lastPromptNumber = lastPromptNumber;
        }

        public override byte[] GetBytes(IRequestBuilderFactory factory)
        {
            var builder = factory.Create(identifier);
            builder.AddIntArgument(_cashRegisterNumber, 1);
            builder.AddStringArgumentAsByteArray(_lastPromptNumber.ToString());
            // The C# literal "\\n" is the two characters backslash and n, not a line break;
            // StopRequest sends backslash-e in this place.
            builder.AddStringArgumentAsByteArray("\\n");
            return builder.Build();
        }
    }
}
