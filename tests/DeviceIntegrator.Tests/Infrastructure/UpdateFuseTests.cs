using System;
using DeviceIntegrator.Infrastructure.Update;
using Xunit;

namespace DeviceIntegrator.Tests.Infrastructure
{
    public class UpdateFuseTests
    {
        /// <summary>
        /// Only "true", in any case, disables the update. An absent variable or "false" leaves it
        /// allowed.
        /// </summary>
        [Theory]
        [InlineData(null, true)]
        [InlineData("false", true)]
        [InlineData("true", false)]
        [InlineData("TRUE", false)]
        public void UpdateIsDisabledOnlyByTrue(string value, bool allowed)
        {
            const string name = "DEVICE_INTEGRATOR__DISABLE_UPDATE";
            var previous = Environment.GetEnvironmentVariable(name);
            // Environment variables are process-wide, so the previous value is put back in
            // finally. Null removes the variable.
            Environment.SetEnvironmentVariable(name, value);
            try
            {
                var fuse = new UpdateFuse();
                Assert.Equal(allowed, fuse.IsUpdateAllowed);
                Assert.StartsWith(allowed ? "Automatic update is enabled" : "Automatic update is disabled", fuse.Info);
            }
            finally
            {
                Environment.SetEnvironmentVariable(name, previous);
            }
        }
    }
}
