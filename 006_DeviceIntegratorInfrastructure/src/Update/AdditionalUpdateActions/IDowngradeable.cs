namespace DeviceIntegrator.Infrastructure.Update.AdditionalUpdateActions
{
    public interface IDowngradeable
    {
        /// <summary>
        /// Down is the counterpart of IUpdateable.Up.
        /// </summary>
        void Down();
    }
}
