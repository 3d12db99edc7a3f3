namespace DeviceIntegrator.Devices.Protocols.Gantner.Commands.Notification
{
    /// <summary>
    /// Defines the generic notification.
    /// </summary>
    public sealed class GenericNotification : NotificationBase
    {
        /// <summary>
        /// Gets or sets the unique device identifier.
        /// </summary>
        public string UniqueDeviceId { get; set; }
    }
}
