/*
 * Request that reads one transaction's current state by its id.
 */
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.CmDotCom.Api.Dto
{
    public class CmDotComGetTransactionRequest : CmDotComTransactionRequestBase
    {
        [JsonIgnore]
        private readonly string _transactionId;

        public CmDotComGetTransactionRequest(ICmDotComSettings settings, string transactionId)
            : base(settings)
        {
            _transactionId = transactionId;
        }

        [JsonIgnore]
        public override string Endpoint => base.Endpoint + "/transactions/" + _transactionId;
    }
}
