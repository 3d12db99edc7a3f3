namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn.Frames
{
    using System;

    /// <summary>
    /// This is a description attribute.
    /// </summary>
    public sealed class DescriptionAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets description value.
        /// </summary>
        public string Description { get; set; }
    }
}
