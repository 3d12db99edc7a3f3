/*
 * Tells whether an IOException reports a full disk by matching its HResult against two Win32
 * disk-full codes wrapped as HRESULTs.
 */
using System.IO;

namespace DeviceIntegrator.Infrastructure.Extension
{
    public static class IOExceptionExtensions
    {
        // Hex representation of interop errors, see:
        // http://referencesource.microsoft.com/#q=StorageExceptionWin32ErrorCode
        private const int HR_ERROR_HANDLE_DISK_FULL = unchecked((int)0x80070027);
        private const int HR_ERROR_DISK_FULL = unchecked((int)0x80070070);

        public static bool IsOutOfDiskSpaceException(this IOException ex)
        {
            // Any other HResult, including other disk errors, gives false.
            return ex.HResult == HR_ERROR_HANDLE_DISK_FULL || ex.HResult == HR_ERROR_DISK_FULL;
        }
    }
}
