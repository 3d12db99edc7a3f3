/*
 * Reads and writes whole UTF-8 text files through an IFileSystem abstraction. Reads open the file
 * with a sharing mode that blocks writers, and writes open it with a mode that blocks everyone.
 * Every open goes through one retry loop, which waits out files held elsewhere before giving up.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Text;
using System.Threading.Tasks;

namespace Quaratro.Common.IO
{
    public static class FileSystemExtensions
    {
        private static readonly Encoding Encoding = Encoding.UTF8;
        private static readonly TimeSpan RetryWait = TimeSpan.FromMilliseconds(100);
        private const int MaxTryCount = 100;

        public static string ReadFileWithLock(this IFileSystem fileSystem, string path)
        {
            // FileShare.Read lets other readers open the file at the same time, but makes writers'
            // opens fail, and the retry loop then waits on them.
            using (Stream file = GetFileStream(fileSystem, path, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (var reader = new StreamReader(file, Encoding))
            {
                var result = reader.ReadToEnd();
                reader.Close();
                file.Close();
                return result;
            }
        }

        public static void WriteWithExclusiveLock(this IFileSystem fileSystem, string path, string content)
        {
            using (Stream file = GetFileStream(fileSystem, path, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
            using (var writer = new StreamWriter(file, Encoding))
            {
                file.Seek(0, SeekOrigin.Begin);
                // Truncating after OpenOrCreate keeps old bytes from trailing the new content when
                // the new text is shorter than the file.
                file.SetLength(0);
                writer.Write(content);
                writer.Close();
                file.Close();
            }
        }

        /// <summary>
        /// The open still goes through the blocking retry loop, so this method can put the calling
        /// thread to sleep before its first await.
        /// </summary>
        public static async Task<string> ReadFileWithLockAsync(this IFileSystem fileSystem, string path)
        {
            using (var fileStream = GetFileStream(fileSystem, path, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (var streamReader = new StreamReader(fileStream, Encoding))
            {
                string result = await streamReader.ReadToEndAsync();
                streamReader.Close();
                fileStream.Close();
                return result;
            }
        }

        public static async Task WriteWithExclusiveLockAsync(this IFileSystem fileSystem, string path, string content)
        {
            using (var fileStream = GetFileStream(fileSystem, path, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
            using (var streamWriter = new StreamWriter(fileStream, Encoding))
            {
                fileStream.Seek(0, SeekOrigin.Begin);
                fileStream.SetLength(0);
                await streamWriter.WriteAsync(content);
                streamWriter.Close();
                fileStream.Close();
            }
        }

        private static Stream GetFileStream(IFileSystem fileSystem, string path, FileMode mode, FileAccess access, FileShare share)
        {
            int tryCount = 0;
            while (true)
            {
                try
                {
                    return fileSystem.FileStream.New(path, mode, access, share);
                }
                catch (Exception exception)
                {
                    tryCount++;
                    // Only security, access and IO errors are retried; with MaxTryCount 100 the
                    // call makes up to 101 attempts, with about 10 seconds of sleeps in total,
                    // before it rethrows the last error.
                    if (tryCount > MaxTryCount || !(exception is System.Security.SecurityException or UnauthorizedAccessException or IOException))
                    {
                        throw;
                    }

                    System.Threading.Thread.Sleep(RetryWait);
                }
            }
        }
    }
}
