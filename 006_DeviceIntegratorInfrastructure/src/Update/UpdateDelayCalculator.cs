/*
 * Computes the wait between update checks as a base interval times a failure multiplier, capped at
 * twelve hours. The checker calls Increment after each failed pass, Reset after a successful
 * download, and Calculate before each wait.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;
using Quaratro.Common.Logs;
using System;

namespace DeviceIntegrator.Infrastructure.Update
{
    [Dependency(LifetimeScope = LifetimeScope.Singleton)]
    public sealed class UpdateDelayCalculator : IUpdateDelayCalculator
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// 12 hours is 43,200,000 ms, the upper bound of any returned delay.
        /// </summary>
        private readonly int _maxDelayValue = (int)TimeSpan.FromHours(12).TotalMilliseconds;
        private readonly int _checkInterval;
        private int _updateDelayMultiplier;

        public UpdateDelayCalculator(IUpdateCheckerSettings settings)
        {
            _updateDelayMultiplier = 1;
            // Enforces a floor of 600,000 ms (10 minutes): a configured 300,000 becomes 600,000,
            // while 900,000 stays 900,000.
            _checkInterval = Math.Max(600000, settings.CheckInterval);
            LogConfiguration(settings);
        }

        public void Increment()
        {
            _updateDelayMultiplier++;
        }

        public void Reset()
        {
            _updateDelayMultiplier = 1;
        }

        public TimeSpan Calculate()
        {
            // Example: a 600,000 ms interval after two failures (multiplier 3) gives 1,800,000 ms;
            // from multiplier 72 onward the 12-hour cap is what gets returned.
            int delayTimeMs = _checkInterval * _updateDelayMultiplier;

            Logger.Info("Calculated delay => {0} [ms].", delayTimeMs);

            return TimeSpan.FromMilliseconds(Math.Min(delayTimeMs, _maxDelayValue));
        }

        private void LogConfiguration(IUpdateCheckerSettings settings)
        {
            using var _ = LoggingManager.SetLogFileScope(LogFile.Updater, "UpdateChecker::Init");

            // Logs both the raw configured value and the effective interval after the floor, so a
            // raised value shows up in the log.
            Logger.Info("DeviceIntegrator.UpdateChecker.CheckInterval => {0} [ms].", settings.CheckInterval);
            Logger.Info("Check interval set to {0} [ms].", _checkInterval);
        }
    }
}
