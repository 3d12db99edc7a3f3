namespace DeviceIntegrator.Devices.Protocols.Gantner.Commands.Notification
{
    /// <summary>
    /// Defines the generic notification base.
    /// </summary>
    public class NotificationBase : CommandBase
    {
        /// <summary>
        /// Indicates if the command is a notification.
        /// </summary>
        public override bool IsNotification => true;

        /// <summary>
        /// Indicates that the command refers to a response.
        /// </summary>
        public override bool IsResponse => false;
    }
}
