// Stand-in for a serial-port device: a pseudo-terminal pair opened through libc (posix_openpt, grantpt,
// unlockpt, ptsname). The station opens the slave (/dev/pts/N) as its serial port; the stand-in reads
// and writes the master. Linux only.
using System.Runtime.InteropServices;

namespace SerialDevice;

public sealed class PseudoTerminal : IDisposable
{
    private const int O_RDWR = 0x2, O_NOCTTY = 0x100, TCSANOW = 0;

    private readonly int _master;
    private readonly int _slave;

    /// <summary>The slave's path, the port name the station opens.</summary>
    public string SlavePath { get; }

    public PseudoTerminal()
    {
        _master = posix_openpt(O_RDWR | O_NOCTTY);
        if (_master < 0 || grantpt(_master) != 0 || unlockpt(_master) != 0)
            throw new IOException($"Cannot open a pseudo-terminal (errno {Marshal.GetLastPInvokeError()}).");
        SlavePath = Marshal.PtrToStringAnsi(ptsname(_master));
        // The stand-in keeps the slave open too, so the master does not fail with EIO while the station
        // has not opened it yet, and sets it raw so bytes pass unchanged and are not echoed back.
        _slave = open(SlavePath, O_RDWR | O_NOCTTY);
        if (_slave < 0)
            throw new IOException($"Cannot open {SlavePath} (errno {Marshal.GetLastPInvokeError()}).");
        var termios = new byte[256];
        if (tcgetattr(_slave, termios) == 0)
        {
            cfmakeraw(termios);
            tcsetattr(_slave, TCSANOW, termios);
        }
    }

    /// <summary>Sends bytes to the station, all of them.</summary>
    public void Write(byte[] bytes)
    {
        var offset = 0;
        while (offset < bytes.Length)
        {
            var chunk = bytes[offset..];
            var written = (int)write(_master, chunk, chunk.Length);
            if (written < 0)
                throw new IOException($"Write failed (errno {Marshal.GetLastPInvokeError()}).");
            offset += written;
        }
    }

    /// <summary>Waits for bytes the station sent; an empty array once the terminal is closed.</summary>
    public byte[] Read()
    {
        var buffer = new byte[256];
        var count = (int)read(_master, buffer, buffer.Length);
        return count <= 0 ? [] : buffer[..count];
    }

    public void Dispose()
    {
        close(_slave);
        close(_master);
    }

    [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
    [DllImport("libc", SetLastError = true)] private static extern int grantpt(int fd);
    [DllImport("libc", SetLastError = true)] private static extern int unlockpt(int fd);
    [DllImport("libc", SetLastError = true)] private static extern IntPtr ptsname(int fd);
    [DllImport("libc", SetLastError = true)] private static extern int open(string path, int flags);
    [DllImport("libc", SetLastError = true)] private static extern int close(int fd);
    [DllImport("libc", SetLastError = true)] private static extern nint read(int fd, byte[] buffer, nint count);
    [DllImport("libc", SetLastError = true)] private static extern nint write(int fd, byte[] buffer, nint count);
    [DllImport("libc", SetLastError = true)] private static extern int tcgetattr(int fd, byte[] termios);
    [DllImport("libc")] private static extern void cfmakeraw(byte[] termios);
    [DllImport("libc", SetLastError = true)] private static extern int tcsetattr(int fd, int optionalActions, byte[] termios);
}
