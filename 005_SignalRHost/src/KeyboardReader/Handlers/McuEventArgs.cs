using System;

namespace SignalRHost.KeyboardReader.Handlers
{
    /// <summary>
    /// What the clients receive for a scan relayed by the magnetic card utility, e.g.
    /// { barcode: "00001234,1234" }.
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
