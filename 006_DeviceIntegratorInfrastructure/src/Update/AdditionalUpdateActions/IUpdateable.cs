namespace DeviceIntegrator.Infrastructure.Update.AdditionalUpdateActions
{
    public interface IUpdateable
    {
        /// <summary>
        /// Up is the counterpart of IDowngradeable.Down.
        /// </summary>
        void Up();
    }
}
