/*
 * Tags log output with a log file name under "LogFile" and an action name under "ActionName", in
 * two ways. Extension methods on LogEventBuilder add these properties to a single event. The
 * static methods push them onto NLog's ScopeContext and return an IDisposable that removes them
 * when disposed, so every event logged inside the using block carries them. DeviceKind overloads
 * derive the file name from the kind's enum name.
 */
using System;
using Quaratro.Common.Devices;
using NLog;

namespace Quaratro.Common.Logs
{
    public static class LoggingManager
    {
        public static LogEventBuilder SetLogFileScope(this LogEventBuilder logEventBuilder, LogFile logFile)
        {
            // ToString("G") gives the member name, e.g. LogFile.PosWeb becomes "PosWeb".
            return logEventBuilder.Property(LogFileScope.LogFileLoggerItemName, logFile.ToString("G"));
        }

        public static LogEventBuilder SetLogFileScope(this LogEventBuilder logEventBuilder, LogFile logFile, string actionName)
        {
            return logEventBuilder
                .Property(LogFileScope.LogFileLoggerItemName, logFile.ToString("G"))
                .Property(ActionLoggerScope.ActionNameLoggerItemName, actionName);
        }

        public static LogEventBuilder SetActionScope(this LogEventBuilder logEventBuilder, string actionName)
        {
            return logEventBuilder.Property(ActionLoggerScope.ActionNameLoggerItemName, actionName);
        }

        public static IDisposable SetLogFileScope(LogFile logFile)
        {
            return new LogFileScope(logFile.ToString("G"));
        }

        public static IDisposable SetLogFileScope(LogFile logFile, string actionName)
        {
            // Both scopes are pushed, file first and then action, and handed to DisposeTogether,
            // so the caller disposes a single returned object.
            return new DisposeTogether(
                new LogFileScope(logFile.ToString("G")),
                new ActionLoggerScope(actionName)
            );
        }

        public static IDisposable SetActionScope(string actionName)
        {
            return new ActionLoggerScope(actionName);
        }

        public static LogEventBuilder SetLogFileScope(this LogEventBuilder logEventBuilder, DeviceKind deviceKind)
        {
            var logFile = GetLogFile(deviceKind);
            // The property value here is the mapped string, so device events carry the same text
            // as a LogFile-based call for the member of the same name.
            return logEventBuilder.Property(LogFileScope.LogFileLoggerItemName, logFile);
        }

        public static LogEventBuilder SetLogFileScope(this LogEventBuilder logEventBuilder, DeviceKind deviceKind, string actionName)
        {
            var logFile = GetLogFile(deviceKind);
            return logEventBuilder
                .Property(LogFileScope.LogFileLoggerItemName, logFile)
                .Property(ActionLoggerScope.ActionNameLoggerItemName, actionName);
        }

        public static IDisposable SetLogFileScope(DeviceKind deviceKind)
        {
            return new LogFileScope(GetLogFile(deviceKind));
        }

        public static IDisposable SetLogFileScope(DeviceKind deviceKind, string actionName)
        {
            var logFile = GetLogFile(deviceKind);
            return new DisposeTogether(
                new LogFileScope(logFile),
                new ActionLoggerScope(actionName)
            );
        }

        private static string GetLogFile(DeviceKind deviceKind)
        {
            // Only BarcodeComReader is renamed, to LogFile.BarcodeReader's name; every other kind
            // uses its own name, e.g. DeviceKind.CardReader gives "CardReader".
            return deviceKind == DeviceKind.BarcodeComReader
                ? LogFile.BarcodeReader.ToString("G")
                : deviceKind.ToString("G");
        }

        private class LogFileScope : IDisposable
        {
            public const string LogFileLoggerItemName = "LogFile";

            private readonly IDisposable _scope;

            public LogFileScope(string logFile)
            {
                // The property is pushed on construction, so it is active from creation until
                // Dispose.
                _scope = ScopeContext.PushProperty(LogFileLoggerItemName, logFile);
            }

            public void Dispose()
            {
                _scope?.Dispose();
            }
        }

        private class ActionLoggerScope : IDisposable
        {
            public const string ActionNameLoggerItemName = "ActionName";

            private readonly IDisposable _scope;

            public ActionLoggerScope(string actionName)
            {
                _scope = ScopeContext.PushProperty(ActionNameLoggerItemName, actionName);
            }

            public void Dispose()
            {
                _scope?.Dispose();
            }
        }
    }
}
