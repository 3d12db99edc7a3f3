namespace DeviceIntegrator.Infrastructure.Update
{
    public interface IUpdateFuse
    {
        bool IsUpdateAllowed { get; }

        /// <summary>
        /// Info gives text about the fuse, alongside IsUpdateAllowed.
        /// </summary>
        string Info { get; }
    }
}
