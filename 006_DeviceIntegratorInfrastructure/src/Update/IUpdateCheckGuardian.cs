namespace DeviceIntegrator.Infrastructure.Update
{
    public interface IUpdateCheckGuardian
    {
        /// <summary>
        /// StartChecking and StopChecking bracket the update checks.
        /// </summary>
        void StartChecking();

        void StopChecking();
    }
}
