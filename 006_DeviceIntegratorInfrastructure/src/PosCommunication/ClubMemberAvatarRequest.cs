#nullable enable

namespace DeviceIntegrator.Infrastructure.PosCommunication
{
    /// <summary>
    /// Input parameters for the club member avatar request.
    /// </summary>
    public sealed class ClubMemberAvatarRequest
    {
        /// <summary>
        /// The long id is sent in its invariant decimal form as userId.
        /// </summary>
        public ClubMemberAvatarRequest(long userId)
        {
            UserId = userId;
        }

        public long UserId { get; }
    }
}
