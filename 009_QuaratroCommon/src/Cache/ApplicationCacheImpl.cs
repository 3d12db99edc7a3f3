/*
 * Caches values in process memory under region-qualified string keys, using a
 * System.Runtime.Caching MemoryCache with absolute expiration (15 minutes unless a time is given).
 * Each key becomes "$region_{region}_{key}", so regions are only key prefixes: ClearRegion removes
 * entries by prefix, and Clear swaps in a whole new MemoryCache. Get reads first; on a miss it
 * runs the acquire function under a per-key lock and then stores the result. Values are wrapped
 * before they are stored, so null or default results can be cached and told apart from a miss.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.Caching;
using System.Threading.Tasks;

namespace Quaratro.Common.Cache
{
    public interface IApplicationCache
    {
        /// <summary>
        /// Marked as an error, so calling this overload through the interface is a compile-time
        /// error; without it, an async lambda would cache the Task instead of its result.
        /// </summary>
        [Obsolete("Don't cache tasks", true)]
        T Get<T>(string regionName, string key, Func<Task<T>> acquire, TimeSpan? expirationTime = null);

        T Get<T>(string regionName, string key, Func<T> acquire, TimeSpan? expirationTime = null);

        bool TryGet<T>(string regionName, string key, out T value);

        void Set<T>(string regionName, string key, T data, TimeSpan? expirationTime = null);

        void Remove(string regionName, string key);

        void ClearRegion(string regionName);

        void Clear();
    }

    public class ApplicationCache : IApplicationCache, IDisposable
    {
        private static readonly TimeSpan ExpirationTimeIfNotSpecified = TimeSpan.FromMinutes(15);

        private MemoryCache _cache;

        public string MemoryCacheName => _cache.Name;

        /// <summary>
        /// Hands out one lock object per raw key, so misses on one key contend for the same lock
        /// while different keys use different locks.
        /// </summary>
        private readonly InvokingAcquireFuncLock _invokingAcquireFuncLock = new InvokingAcquireFuncLock();

        private readonly object _clearCacheLockObject = new object();

        public ApplicationCache()
        {
            _cache = CreateNewMemoryCache();
        }

        public void Dispose()
        {
            _cache?.Dispose();
        }

        public T Get<T>(string regionName, string key, Func<Task<T>> acquire, TimeSpan? expirationTime = default(TimeSpan?))
        {
            throw new InvalidOperationException("Don't cache Task, check for missing async/await");
        }

        public T Get<T>(string regionName, string key, Func<T> acquire, TimeSpan? expirationTime)
        {
            if (TryGet(regionName, key, out T value))
            {
                return value;
            }

            T res;
            try
            {
                lock (_invokingAcquireFuncLock.GetOrCreateLockObject(regionName, key))
                {
                    // Checked again inside the lock: a thread that waited while another ran
                    // acquire finds the stored result and does not call acquire again.
                    if (TryGet(regionName, key, out value))
                    {
                        return value;
                    }

                    res = ExecuteAcquireFunc(acquire);
                    // The coalesce yields a non-nullable TimeSpan, which selects the private Set;
                    // if acquire throws, nothing is stored and the exception propagates after the
                    // finally.
                    this.Set(regionName, key, res, expirationTime ?? ExpirationTimeIfNotSpecified);
                }
            }
            finally
            {
                // Drops the key's lock object whether acquire succeeded or threw, so the lock
                // dictionary does not keep an entry for every key ever requested.
                _invokingAcquireFuncLock.RemoveLockObject(regionName, key);
            }

            return res;
        }

        public bool TryGet<T>(string regionName, string key, out T value)
        {
            if (_cache.Get(CreateRawKey(regionName, key)) is ValueWrapper valueWrapper)
            {
                value = (T) valueWrapper.Value;
                return true;
            }

            value = default;
            return false;
        }

        public void Set<T>(string regionName, string key, T data, TimeSpan? expirationTime)
        {
            // Without the coalesce this call would bind to this same public overload; the
            // non-nullable argument routes it to the private Set.
            this.Set(regionName, key, data, expirationTime ?? ExpirationTimeIfNotSpecified);
        }

        public void Remove(string regionName, string key)
        {
            _cache.Remove(CreateRawKey(regionName, key));
        }

        public void ClearRegion(string regionName)
        {
            var prefix = CreateRawKeyPrefixWithRegion(regionName);

            // ToList collects the matching keys first, so removals happen after enumeration ends;
            // e.g. region "users" gives prefix "$region_users_" and removes "$region_users_42".
            foreach (var regionKey in _cache.Where(i => i.Key.StartsWith(prefix, StringComparison.Ordinal)).Select(i => i.Key).ToList())
            {
                _cache.Remove(regionKey);
            }
        }

        public void Clear()
        {
            ReplaceCacheInstanceWithNewOne();
        }

        #region Private methods

        private void ReplaceCacheInstanceWithNewOne()
        {
            MemoryCache oldCache;
            // The new cache is built before the lock so the locked section is only the reference
            // swap; the old cache is disposed after the swap, also outside the lock.
            MemoryCache newCache = CreateNewMemoryCache();

            lock (_clearCacheLockObject)
            {
                oldCache = _cache;
                _cache = newCache;
            }

            oldCache.Dispose();
        }

        private MemoryCache CreateNewMemoryCache()
        {
            return new MemoryCache(GetType().FullName, config: null);
        }

        private static T ExecuteAcquireFunc<T>(Func<T> acquire)
        {
            return acquire();
        }

        private void Set<T>(string regionName, string key, T data, TimeSpan cacheTime)
        {
            var item = new ValueWrapper {Value = data};
            // Expiration is absolute from now in UTC; e.g. with the 15-minute default, an entry
            // set at 10:00 UTC expires at 10:15 however often it is read.
            _cache.Set(CreateRawKey(regionName, key), item, DateTimeOffset.UtcNow.Add(cacheTime));
        }

        private static string CreateRawKey(string regionName, string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key), "Cache key cannot be null");
            }

            return CreateRawKeyPrefixWithRegion(regionName) + key;
        }

        private static string CreateRawKeyPrefixWithRegion(string regionName)
        {
            return $"$region_{regionName}_";
        }

        #endregion

        /// <summary>
        /// Lets null values be stored, which MemoryCache.Set rejects, and lets TryGet treat any
        /// result that is not a wrapper as a miss.
        /// </summary>
        private class ValueWrapper
        {
            public object Value { get; set; }
        }

        private class InvokingAcquireFuncLock
        {
            private readonly ConcurrentDictionary<string, object> _locks = new ConcurrentDictionary<string, object>(StringComparer.Ordinal);

            public object GetOrCreateLockObject(string regionName, string key)
            {
                return _locks.GetOrAdd(CreateRawKey(regionName, key), k => new object());
            }

            public void RemoveLockObject(string regionName, string key)
            {
                _locks.TryRemove(CreateRawKey(regionName, key), out _);
            }
        }
    }
}
