/*
 * Runs an external DocumentScanner.exe located beside this assembly and forwards the JSON lines it
 * prints to a SignalR client. Initialize must run first: it resolves and checks the exe path, and
 * without that path ScanDocument throws FileNotFoundException. ScanDocument builds a per-line
 * handler that deserializes each output line into UserScannedData and sends a success message for
 * it. PerformScan runs the process with a 15-second limit and reports whether it ended with a
 * non-negative exit code. Dispose clears the path, so scans after it throw.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions;
using System.Reflection;
using Quaratro.Common.Devices;
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.Devices;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;
using NLog;
using System.Text;

namespace DeviceIntegrator.Devices.DocumentScanner.Combo
{
    [Device(DeviceKind.DocumentScanner, "ComboCSLRDocumentScanner", "Passport Reader CSLR device", typeof(IDocumentScannerSettings))]
    public class ComboCSLRDocumentScanner : IDocumentScanner
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        
        /// <summary>
        /// Holds the outcome of the last Initialize; Dispose does nothing while it is false.
        /// </summary>
        private bool _isInitialized = false;

        private readonly IFileSystem _fileSystem;
        /// <summary>
        /// Null before Initialize and empty after Dispose; ScanDocument throws in either state.
        /// </summary>
        private string _scannerExePath;

        public ComboCSLRDocumentScanner(IFileSystem fileSystem)
        {            
            _fileSystem = fileSystem;
        }

        public void ScanDocument(object caller)
        {
            if (!string.IsNullOrWhiteSpace(_scannerExePath) && File.Exists(_scannerExePath))
            {
                // Can fire several times per scan, so each valid JSON line yields its own success
                // message to the caller.
                DataReceivedEventHandler onDataReceived = (sender, e) =>
                {
                    // A null line marks the end of the redirected output stream.
                    if (e.Data == null)
                        return;

                    try
                    {
                        var data = JsonConvert.DeserializeObject<UserScannedData>(e.Data);
                        SendResultToCaller(caller, new { Success = true, Data = data });
                    }
                    catch (Exception readEx)
                    {
                            // A line that does not parse is only logged; the caller gets no
                            // message for it.
                            Logger.Error(readEx, "ComboCSLRDocumentScannerScanDocument:: Błąd odczytu danych z ComboDocumentScanner: " + e.Data);
                    }                    
                };

                // False means a timeout or a negative exit code. A process that exits normally but
                // prints no valid JSON sends the caller nothing.
                if (!PerformScan(onDataReceived))
                {
                    SendResultToCaller(caller, new { Success = false, Error = ErrorCodes.CreateErrorCode(ErrorPrefixEnum.DocumentScanner, ErrorCodeEnum.InvalidArgument) });
                }
                return;
            }

            throw new FileNotFoundException("ComboCSLRDocumentScannerScanDocument:: ComboCSLRDocumentScanner::File DocummentScanner.exe does not exists!");
        }

        public bool Initialize()
        {
            bool isSuccess = true;

            try
            {
                // Resolved from the executing assembly's directory, not the working directory.
                _scannerExePath = _fileSystem.Path.Combine(_fileSystem.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "DocumentScanner.exe");
                if (!_fileSystem.File.Exists(_scannerExePath))
                {
                    Logger.Error("ComboCSLRDocumentScannerScanDocument:: Błąd inicjalizacji ComboDocumentScanner! Brak pliku: " + _scannerExePath);
                    isSuccess = false;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "ComboCSLRDocumentScannerScanDocument:: Błąd inicjalizacji ComboDocumentScanner!");
                isSuccess = false;
            }

            // A missing file or a thrown exception leaves the scanner uninitialized.
            _isInitialized = isSuccess;
            return isSuccess;
        }

        public void Dispose()
        {
            if (!_isInitialized)
            {
                return;
            }

            _isInitialized = false;
            _scannerExePath = string.Empty;
        }

        #region Private Methods

        private bool PerformScan(DataReceivedEventHandler onDataReceived)
        {
            var process = new System.Diagnostics.Process
            {
                StartInfo = new ProcessStartInfo(_scannerExePath)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    RedirectStandardOutput = true,
                    StandardOutputEncoding = Encoding.UTF8,
                },
                EnableRaisingEvents = true
            };

            // Disposes the process on every return path, including after Kill.
            using var processInner = process;

            processInner.OutputDataReceived += onDataReceived;
            processInner.Start();
            // Asynchronous line reading can only begin after Start, and only with
            // RedirectStandardOutput enabled.
            processInner.BeginOutputReadLine();

            // Timeout in milliseconds; false means the process was still running after 15 seconds.
            var successExit = processInner.WaitForExit(15000);

            if (!successExit)
            {
                processInner.Kill();
                return false;
            }

            // The parameterless wait also waits for redirected output to drain, so the handler
            // receives the remaining lines before it is detached.
            processInner.WaitForExit();
            processInner.OutputDataReceived -= onDataReceived;
            // For example, exit code 0 returns true and -1 returns false.
            return processInner.ExitCode >= 0;
        }

        /// <summary>
        /// A null caller silently drops the result. SendAsync is not awaited, so this returns
        /// before the send completes.
        /// </summary>
        private void SendResultToCaller(dynamic caller, object result)
        {
            if (caller != null)
            {
                ((IClientProxy)caller).SendAsync("sendScanDocumentResult", result);
            }
        }

        #endregion

        /// <summary>
        /// Target shape for each JSON output line. Newtonsoft matches property names
        /// case-insensitively by default, and absent fields keep their defaults.
        /// </summary>
        private class UserScannedData
        {
            public bool HasFirstPageData { get; set; }
            public bool HasSecondPageData { get; set; }

            public string FirstName { get; set; }
            public string SecondName { get; set; }
            public string LastName { get; set; }
            public DateTime? BirthDay { get; set; }
            public bool? IsMale { get; set; }
            public string DocumentNumber { get; set; }
            public string BirthPlace { get; set; }

            public string PersonalNumber { get; set; }
            public string Address { get; set; }
            public string PostalCode { get; set; }
            public string City { get; set; }
        }
    }
}
