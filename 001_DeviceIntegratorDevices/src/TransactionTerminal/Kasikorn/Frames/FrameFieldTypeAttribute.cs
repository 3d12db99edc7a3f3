namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn.Frames
{
    using System;

    /// <summary>
    /// This is a frame field attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class FrameFieldTypeAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets frame field type.
        /// </summary>
        public FrameFieldType FrameFieldType { get; set; }
    }
}
