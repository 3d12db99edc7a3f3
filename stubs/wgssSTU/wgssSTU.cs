// Stand-in for the Wacom STU SDK (wgssSTU): no signature pad is ever attached.
namespace wgssSTU
{
    public interface IUsbDevice
    {
        string fileName { get; }
    }

    public interface UsbDevices
    {
        int Count { get; }
        IUsbDevice this[int index] { get; }
    }

    /// <summary>Enumerates the attached pads on construction; none is found here.</summary>
    public class UsbDevicesClass : UsbDevices
    {
        private readonly List<IUsbDevice> _devices = new List<IUsbDevice>();

        public int Count => _devices.Count;
        public IUsbDevice this[int index] => _devices[index];
    }

    /// <summary>Size of the pad's screen and of its pen coordinate range.</summary>
    public interface ICapability
    {
        ushort tabletMaxX { get; }
        ushort tabletMaxY { get; }
        ushort screenWidth { get; }
        ushort screenHeight { get; }
    }

    public interface IInformation
    {
    }

    /// <summary>One pen report: position in tablet coordinates and the pen switch (0 = up).</summary>
    public interface IPenData
    {
        ushort x { get; }
        ushort y { get; }
        byte sw { get; }
    }

    /// <summary>An error the pad reported while reading; getException throws it.</summary>
    public interface ITabletEventsException
    {
        void getException();
    }

    public delegate void PenDataHandler(IPenData penData);
    public delegate void GetReportExceptionHandler(ITabletEventsException tabletEventsException);

    /// <summary>A connection to one pad. No pad is attached here, so connecting fails.</summary>
    public class Tablet
    {
        public event PenDataHandler onPenData;
        public event GetReportExceptionHandler onGetReportException;

        /// <summary>Returns 0 when connected; no pad is attached, so it returns -1.</summary>
        public int usbConnect(IUsbDevice usbDevice, bool exclusiveLock) => -1;

        public ICapability getCapability() => null;

        public IInformation getInformation() => null;

        public void writeImage(byte encodingMode, byte[] data)
        {
            throw new InvalidOperationException("No signature pad is connected.");
        }

        public void setInkingMode(byte inkingMode)
        {
        }

        public void setClearScreen()
        {
        }

        public void disconnect()
        {
        }
    }

    public enum Scale
    {
        Scale_Fit
    }

    public interface ProtocolHelper
    {
        /// <summary>Turns an encoded image into the pad's own image data, scaled to the screen.</summary>
        object resizeAndFlatten(byte[] bitmapData, uint offsetX, uint offsetY, uint bitmapWidth, uint bitmapHeight,
            ushort screenWidth, ushort screenHeight, bool colour, Scale scale);
    }

    public class ProtocolHelperClass : ProtocolHelper
    {
        public object resizeAndFlatten(byte[] bitmapData, uint offsetX, uint offsetY, uint bitmapWidth, uint bitmapHeight,
            ushort screenWidth, ushort screenHeight, bool colour, Scale scale)
        {
            throw new InvalidOperationException("No signature pad image conversion is available.");
        }
    }
}
