namespace DeviceIntegrator.Infrastructure.Update
{
    /// <summary>
    /// The stages UpdateExecutor passes through; Idle again after a failed download or start.
    /// </summary>
    public enum ExecutorState
    {
        Idle,
        Downloading,
        Downloaded,
        UpdateStarted
    }
}
