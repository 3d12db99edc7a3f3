using System;
using System.Threading;
using System.Threading.Tasks;

namespace Quaratro.Common
{
    /// <summary>
    /// Lazy value built once by one caller at a time. A factory that throws leaves it unbuilt, so the
    /// next read tries again; Reinitialize drops a built value so the next read builds it anew.
    /// </summary>
    public class AtomicLazy<T>
    {
        private readonly Func<T> _factory;
        private readonly object _lock = new object();
        private T _value;
        private volatile bool _initialized;

        public AtomicLazy(Func<T> factory)
        {
            _factory = factory ?? throw new ArgumentNullException(nameof(factory));
        }

        public AtomicLazy(Func<Task<T>> asyncFactory)
            : this(() => AsyncHelper.RunSync(asyncFactory))
        {
        }

        public bool Initialized => _initialized;

        public T Value
        {
            get
            {
                if (_initialized)
                {
                    return _value;
                }
                lock (_lock)
                {
                    if (!_initialized)
                    {
                        _value = _factory();
                        _initialized = true;
                    }
                    return _value;
                }
            }
        }

        public void Reinitialize()
        {
            lock (_lock)
            {
                _initialized = false;
                _value = default;
            }
        }
    }
}
