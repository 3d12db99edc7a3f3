/*
 * Persists one value of T as indented JSON in a single file and reads it back. Reads and writes
 * both go through the same SemaphoreSlim and the file system's locking read and write helpers.
 * Failures are logged rather than thrown, and readers see them as (false, default).
 */
using System;
using System.IO.Abstractions;
using System.Threading;
using System.Threading.Tasks;
using Quaratro.Common.IO;
using Newtonsoft.Json;
using NLog;

namespace DeviceIntegrator.Infrastructure.Configuration
{
    public class FileCache<T> : IFileCache<T>
        where T : new()
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private static readonly JsonSerializerSettings JsonSerializerSettings = new JsonSerializerSettings()
        {
            Formatting = Formatting.Indented
        };

        /// <summary>
        /// Shared by SaveToFileAsync and TryAcquireDataFromFile. Its initial count of 2 lets two
        /// such operations hold it at the same time.
        /// </summary>
        private readonly SemaphoreSlim _cacheFileAccessLocker = new SemaphoreSlim(2);
        private readonly IFileSystem _fileSystem;
        private readonly string _fileCacheDataPath;

        public FileCache(IFileSystem fileSystem, string fileCacheDataPath)
        {
            // A blank path is rejected at construction, so later calls always have a non-blank
            // path string.
            if (string.IsNullOrWhiteSpace(fileCacheDataPath))
            {
                throw new ArgumentNullException(nameof(fileCacheDataPath));
            }

            _fileSystem = fileSystem;
            _fileCacheDataPath = fileCacheDataPath;
        }

        public Task SetAsync(T value)
        {
            Logger.Trace("Saving data to file {0}", _fileCacheDataPath);
            try
            {
                return SaveToFileAsync(value);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed to save data to cache file");
            }

            return Task.FromResult(true);
        }

        public Task<(bool isSuccess, T value)> TryGetAsync()
        {
            Logger.Info("Reading cache data from file {0}", _fileCacheDataPath);
            // A missing file is a normal miss: it is logged as a warning and never touches the
            // semaphore.
            if (_fileSystem.File.Exists(_fileCacheDataPath) == false)
            {
                Logger.Warn("Cache file not found {0}", _fileCacheDataPath);

                return Task.FromResult((false, default(T)));
            }
            try
            {
                return TryAcquireDataFromFile();
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed to get data cached in file");
            }

            return Task.FromResult((false, default(T)));
        }

        private Task SaveToFileAsync(T data)
        {
            // The serialization and the write run inside a task started here rather than on the
            // caller's thread.
            var task = Task.Factory.StartNew(async () =>
            {
                try
                {
                    await _cacheFileAccessLocker.WaitAsync();
                    var dataToSave = JsonConvert.SerializeObject(data, JsonSerializerSettings);
                    await _fileSystem.WriteWithExclusiveLockAsync(_fileCacheDataPath, dataToSave);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Failed to save data to file '{0}'", _fileCacheDataPath);
                }
                finally
                {
                    _cacheFileAccessLocker.Release();
                }
            });

            return task;
        }

        private async Task<(bool success, T value)> TryAcquireDataFromFile()
        {
            try
            {
                await _cacheFileAccessLocker.WaitAsync();
                var fileContent = await _fileSystem.ReadFileWithLockAsync(_fileCacheDataPath);
                // Deserialization errors, like read errors, fall through to the catch and become
                // (false, default).
                var value = JsonConvert.DeserializeObject<T>(fileContent);
 
                return (true, value);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed to get data cached in file");

                return (false, default(T));
            }
            finally
            {
                // Released in finally, so a failed read or parse does not keep its slot taken.
                _cacheFileAccessLocker.Release();
            }
        }
    }
}
