using System;

namespace SignalRHost.KeyboardReader.Handlers
{
    /// <summary>
    /// Payload of the sendBarcodeScan push for a keyboard-wedge scan; clients read it as
    /// {barcode}, as from the COM-port barcode readers.
    /// </summary>
    public sealed class McuEventArgs<T> : EventArgs
    {
        public McuEventArgs(T barcode)
        {
            Barcode = barcode;
        }

        public T Barcode { get; }
    }
}
