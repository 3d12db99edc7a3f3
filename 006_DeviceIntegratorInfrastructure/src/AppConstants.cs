/*
 * Holds application-wide names, identifiers and limits, plus the detected OS architecture string.
 * The architecture comes from a lazy holder whose initializer switches on
 * RuntimeInformation.OSArchitecture. X86 and X64 map to "x86" and "x64". Any other value, such as
 * Arm64, is logged as an error and reported as the "x64" fallback.
 */
using Quaratro.Common;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using Microsoft.AspNetCore.SignalR;
using System;
using System.Collections.Concurrent;
using System.Management;
using System.Runtime.InteropServices;
using NLog;

namespace DeviceIntegrator.Infrastructure
{
    public static class AppConstants
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Name of the application
        /// </summary>
        public const string ApplicationName = "DeviceIntegrator";
        /// <summary>
        /// Constant string interpolation that evaluates to "DeviceIntegratorService". Other classes
        /// use it as the Windows service name in WMI and registry lookups.
        /// </summary>
        public const string ServiceName = $"{ApplicationName}Service";

        /// <summary>
        /// The product name.
        /// </summary>
        public const string ProductName = "VelvoLix";

        /// <summary>
        /// The name of our company
        /// </summary>
        public const string Company = "VelvoLix Solutions SA";

        /// <summary>
        /// Identifier of the application.
        /// </summary>
        public const string ApplicationId = "f5c2ea2c-930c-4e10-8f80-26b45e06f963";

        /// <summary>
        /// The number of invalid update attempts.
        /// </summary>
        public const int MaxInvalidUpdateAttempts = 500;

        public static string OsArchitecture
        {
            get
            {
                return OsArchitectureLazy.Value;
            }
        }

        private static readonly AtomicLazy<string> OsArchitectureLazy = new AtomicLazy<string>(() => 
            {
                switch (RuntimeInformation.OSArchitecture)
                {
                    case Architecture.X86: return "x86";
                    case Architecture.X64: return "x64";
                    default:
                        Logger.Error("Not supported OS architecture {OsArchitecture}, fallback will be used ({FallbackOsArchitecture})", RuntimeInformation.OSArchitecture.ToString(), FallbackOsArchitecture);
                        return FallbackOsArchitecture;
                }
            });
        /// <summary>
        /// Being a const, it is inlined into the initializer lambda, so declaring it after
        /// OsArchitectureLazy causes no ordering problem.
        /// </summary>
        private const string FallbackOsArchitecture = "x64";
    }
}
