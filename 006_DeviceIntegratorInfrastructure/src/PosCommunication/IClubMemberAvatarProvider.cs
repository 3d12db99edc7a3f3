namespace DeviceIntegrator.Infrastructure.PosCommunication
{
    /// <summary>
    /// Provides a ClubMemberAvatar for a ClubMemberAvatarRequest through the shared provider base.
    /// </summary>
    public interface IClubMemberAvatarProvider : IBaseProviderWithInput<ClubMemberAvatarRequest, ClubMemberAvatar>
    {
    }
}
