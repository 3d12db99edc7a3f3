using NLog;
using Quaratro.Common;
using Quaratro.Common.Cache;
using Quaratro.Common.Devices;
using Quaratro.Common.Logs;
using Xunit;

namespace DeviceIntegrator.Tests.Common
{
    /// <summary>
    /// Each test owns its cache and disposes it, so regions and keys never carry over between
    /// tests.
    /// </summary>
    public class ApplicationCacheTests
    {
        [Fact]
        public void Values_expire_and_acquire_runs_again()
        {
            using var cache = new ApplicationCache();
            var calls = 0;
            // The first Get runs the acquire delegate and stores 1 for 100 ms.
            Assert.Equal(1, cache.Get("r", "k", () => ++calls, TimeSpan.FromMilliseconds(100)));
            // Within the lifetime the stored 1 is returned and the delegate does not run, so calls
            // stays at 1.
            Assert.Equal(1, cache.Get("r", "k", () => ++calls, TimeSpan.FromMilliseconds(100)));
            // Sleeping for three times the 100 ms lifetime leaves margin for timer lag before
            // expiry is checked.
            Thread.Sleep(300);
            Assert.False(cache.TryGet("r", "k", out int _));
            Assert.Equal(2, cache.Get("r", "k", () => ++calls, TimeSpan.FromMinutes(1)));
        }

        [Fact]
        public void ClearRegion_removes_only_that_region_and_null_is_a_hit()
        {
            using var owner = new ApplicationCache();
            IApplicationCache cache = owner;
            cache.Set("a", "k", "va");
            cache.Set("b", "k", "vb");
            // A null value is stored as an entry and is not treated as absent.
            cache.Set<string>("b", "null", null);

            // Clearing region "a" must leave both entries in region "b" in place.
            cache.ClearRegion("a");

            Assert.False(cache.TryGet("a", "k", out string _));
            Assert.True(cache.TryGet("b", "k", out string b));
            Assert.Equal("vb", b);
            // A stored null counts as a hit: TryGet returns true and yields null.
            Assert.True(cache.TryGet("b", "null", out string n));
            Assert.Null(n);
        }
    }

    public class LoggingManagerTests
    {
        [Fact]
        public void Scope_sets_log_file_and_action_until_disposed()
        {
            using (LoggingManager.SetLogFileScope(LogFile.PosWeb, "Sale"))
            {
                Assert.True(ScopeContext.TryGetProperty("LogFile", out var logFile));
                Assert.Equal("PosWeb", logFile);
                Assert.True(ScopeContext.TryGetProperty("ActionName", out var action));
                Assert.Equal("Sale", action);
            }
            // Disposing the scope removes both properties, so later log lines on this context
            // carry neither.
            Assert.False(ScopeContext.TryGetProperty("LogFile", out _));
            Assert.False(ScopeContext.TryGetProperty("ActionName", out _));
        }

        /// <summary>
        /// The log file name need not match the kind name, as BarcodeComReader mapping to
        /// BarcodeReader shows.
        /// </summary>
        [Theory]
        [InlineData(DeviceKind.BarcodeComReader, "BarcodeReader")]
        [InlineData(DeviceKind.ReceiptPrinter, "ReceiptPrinter")]
        public void Device_kind_scope_maps_to_its_log_file(DeviceKind kind, string expected)
        {
            using (LoggingManager.SetLogFileScope(kind))
            {
                Assert.True(ScopeContext.TryGetProperty("LogFile", out var logFile));
                Assert.Equal(expected, logFile);
            }
        }
    }

    public class AtomicLazyTests
    {
        [Fact]
        public void Builds_once_retries_after_failure_and_rebuilds_after_reinitialize()
        {
            var calls = 0;
            // The first build throws. Later builds return the running call count.
            var lazy = new AtomicLazy<int>(() => ++calls == 1 ? throw new InvalidOperationException() : calls);

            // A failed build is not cached: the exception propagates and the value stays
            // uninitialized.
            Assert.Throws<InvalidOperationException>(() => lazy.Value);
            Assert.False(lazy.Initialized);
            Assert.Equal(2, lazy.Value);
            // After a success the value is cached, so the builder does not run a third time.
            Assert.Equal(2, lazy.Value);

            // Reinitialize drops the cached value, and the next read builds again.
            lazy.Reinitialize();
            Assert.Equal(3, lazy.Value);
        }
    }

    public class RepeaterTests
    {
        [Fact]
        public void RepeatOnError_gives_up_after_its_attempts_with_the_last_error()
        {
            var calls = 0;
            var errors = 0;
            var e = Assert.Throws<InvalidOperationException>(() => ActionRepeater.RepeatOnError(
                () => throw new InvalidOperationException((++calls).ToString()), _ => errors++, 3, 0, "ctx", "action"));

            // Three attempts run, but the error callback fires only for the two that are retried.
            // The last error is rethrown unchanged, hence the message "3".
            Assert.Equal(3, calls);
            Assert.Equal(2, errors);
            Assert.Equal("3", e.Message);
        }

        [Fact]
        public void RepeatOnError_returns_the_first_success()
        {
            var calls = 0;
            // The first attempt fails and the second returns, so only two of the three allowed
            // calls are made.
            Assert.Equal("ok", ActionRepeater.RepeatOnError(() => ++calls < 2 ? throw new IOException() : "ok", 3, 0));
            Assert.Equal(2, calls);
        }

        [Fact]
        public void Retry_stops_when_cancelled()
        {
            using var cts = new CancellationTokenSource();
            var calls = 0;
            Assert.ThrowsAny<OperationCanceledException>(() =>
                Retry.Do<int>(() => { calls++; cts.Cancel(); throw new IOException(); }, TimeSpan.FromSeconds(5), cts.Token, 10));
            // Cancelling during the first attempt ends retrying, and the other nine attempts are
            // never made.
            Assert.Equal(1, calls);
        }
    }
}
