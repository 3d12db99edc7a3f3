/*
 * Builds a Moneris Core PURCHASE request from a transaction, sends it through the connection
 * provider and wraps the final JSON reply in a MonerisTransactionResult. The identity fields come
 * from the station context and the Moneris settings. One new GUID serves as both the request id
 * and the idempotency key.
 */
using System;
using System.Linq;
using Quaratro.Common;
using DeviceIntegrator.Devices.TransactionTerminal.MonerisCore.Communication;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisCore
{
    [Dependency]
    public class MonerisTransactionExecutor : IMonerisTransactionExecutor
    {
        private readonly IMonerisConnectionProvider _connectionProvider;
        private readonly IMonerisCoreSettings _monerisCoreSettings;
        private readonly IStationContextProvider _stationContextProvider;

        public MonerisTransactionExecutor(
            IMonerisConnectionProvider connectionProvider,
            IMonerisCoreSettings monerisCoreSettings,
            IStationContextProvider stationContextProvider)
        {
            _connectionProvider = connectionProvider;
            _monerisCoreSettings = monerisCoreSettings;
            _stationContextProvider = stationContextProvider;
        }

        public ITransactionResult ExecuteTransaction(TransactionDto transactionDto)
        {
            var stationContext = _stationContextProvider.Get();
            // A fresh GUID is made per call, so running the same transaction twice gives different
            // idempotency keys. Any repeat inside ConnectAndMakeTransaction resends this same
            // JSON, and with it the same key.
            var requestId = Guid.NewGuid();
            
            var jsonRequest = JsonConvert.SerializeObject(new Requests.MonerisPurchaseRequest
            {
                CashRegisterId = stationContext.EndpointId.ToString(),
                MerchantId = _monerisCoreSettings.MerchantCode,
                ConfigurationCode = _monerisCoreSettings.ConfigurationCode,
                TerminalId = _monerisCoreSettings.TerminalId,
                RequestId = requestId.ToString(),
                IdempotencyKey = requestId.ToString(),
                TransactionId = transactionDto.TransactionIds.First(),
                Timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                RequestData = new Requests.MonerisPurchaseRequestData
                {
                    Order = new Requests.MonerisOrder
                    {
                        OrderId = transactionDto.TransactionIds.First(),
                        TotalAmount = Convert.ToInt64(transactionDto.Amount * 100)
                    }
                }
            });
            
            var response = _connectionProvider.ConnectAndMakeTransaction(jsonRequest);

            return new MonerisTransactionResult(JsonConvert.DeserializeObject<Responses.MonerisPurchaseResponse>(response));
        }
    }
}
