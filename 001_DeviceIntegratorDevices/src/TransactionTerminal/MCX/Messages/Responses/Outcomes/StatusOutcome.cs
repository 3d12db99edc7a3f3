/*
 * Base result holding a reply's function identifier and response code. IsValid is true only when
 * the code is ResponseCode.Success, so every other code reads as failed.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses.Outcomes
{
    public class StatusOutcome
    {
        public FunctionIdentifiers Function { get; private set; }
        public ResponseCode ReturnCode { get; private set; }
        public bool IsValid => ReturnCode == ResponseCode.Success;

        public StatusOutcome(FunctionIdentifiers function, ResponseCode returnCode)
        {
            Function = function;
            ReturnCode = returnCode;

        }
    }
}
