/*
 * Requests the receipt data of a club member from the PosWebApi and returns the ClubMember object
 * deserialized from the response. The member number and a language are passed as query parameters.
 */
#nullable enable

using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using RestSharp;

namespace DeviceIntegrator.Infrastructure.PosCommunication
{
    /// <summary>
    /// Provides receipt data assocaited with the club member.
    /// </summary>
    [Dependency]
    public sealed class ClubMemberReceiptDataProvider : BaseProviderWithInput<ProvideClubMemberReceiptDataInput, ClubMemberReceiptData, ClubMemberReceiptDataResponsePayload>, IClubMemberReceiptDataProvider
    {
        #region Construction

        public ClubMemberReceiptDataProvider(IStationContextProvider stationContextProvider)
            : base(stationContextProvider)
        {
        }

        #endregion

        #region BaseProvider implementation

        protected override RestRequest CreateRequest(ProvideClubMemberReceiptDataInput input)
        {
            // The path is relative to the PosWebApi base URI; a RestRequest defaults to GET.
            var request = new RestRequest("ClubMember/GetUserReceiptData");

            request.AddQueryParameter("userNumber", input.UserNumber);
            // Both values are sent as the input gives them; neither is checked here.
            request.AddQueryParameter("language", input.Language);

            return request;
        }

        protected override ClubMemberReceiptData ResolvePayload(RestResponse<ClubMemberReceiptDataResponsePayload> response)
        {
            // A null Data throws NullReferenceException here; a missing ClubMember is returned as
            // null.
            return response.Data!.ClubMember!;
        }

        #endregion
    }
}
