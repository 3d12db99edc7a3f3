namespace DeviceIntegrator.Infrastructure.Update.AdditionalUpdateActions
{
    /// <summary>
    /// An action that can be applied and reverted, so the executor runs it both on update and on downgrade.
    /// </summary>
    public interface IUpdateAction : IUpdateable, IDowngradeable
    {
    }
}
