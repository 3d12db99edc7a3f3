// Stand-in for MagTek's MTLIB: connection, device and card data types of the MagTek reader SDK.
namespace MTLIB
{
    public enum MTConnectionType
    {
        USB
    }

    public enum MTConnectionState
    {
        Disconnected,
        Connected
    }

    /// <summary>Progress of the card data the reader is sending.</summary>
    public enum MTCardDataState
    {
        DataNotReady,
        DataReady
    }

    /// <summary>A reader found by device discovery.</summary>
    public class MTDeviceInformation
    {
        public string Address { get; set; }
    }

    /// <summary>The data read from a swiped card.</summary>
    public interface IMTCardData
    {
        string getMaskedTracks();
    }
}
