namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn.Frames
{
    /// <summary>
    /// This is a <see cref="IFrameDecomposer"/> extension.
    /// </summary>
    public static class IFrameDecomposerExtensions
    {
        /// <summary>
        /// Checks whether the frame is empty, ACK or NACK and can be skipped.
        /// </summary>
        public static bool CanSkipFrame(this IFrameDecomposer decomposer, byte[] frame)
        {
            // The order matters: IsEmpty must run first, since IsAck and IsNack index the first
            // byte.
            return decomposer.IsEmpty(frame) || decomposer.IsAck(frame) || decomposer.IsNack(frame);
        }
    }
}
