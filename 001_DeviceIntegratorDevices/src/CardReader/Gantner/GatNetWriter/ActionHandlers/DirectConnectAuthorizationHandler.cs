/*
 * Runs a two-step challenge exchange with the DirectConnect service and returns the final reply to
 * the caller. Handle sends AuthenticationRequestA and blocks on a manual-reset event for up to two
 * minutes. When AuthenticationResponseA arrives, the response callback decrypts its string with
 * the communicator's Password and answers with AuthenticationRequestB. Only
 * AuthenticationResponseB is stored and ends the wait; a disconnect also ends the wait but leaves
 * no stored response. Handlers are detached and the event reset in finally, so each call starts
 * unsignalled.
 */
using System;
using System.Threading;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Communicator;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.DirectConnect;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Requests;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Responses;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.MessageParsers.Responses;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.Validation;
using NLog;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.ActionHandlers;

/// <summary>
///     This class handles the authentication request of the DirectConnect.
/// </summary>
[Dependency]
public sealed class DirectConnectAuthorizationHandler :
    IActionHandler<AuthenticationRequestA, AuthenticationResponseB>
{
    private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Covers the whole exchange, both round trips together, not each one separately.
    /// </summary>
    private static readonly TimeSpan Timeout = TimeSpan.FromMinutes(2);
    private readonly ManualResetEvent _resetEvent = new(false);
    /// <summary>
    /// Set only by the callback when AuthenticationResponseB arrives; a null value after the wait
    /// means the wait was ended by a disconnect.
    /// </summary>
    private AuthenticationResponseB _response;
    private readonly IDirectConnectJsonCommunicator _directConnect;
    private readonly IResponseParser _responseParser;

    /// <summary>
    ///     Initializes the new instance of the <see cref="DirectConnectAuthorizationHandler" />.
    /// </summary>
    public DirectConnectAuthorizationHandler(IDirectConnectJsonCommunicator directConnect, IResponseParser responseParser)
    {
        _directConnect = directConnect;
        _responseParser = responseParser;
    }

    /// <summary>
    ///     This method handles the action.
    /// </summary>
    public AuthenticationResponseB Handle(AuthenticationRequestA request)
    {
        try
        {
            // Cleared first so a result from an earlier call is never returned.
            _response = null;
            Logger.Info("Send AuthenticationRequestA request {0}", request.Dump());
            // Both handlers are attached before the first Send so the ResponseA reply cannot
            // arrive unobserved.
            _directConnect.OnResponseReceive += DirectConnect_OnResponseReceive;
            _directConnect.OnDisconnected += DirectConnect_OnDisconnected;
            _directConnect.Send(request);

            // Wait for signal from notification response
            if (!_resetEvent.WaitOne(Timeout))
            {
                Logger.Error("Failed to handle the request, timeout occurred.");
                throw new TimeoutException("The device failed to respond in the given time slot.");
            }

            // Turns a wake-up caused by a disconnect, which leaves _response null, into a failure.
            ContractValidation.Validate(() => _response != null, "An error occurred during Authorize in Direct Connect");
            return _response;
        }
        finally
        {
            _directConnect.OnResponseReceive -= DirectConnect_OnResponseReceive;
            _directConnect.OnDisconnected -= DirectConnect_OnDisconnected;
            // Reset so the next call's wait starts unsignalled. There is no catch block here, so
            // exceptions reach the caller without an extra log entry from Handle.
            _resetEvent.Reset();
        }
    }


    private void DirectConnect_OnDisconnected(DirectConnectJsonCommunicator sender)
    {
        try
        {
            Logger.Error("Device Integrator disconnected from {0}", sender?.Target);
            // Ends Handle's wait at once instead of after the timeout.
            _resetEvent.Set();
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Failed to handle disconnect");
        }
    }

    private void DirectConnect_OnResponseReceive(DirectConnectJsonCommunicator sender, string message)
    {
        using (var context = Quaratro.Common.Logs.LoggingManager.SetActionScope($"DataReceived::{sender?.Target}"))
        {
            Logger.Debug("Received {0}", message);

            try
            {
                // The parser chooses the message type, and the switch then drives the second step
                // of the exchange from inside this callback.
                var response = _responseParser.Parse(message);

                switch (response)
                {
                    case AuthenticationResponseA messageA:
						Logger.Info("AuthenticationResponseA message received: {0}", message);
                        var encryptedString = messageA.AuthenticationString;

						// An empty or whitespace challenge gets no reply. No ResponseB follows, so
						// Handle waits until timeout or disconnect.
						if (string.IsNullOrWhiteSpace(encryptedString))
                            return;

                        Logger.Info("Decrypting AuthenticationResponseA authentication string..");
                        // The key comes from the Password that Connect stored on the communicator,
                        // so Connect must have run with the right password before authentication
                        // starts.
                        string decryptString = encryptedString.DecryptString(_directConnect.Password);

                        Logger.Info("Sending AuthenticationRequestB request with the decrypted authentication string");
                        // Sent from inside the receive callback; the matching ResponseB comes back
                        // through this same callback while Handle is still waiting.
                        _directConnect.Send(new AuthenticationRequestB(decryptString));

                        break;

					case AuthenticationResponseB messageB:
						Logger.Info("AuthenticationResponseB message received: {0}", message);
						// The response is stored before Set, so Handle can read it once WaitOne
						// returns.
						_response = messageB;
						_resetEvent.Set();
						break;

					default:
						// Other replies on the shared communicator are ignored and do not end the
						// wait.
						Logger.Debug("This message is not expected, skipping. {0}", message);
						break;
				}
			}
            catch (Exception ex)
            {
                // Failures while decrypting or sending are only logged. The event stays
                // unsignalled, so Handle ends by timeout.
                Logger.Error(ex, "Failed to handle event received from {0} {1}", sender?.Target, message);
            }
        }
    }
}
