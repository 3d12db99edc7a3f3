/*
 * Runs the container setup for a set of assemblies. It first registers attribute-marked
 * dependencies, then fixed repository and file system bindings, then app-settings and defaultable
 * external settings.
 */
using StructureMap;
using DeviceIntegrator.Infrastructure.LocalDB.Structure;
using System;
using System.IO.Abstractions;
using System.Reflection;
using System.Security;
using DeviceIntegrator.Infrastructure.LocalDB;

namespace DeviceIntegrator.Infrastructure.DependencyInjection
{
    public static class ContainerExtensions
    {
        public static void RegisterDiDependenciesInAssemblies(this IContainer container, params Assembly[] assembliesToScan)
        {
            try
            {
                container.RegisterDependenciesInAssemblies(assembliesToScan);
                // These two generic repository bindings are made explicitly, in addition to
                // whatever the attribute scan registered.
                container.Configure(x => x.For<IRepository<Operation>>().Use<GenericRepository<Operation>>());
                container.Configure(x => x.For<IRepository<ReceiptInfo>>().Use<GenericRepository<ReceiptInfo>>());
                container.Configure(x => x.For<IFileSystem>().Use<FileSystem>().Singleton());

                // Settings registration resolves IConfigurationFactory from the container, so it
                // has to run after the dependency scan that registers that factory.
                container.RegisterSettingsFromAppSettingsInAssemblies(assembliesToScan);
                // Only ConfigurationProvider settings marked as defaultable are registered here;
                // those that need external configuration are left to WaitForDeviceRegistration.
                container.RegisterExternalSettingsThatCanBeDefaultedInAssemblies(assembliesToScan);
            }
            catch (VerificationException ex)
            {
                // A VerificationException raised during registration is rewrapped as an
                // ApplicationException, with the original kept as the inner exception.
                throw new ApplicationException("This error is caused by internal problem in .NET. To resolve it install a hotfix: https://support.microsoft.com/en-us/kb/2748645", ex);
            }
        }
    }
}
