/*
 * Asks the PosWebApi for the public data of the card used in a payment. It sends the transaction
 * id as the paymentKey query parameter and returns the Card object from the response.
 */
#nullable enable

using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using RestSharp;

namespace DeviceIntegrator.Infrastructure.PosCommunication
{
    /// <summary>
    /// Provides public data asociated with the card.
    /// </summary>
    [Dependency]
    public sealed class CardPaymentPublicDataProvider : BaseProviderWithInput<ProvideCardPublicDataInput, CardPublicData, CardPublicDataResponsePayload>, ICardPaymentPublicDataProvider
    {
        #region Construction 

        public CardPaymentPublicDataProvider(IStationContextProvider stationContextProvider)
            : base(stationContextProvider)
        {
        }

        #endregion

        #region BaseProviderWithInput implementation

        protected override RestRequest CreateRequest(ProvideCardPublicDataInput input)
        {
            // The path is relative to the PosWebApi base URI; a RestRequest defaults to GET.
            var request = new RestRequest("Sale/GetCardPaymentPublicData");

            request.AddQueryParameter("paymentKey", input.TransactionId);

            return request;
        }

        protected override CardPublicData ResolvePayload(RestResponse<CardPublicDataResponsePayload> response)
        {
            // The ! operators only silence nullable warnings: a null Data throws
            // NullReferenceException, and a missing Card comes back as null.
            return response.Data!.Card!;
        }

        #endregion
    }
}
