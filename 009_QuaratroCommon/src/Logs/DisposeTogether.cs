using System;

namespace Quaratro.Common.Logs
{
    /// <summary>
    /// One handle for several disposables; they are disposed in reverse order of creation.
    /// </summary>
    public class DisposeTogether : IDisposable
    {
        private readonly IDisposable[] _disposables;

        public DisposeTogether(params IDisposable[] disposables)
        {
            _disposables = disposables;
        }

        public void Dispose()
        {
            for (var i = _disposables.Length - 1; i >= 0; i--)
            {
                _disposables[i]?.Dispose();
            }
        }
    }
}
