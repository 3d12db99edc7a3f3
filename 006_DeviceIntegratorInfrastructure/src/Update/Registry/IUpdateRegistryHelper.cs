namespace DeviceIntegrator.Infrastructure.Update.Registry
{
    public interface IUpdateRegistryHelper
    {
        void MarkFailedUpdateDueToInactiveEndpoint();

        void ResetFailedUpdateDueToInactiveEndpoint();

        /// <summary>
        /// The Try method returns false when no count of failed attempts can be read.
        /// </summary>
        bool TryGetNumberOfFailedAttemptsDueToInactiveEndpoint(out int numberOfFailedAttemptsDueToInactiveEndpoint);
    }
}
