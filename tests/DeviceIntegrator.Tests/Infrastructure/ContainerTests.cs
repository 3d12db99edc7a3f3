/*
 * Builds the infrastructure container as the program registers it and checks what it resolves: the
 * lifetimes of services used at start, the checker's default settings, and how the monitored TCP
 * handler ends a request whose peer closes the connection without answering. Each test builds its
 * own container through InfrastructureContainer and disposes it with using, so no instance is
 * shared between tests.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection;
using DeviceIntegrator.Infrastructure.LocalDB;
using DeviceIntegrator.Infrastructure.Network;
using DeviceIntegrator.Infrastructure.TcpIp.NewTcpIp;
using DeviceIntegrator.Infrastructure.Update;
using DeviceIntegrator.Infrastructure.Wrappers;
using Microsoft.Extensions.Configuration;
using Quaratro.Common;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace DeviceIntegrator.Tests.Infrastructure
{
    public class ContainerTests
    {
        /// <summary>The infrastructure assembly registered as the program registers it, with empty settings.</summary>
        private static StructureMap.Container InfrastructureContainer()
        {
            var container = StructureMapContainerFactory.CreateContainer();
            container.Configure(x =>
            {
                // An empty configuration leaves every setting unset, so the values checked below
                // are the code's own defaults.
                x.For<IConfiguration>().Use(new ConfigurationBuilder().Build());
                x.For<IApplicationExitCancellationTokenManager>().Use<ApplicationExitCancellationTokenManager>().Singleton();
            });
            container.RegisterDiDependenciesInAssemblies(typeof(IDbManager).Assembly);
            return container;
        }

        [Fact]
        public void InfrastructureRegistration_ResolvesStartServices_WithTheirLifetimesAndDefaultSettings()
        {
            using var container = InfrastructureContainer();

            // The same instance from two resolves means one instance per container; ITime below
            // gets a new one on each resolve.
            Assert.Same(container.GetInstance<IInternetConnectionMonitor>(), container.GetInstance<IInternetConnectionMonitor>());
            Assert.Same(container.GetInstance<IUpdateDelayCalculator>(), container.GetInstance<IUpdateDelayCalculator>());
            Assert.NotSame(container.GetInstance<ITime>(), container.GetInstance<ITime>());
            Assert.NotNull(container.GetInstance<IDbManager>());
            var checker = container.GetInstance<IInternetConnectionChecker>();
            // With the empty configuration these are the checker's fallback values, timeout 1000
            // and monitoring interval 5000; changing either default breaks this check.
            Assert.Equal((1000, 5000), (checker.Configuration.Timeout, checker.Configuration.MonitoringInterval));
        }

        [Fact]
        public void MonitoredTcpHandler_WhosePeerClosesAfterTheRequest_AnswersNoBytes()
        {
            using var container = InfrastructureContainer();
            // Port 0 lets the system pick a free loopback port, read back from LocalEndpoint for
            // the handler to connect to.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var handler = container.GetInstance<TcpCommunicationHandlerWithMonitor>();
            handler.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            using var peer = listener.AcceptTcpClient();
            // Waits up to five seconds for the handler to report itself connected before the
            // request is sent.
            SpinWait.SpinUntil(() => handler.Connected, 5000);

            // The request runs on a worker thread so the test can play the peer meanwhile: read
            // the one request byte, then close without writing an answer.
            var response = Task.Run(() => handler.SendRequestAndGetResponse(new byte[] { 1 }));
            peer.GetStream().ReadByte();
            peer.Close();

            // The bounded wait turns a handler that keeps waiting on the closed socket into a
            // failed test instead of a hung run.
            Assert.True(response.Wait(5000), "The handler still waits for an answer from a closed connection");
            Assert.Empty(response.Result);
            handler.Disconnect();
            listener.Stop();
        }
    }
}
