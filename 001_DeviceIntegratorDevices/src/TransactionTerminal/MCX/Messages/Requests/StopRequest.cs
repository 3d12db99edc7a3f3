/*
 * Builds a TrData reply to a terminal prompt that differs from OkRequest only in its final
 * argument.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Requests
{
    public sealed class StopRequest : RequestBase
    {
        private readonly int _cashRegisterNumber;
        private readonly int _lastPromptNumber;

        public StopRequest(int cashRegisterNumber, int lastPromptNumber) : base(FunctionIdentifiers.TrData)
        {
            _cashRegisterNumber = cashRegisterNumber;
            _lastPromptNumber = lastPromptNumber;
        }

        public override byte[] GetBytes(IRequestBuilderFactory factory)
        {
            var builder = factory.Create(identifier);
            builder.AddIntArgument(_cashRegisterNumber, 1);
            builder.AddStringArgumentAsByteArray(_lastPromptNumber.ToString());
            // The C# literal "\\e" is the two characters backslash and e, sent after the prompt
            // number text where OkRequest sends backslash-n.
            builder.AddStringArgumentAsByteArray("\\e");
            return builder.Build();
        }
    }
}
