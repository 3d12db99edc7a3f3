using DeviceIntegrator.Infrastructure.DependencyInjection;
using DeviceIntegrator.Infrastructure.LocalDB;
using DeviceIntegrator.Infrastructure.Network;
using DeviceIntegrator.Infrastructure.Update;
using DeviceIntegrator.Infrastructure.Wrappers;
using Microsoft.Extensions.Configuration;
using Quaratro.Common;
using Xunit;

namespace DeviceIntegrator.Tests.Infrastructure
{
    public class ContainerTests
    {
        [Fact]
        public void InfrastructureRegistration_ResolvesStartServices_WithTheirLifetimesAndDefaultSettings()
        {
            using var container = StructureMapContainerFactory.CreateContainer();
            // An empty configuration makes every setting fall back to its default.
            container.Configure(x =>
            {
                x.For<IConfiguration>().Use(new ConfigurationBuilder().Build());
                x.For<IApplicationExitCancellationTokenManager>().Use<ApplicationExitCancellationTokenManager>().Singleton();
            });

            container.RegisterDiDependenciesInAssemblies(typeof(IDbManager).Assembly);

            // Singleton registrations return the same instance on each resolve, while ITime yields
            // a new one each time.
            Assert.Same(container.GetInstance<IInternetConnectionMonitor>(), container.GetInstance<IInternetConnectionMonitor>());
            Assert.Same(container.GetInstance<IUpdateDelayCalculator>(), container.GetInstance<IUpdateDelayCalculator>());
            Assert.NotSame(container.GetInstance<ITime>(), container.GetInstance<ITime>());
            Assert.NotNull(container.GetInstance<IDbManager>());
            var checker = container.GetInstance<IInternetConnectionChecker>();
            // 1000 and 5000 are the defaults that apply with empty configuration.
            Assert.Equal((1000, 5000), (checker.Configuration.Timeout, checker.Configuration.MonitoringInterval));
        }
    }
}
