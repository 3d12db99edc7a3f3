/*
 * Drives a Wacom STU signature pad in one of two modes chosen by settings. One mode is an embedded
 * form bound to the USB pad found by Initialize; the other is an external helper process whose
 * first output line is read as JSON. Either way, the captured signature reaches every hub client
 * as a "sendSignature" message through Push. In form mode, ShowForm creates the form and starts a
 * background watcher that shares a cancellation token with it. Pressing OK reads the PNG, cancels
 * the token and pushes the image, and the watcher then calls CloseForm.
 */
using DemoButtons;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using Quaratro.Common.Devices;
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.SignatureReader.Dto;
using DeviceIntegrator.Infrastructure.Devices;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;
using NLog;
using System;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Quaratro.Common;
using wgssSTU;

namespace DeviceIntegrator.Devices.SignatureReader.Wacom
{
    [Device(DeviceKind.SignatureReader, "Wacom430SignatureReader", "STU", typeof(ISignatureReaderSettings))]
    public class Wacom430SignatureReader : IPushDevice, ISignatureReader
    {
        /// <summary>
        /// Null whenever no form is open. ShowForm only creates a form while this is null, and
        /// CloseForm sets it back to null.
        /// </summary>
        private SignatureForm _signatureForm;
        /// <summary>
        /// Set only by a successful Initialize; without it, form mode shows nothing.
        /// </summary>
        private IUsbDevice _usbDevice;
        /// <summary>
        /// The last helper process started. CloseForm kills it but does not clear the field.
        /// </summary>
        private Process _process;
        private readonly IHubContext _hubContext;
        private readonly ISignatureReaderSettings _signatureReaderSettings;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Replaced for each new form. It is cancelled by OK or by CloseForm to end that form's
        /// watcher.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        public Wacom430SignatureReader(
            IHubContext hubContext,
            ISignatureReaderSettings signatureReaderSettings)
        {
            _hubContext = hubContext;
            _signatureReaderSettings = signatureReaderSettings;
        }

        private bool UseProcess =>
            _signatureReaderSettings.UseExternalProcessForWacom;

        /// <summary>
        /// Returns false when the SDK cannot enumerate pads or none is attached, and leaves the
        /// current device field untouched.
        /// </summary>
        public bool Initialize()
        {
            Logger.Info("Initializing the Wacom 430 signature reader device {0}", _signatureReaderSettings.DumpInterface());

            if (!TryGetDevice(out var device))
            {
                return false;
            }

            _usbDevice = device;
            return true;
        }

        /// <summary>
        /// Picks the first pad from the SDK list. Returns false when enumeration fails or the list
        /// is empty.
        /// </summary>
        private static bool TryGetDevice(out IUsbDevice usbDevice)
        {
            if (!TryGetAllDevices(out var devices))
            {
                usbDevice = null;
                return false;
            }

            if (devices.Count == 0)
            {
                Logger.Warn("No Wacom Pad detected, checks if the device is connected and ready in the system");
                usbDevice = null;
                return false;
            }

            // select the first device, don't care if it's more than one
            usbDevice = devices[0];
            // Example: with three pads attached, index 0 is used and the warning reports a count
            // of 3.
            if (devices.Count > 1)
            {
                Logger.Warn("Detected multiple ({0}) Wacom Pads, the first one will be used " +
                            " (file name: {1}).", devices.Count, usbDevice.fileName);
            }
            Logger.Info("Wacom Pad signature reader device selected (file name: {0})", usbDevice.fileName);
            return true;
        }

        private static bool TryGetAllDevices(out UsbDevices usbDevices)
        {
            try
            {
                // Constructing the COM class enumerates the pads. A COMException is logged with a
                // hint to reinstall the SDK, any other exception is logged separately, and both
                // return false.
                usbDevices = new UsbDevicesClass();
                return true;
            }

            catch (COMException e)
            {
                Logger.Error(e, "Exception occurred on getting the devices, try to install/reinstall the Wacom STU SDK");
                usbDevices = null;
                return false;
            }

            catch (Exception e)
            {
                Logger.Error(e, "Exception occurred on getting USB devices using the Wacom Interop COM class");
                usbDevices = null;
                return false;
            }
        }

        /// <summary>
        /// In process mode, every call starts a new helper. In form mode, a call while a form is
        /// already open does nothing. Errors are logged inside the SignatureReader log scope and
        /// then rethrown to the caller.
        /// </summary>
        public void ShowForm(ShowSignatureFormDto dto)
        {
            using (LoggingManager.SetLogFileScope(LogFile.SignatureReader, "ShowForm"))
            {
                try
                {
                    if (UseProcess)
                    {
                        SpawnNewProcess(dto);
                        return;
                    }

                    if (_signatureForm == null && _usbDevice != null)
                    {
                        _signatureForm = CreateSignatureForm(dto, _usbDevice);
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Exception occurred on showing the signature reader form");
                    throw;
                }
            }
        }

        private void SpawnNewProcess(ShowSignatureFormDto dto)
        {
            // Escapes embedded quotes so the text stays one quoted argument: She said "hi" becomes
            // "She said \"hi\"". A null dto or blank text falls back to the default prompt.
            var escapedDisplayText = dto?.CustomDisplayText?.Replace("\"", "\\\"");
            // Standard output must be redirected, with shell execute off, for BeginOutputReadLine
            // to deliver lines to the handler.
            var procInfo = new ProcessStartInfo()
            {
                FileName = "DiWacomUtility.exe",
                WindowStyle = ProcessWindowStyle.Minimized,
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                Arguments = string.IsNullOrWhiteSpace(escapedDisplayText)
                    ? $@"""Please provide your signature pattern"""
                    : $@"""{escapedDisplayText}""",
            };
            Logger.Info("ApplicationLoader.StartProcessAndBypassUac(procInfo)");
            _process = ApplicationLoader.StartProcessAndBypassUac(procInfo);
            Logger.Info("ApplicationLoader.StartProcessAndBypassUac(procInfo) finished");
            Logger.Info("_process.OutputDataReceived += Process_OutputDataReceived;");
            // The handler is attached after the process has started, then reading begins.
            _process.OutputDataReceived += Process_OutputDataReceived;
            _process.BeginOutputReadLine();
        }

        /// <summary>
        /// Builds an embedded, borderless form with no control box, wires its OK and Clear buttons,
        /// and starts the watcher. A null dto or blank text uses the default prompt.
        /// </summary>
        private SignatureForm CreateSignatureForm(ShowSignatureFormDto dto, IUsbDevice usbDevice)
        {
            Logger.Info("Creating new signature reader form");
            var signatureForm = new SignatureForm(usbDevice, "WACOM Signature Reader",
                (dto == null || string.IsNullOrWhiteSpace(dto.CustomDisplayText)) ? "Please provide your signature pattern" : dto.CustomDisplayText)
            {
                ControlBox = false,
                FormBorderStyle = System.Windows.Forms.FormBorderStyle.None,
                TopLevel = false,
            };
            signatureForm.OkButtonClick += DataReceivedEvent;
            signatureForm.ClearButtonClick += ClearSignature;
            // The token is cancelled when OK is pressed or the form is closed. The background task
            // then closes the form if it is still open; it reads _signatureForm, so the field is
            // set before it starts.
            _signatureForm = signatureForm;
            _cancellationTokenSource = new CancellationTokenSource();
            Task.Run(() =>
            {
                CloseAndDisconnect(_cancellationTokenSource.Token);
            });
            return signatureForm;
        }

        /// <summary>
        /// Handles only the first output line, because the handler detaches itself before parsing.
        /// The parsed SignatureDto is pushed and the helper is killed. If the line fails to parse,
        /// the error is logged and nothing is pushed.
        /// </summary>
        private void Process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            try
            {
                if (_process != null)
                {
                    _process.OutputDataReceived -= Process_OutputDataReceived;
                }
                var json = JsonConvert.DeserializeObject<SignatureDto>(e.Data);
                Push(json);
                _process?.Kill();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception occurred on processing the process output");
            }
        }

        /// <summary>
        /// Never throws; failures are only logged. In process mode it detaches the output handler
        /// and kills the helper. In form mode it unhooks both buttons before clearing and closing,
        /// so no click reaches a form being torn down.
        /// </summary>
        public void CloseForm()
        {
            try
            {
                if (UseProcess)
                {
                    if(_process == null) return;
                    _process.OutputDataReceived -= Process_OutputDataReceived;
                    _process.Kill();
                    return;
                }

                // Example: CloseForm nulls the field and then cancels the token. The watcher's
                // delay throws, its catch calls CloseForm again, and this check returns at once.
                if (_signatureForm == null) return;

                _signatureForm.OkButtonClick -= DataReceivedEvent;
                _signatureForm.ClearButtonClick -= ClearSignature;
                _signatureForm.ClearScreen();
                _signatureForm.FormClose();
                _signatureForm = null;
                // Ends the form's watcher when the form is closed before OK is pressed.
                _cancellationTokenSource?.Cancel();
            }
            catch (Exception e)
            {
                Logger.Error(e, "Exception occurred on closing the signature form");
            }
        }

        /// <summary>
        /// A fire-and-forget watcher that waits until OK is pressed and then closes the form, or
        /// ends when CloseForm has closed it. If the tablet is not connected at start, it exits
        /// and never closes the form.
        /// </summary>
        private async void CloseAndDisconnect(CancellationToken token)
        {
            try
            {
                if (!_signatureForm.IsTabletConnected)
                {
                    return;
                }
                while (!token.IsCancellationRequested)
                {
                    // Polls every 100 ms. Cancelling during the delay throws a
                    // TaskCanceledException, which the catch below handles.
                    await Task.Delay(100, token);
                }
                // Reached when cancellation is noticed between delays rather than during one.
                CloseForm();
            }
            catch (Exception ex)
            {
                // Cancellation is the normal end of the wait, so it closes the form; any other
                // error is only logged.
                if (ex.IsTaskCancelledException())
                {
                    CloseForm();
                }
                else
                {
                    Logger.Error(ex, "Unhandled error occurred when running Wacom.CloseAndDisconnect device task");
                }
            }
        }

        /// <summary>
        /// Closes whichever mode is active and drops the pad, so Initialize must run again before
        /// form mode works.
        /// </summary>
        public void Dispose()
        {
            CloseForm();
            _usbDevice = null;
        }

        /// <summary>
        /// Sends data to every connected hub client as "sendSignature". The send task is not
        /// awaited, so only exceptions raised while starting the send are caught here.
        /// </summary>
        public void Push(object data)
        {
            using (LoggingManager.SetActionScope("Broadcast"))
            {
                try
                {
                    _hubContext.Clients.All.SendAsync("sendSignature", data);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Exception occurred on bradcasting the read signature");
                }
            }
        }

        /// <summary>
        /// The finalizer runs the same cleanup as Dispose.
        /// </summary>
        ~Wacom430SignatureReader()
        {
            Dispose();
        }

        /// <summary>
        /// Clear button handler: wipes the ink on the form and only logs any error.
        /// </summary>
        private void ClearSignature(object sender, EventArgs e)
        {
            try
            {
                _signatureForm.ClearScreen();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception occurred on clearing the signature form");
            }
        }

        private void DataReceivedEvent(object sender, EventArgs e)
        {
            using (LoggingManager.SetActionScope("DataReceived"))
            {
                try
                {
                    Logger.Info("DataRecivedEvent");
                    // The image is read before the token is cancelled, because cancellation lets
                    // the watcher close the form and null the field that GetSignature reads.
                    var signature = new { Signature = GetSignature() };
                    _cancellationTokenSource.Cancel();
                    Logger.Info("Sending the signature with size {0} bytes", signature.Signature.Length);
                    Push(signature);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Exception occurred on sending the received data");
                }
            }
        }

        /// <summary>
        /// Encodes the form's current image as PNG bytes. Both the image and the stream are
        /// disposed after the copy.
        /// </summary>
        private byte[] GetSignature()
        {
            using (var img = _signatureForm.GetImage())
            {
                using (var ms = new MemoryStream())
                {
                    img.Save(ms, ImageFormat.Png);
                    return ms.ToArray();
                }
            }
        }
    }
}
