using System;

namespace DeviceIntegrator.Devices.Protocols.Gantner.Commands
{
    /// <summary>
    /// Defines the base command data.
    /// </summary>
    public abstract class CommandBase : BaseCommonData
    {
        /// <summary>
        /// Initializes the <see cref="CommandBase"/> class passing the required parameters.
        /// </summary>
        protected CommandBase()
        {
            // Every command gets a fresh Id. RequestId stays Guid.Empty unless set.
            this.Id = Guid.NewGuid();
        }

        public string Caption { get; set; }

        public Guid Id { get; set; }

        public virtual bool IsNotification { get; set; }

        public virtual bool IsResponse { get; set; }

        public Guid RequestId { get; set; }

        /// <summary>
        /// Nullable, so a missing value stays null. CommunicationController treats only true as
        /// logged in.
        /// </summary>
        public virtual bool? LoggedIn { get; set; }
    }
}
