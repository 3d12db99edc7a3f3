/*
 * Fetches a club member's avatar from the PosWebApi as Base64 text and returns the Avatar object,
 * whose Decode turns the text into bytes. For example, userId 42 becomes
 * ClubMember/GetUserAvatarBase64?userId=42&avatarSize=Medium.
 */
#nullable enable

using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using RestSharp;

namespace DeviceIntegrator.Infrastructure.PosCommunication
{
    /// <summary>
    /// Provides avatar assocaited with the club member.
    /// </summary>
    [Dependency]
    public sealed class ClubMemberAvatarProvider : BaseProviderWithInput<ClubMemberAvatarRequest, ClubMemberAvatar, ClubMemberAvatarResponsePayload>, IClubMemberAvatarProvider
    {
        #region Construction

        public ClubMemberAvatarProvider(IStationContextProvider stationContextProvider)
            : base(stationContextProvider)
        {
        }

        #endregion

        #region BaseProvider implementation

        protected override RestRequest CreateRequest(ClubMemberAvatarRequest input)
        {
            var request = new RestRequest("ClubMember/GetUserAvatarBase64");

            request.AddQueryParameter("userId", input.UserId.ToString());
            // The size is fixed here; callers cannot choose it.
            request.AddQueryParameter("avatarSize", "Medium");

            return request;
        }

        protected override ClubMemberAvatar ResolvePayload(RestResponse<ClubMemberAvatarResponsePayload> response)
        {
            // A null Data throws NullReferenceException; a missing Avatar is returned as null
            // despite the ! operator.
            return response.Data!.Avatar!;
        }

        #endregion
    }
}
