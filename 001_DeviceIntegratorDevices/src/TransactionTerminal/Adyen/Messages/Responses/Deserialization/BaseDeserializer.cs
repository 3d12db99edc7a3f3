/*
 * Shared JSON step for terminal replies: it parses the raw text into the response wrapper, takes
 * its SaleToPoiResponse as the requested message type, and logs before and after.
 */
using System.Data;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base.Wrappers;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests;
using Newtonsoft.Json;
using Quaratro.Common.Logs;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Deserialization
{
    public abstract class BaseDeserializer
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        protected BaseDeserializer()
        {
        }

        protected T Deserialize<T>(string response, IAdyenRequest req) 
            where T:AdyenMessage
        {
            Logger.Info("Trying to deserialize response for {0}...", req.GetType().Name);
            
            // A null wrapper, a missing SaleToPoiResponse or one that is not a T all end up as
            // null here.
            var decodedResponse = JsonConvert.DeserializeObject<ResponseMessageWrapper>(response)?.SaleToPoiResponse as T;

            if (decodedResponse == null)
            {
                // Turns every such case into an exception, so callers reading members of the
                // result never see a null message.
                throw new NoNullAllowedException("Deserialization error: Sale to Poi response is null.");
            }
            
            Logger.Info("Successfully deserialized {0}", decodedResponse.Dump());
            return decodedResponse;
        }       
    }
}
