#nullable enable

namespace DeviceIntegrator.Infrastructure.PosCommunication
{
    /// <summary>
    /// PosWebApi response schema for the club member avatar.
    /// </summary>
    public sealed class ClubMemberAvatarResponsePayload
    {
        /// <summary>
        /// Expected to be non-null whenever the call succeeds.
        /// </summary>
        public ClubMemberAvatar? Avatar { get; set; }
    }
}
