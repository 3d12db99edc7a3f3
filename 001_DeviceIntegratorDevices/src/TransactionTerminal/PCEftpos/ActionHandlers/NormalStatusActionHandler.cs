/*
 * Sends a normal status enquiry over the PC-EFTPOS connection and waits up to ten seconds for the
 * matching response. Handle presets a timeout error, subscribes, sends, blocks on an auto-reset
 * event and then unsubscribes. The response handler replaces the result and signals the event.
 * Responses of other types are ignored, so they neither change the result nor end the wait.
 */
using System.Threading;
using DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Infrastructure;
using DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Request;
using DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Responses;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;
using Quaratro.Common.Logs;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.ActionHandlers
{
    [Dependency]
    public sealed class NormalStatusActionHandler : INormalStatusActionHandler
    {
        private const int TIMEOUT = 10 * 1000; //10 sec

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IPCEftPosConnection _connection;
        private readonly IPCEftPosSettings _settings;

        private readonly AutoResetEvent _autoResetEvent = new AutoResetEvent(false);

        /// <summary>
        /// Written by the response handler and read by Handle after the wait; reset at the start of
        /// each call.
        /// </summary>
        private IResult _result;

        public NormalStatusActionHandler(IPCEftPosConnection connection, IPCEftPosSettings settings)
        {
            _connection = connection;
            _settings = settings;
        }

        public IResult Handle()
        {
            // Preset so that, if no matching response arrives within TIMEOUT, the caller gets this
            // timeout error.
            _result = Result.Error<string>("Could not send normal status enquiry to the terminal: Timeout error");

            // Subscribing before Send means a response that comes back at once is still seen.
            _connection.ResponseReceived += Connection_OnResponseReceived;
            _connection.Send(new NormalStatusEnquiryRequest("0", "00", "00"));

            _autoResetEvent.WaitOne(TIMEOUT);

            _connection.ResponseReceived -= Connection_OnResponseReceived;

            return _result;
        }

        private void Connection_OnResponseReceived(object sender, ResponseArgs e)
        {
            if (e.Response is not NormalStatusEnquiryResponse response)
                return;

            Logger.Info("Normal status enquiry response received {0}", response.Dump());
            // IsValid chooses Ok or Error, and both carry the terminal's response text.
            _result = response.IsValid
                ? Result.Ok(response.ResponseText)
                : Result.Error<string>(response.ResponseText);

            _autoResetEvent.Set();
        }
    }
}
