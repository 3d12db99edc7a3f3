/*
 * Wraps a transaction data input reply as a plain StatusOutcome. Only the function and response
 * code that the base class takes from the tokens are kept, whatever the code is.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses.Outcomes;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses
{
    public sealed class TransactionDataInputResponse : ResponseBase<StatusOutcome>
    {
        public TransactionDataInputResponse(Token[] parsedTokens) : base(parsedTokens)
        {
        }

        public override StatusOutcome CreateOutcome()
        {
            return new StatusOutcome(_function, _responseCode);
        }
    }
}
