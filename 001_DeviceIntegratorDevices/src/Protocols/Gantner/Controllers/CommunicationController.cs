/*
 * Turns raw JSON from the JSON interface controller into commands and drives the login and
 * initialization handshakes. Each received message is parsed, raised as NotificationReceived or
 * CommandReceived, and then matched by caption. SendLoginRequest starts the handshake.
 * Authentication response A either ends it or produces request B, which carries a string decrypted
 * with the configured password if one is set. A logged-in response then raises LoginCompleted.
 * SendInitializationCommands asks for the adapter version and sets the client name, and the
 * client-name reply triggers the client-name and device-list requests.
 */
using System;
using NLog;
using System.IO;
using Quaratro.Common.Logs;
using System.Text;
using System.Security.Cryptography;
using Newtonsoft.Json;
using DeviceIntegrator.Devices.Protocols.Gantner.Commands;
using DeviceIntegrator.Devices.Protocols.Gantner.Commands.Response;
using DeviceIntegrator.Devices.Protocols.Gantner.Commands.Request;

namespace DeviceIntegrator.Devices.Protocols.Gantner.Controllers
{
    public class CommunicationController : ICommunicationController, IGantnerController
    {
        public event Action<CommandBase> NotificationReceived;
        public event Action<CommandBase> CommandReceived;
        public event Action<bool> LoginCompleted;

        private readonly ICommandController _commandController;
        private readonly IJsonInterfaceController _jsonInterfaceController;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public CommunicationController(ICommandController commandController, IJsonInterfaceController jsonInterfaceController)
        {
            this._commandController = commandController;
            this._jsonInterfaceController = jsonInterfaceController;

            // From here on every framed message from the JSON controller reaches
            // JsonInterfaceController_DataReceived.
            this._jsonInterfaceController.DataReceived += JsonInterfaceController_DataReceived;
        }

        public void SendLoginRequest()
        {
            // The reply arrives asynchronously through the received-data handler, which continues
            // the handshake.
            AuthenticationRequestA authenticationRequestA = new AuthenticationRequestA();
            this.Send(authenticationRequestA);
        }

        public void SendInitializationCommands()
        {
            string json = "{ \"Caption\": \"DC_GetAdapterVersionRequest\" }";
            Send(this._commandController.CreateCommandFromJson(json));

            //send client name
            if (!string.IsNullOrEmpty(this._jsonInterfaceController.ClientName))
            {
                // JsonConvert.ToString quotes and escapes the name; for example, ab"c becomes
                // "ab\"c", so the JSON stays valid.
                json = "{ \"Caption\": \"DC_SetClientNameRequest\", \"Parameters\": { \"name\": " + JsonConvert.ToString(this._jsonInterfaceController.ClientName) + " } }";
                Send(this._commandController.CreateCommandFromJson(json));
            }
        }

        /// <summary>
        /// A null command throws before the try block. In SendInitializationCommands that exception
        /// reaches the caller, while in the receive handler the outer catch logs it. Serialization
        /// and write errors are only logged.
        /// </summary>
        public void Send(CommandBase command)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            try
            {
                Logger.Debug("Sending GAT command {0}", command);
                var json = this._commandController.CreateJsonFromCommand(command);

                this._jsonInterfaceController.Send(json);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed to send command.");
            }
        }

        private void OnLoginCompleted()
        {
            this.LoginCompleted?.Invoke(true);
        }

        private void OnCommandReceived(CommandBase command)
        {
            this.CommandReceived?.Invoke(command);
        }

        private void OnNotificationReceived(CommandBase command)
        {
            this.NotificationReceived?.Invoke(command);
        }

        private static string DecryptString(string content, string password)
        {
            try
            {
                var encryptedData = Convert.FromBase64String(content);
                // The key is the password's UTF-16 bytes, zero-filled to 32 bytes, and the IV is
                // the key's first 16 bytes. For example, an 8-character password yields 16 bytes,
                // so the IV equals them. A password over 16 characters gives more than 32 bytes,
                // so Array.Copy throws, and the exception is logged and rethrown.
                var key = new byte[32];
                var iv = new byte[16];
                Array.Copy(Encoding.Unicode.GetBytes(password), key, Encoding.Unicode.GetBytes(password).Length);
                Array.Copy(key, iv, 16);

                using (Rijndael rijAlg = Rijndael.Create())
                {
                    rijAlg.Key = key;
                    rijAlg.IV = iv;
                    rijAlg.Padding = PaddingMode.PKCS7;
                    ICryptoTransform decryptor = rijAlg.CreateDecryptor();
                    byte[] data = decryptor.TransformFinalBlock(encryptedData, 0, encryptedData.Length);
                    // The plaintext is decoded as UTF-16, the same encoding used for the password.
                    var parsed = Encoding.Unicode.GetString(data);

                    return parsed;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception occurred on decrypting string");
                throw;
            }
        }

        private void JsonInterfaceController_DataReceived(string json)
        {
            using (LoggingManager.SetActionScope("DataReceived::" + this._jsonInterfaceController?.Target))
            {
                try
                {
                    var command = this._commandController.CreateCommandFromJson(json);
                    // A null result means the JSON matched no known command, so it is logged and
                    // dropped without raising any event.
                    if (command == null)
                    {
                        Logger.Info("Unknown command received {0}", json);

                        return;
                    }

                    Logger.Debug("Handling received data: {0}", json);
                    // Subscribers see every command, including the authentication responses,
                    // before the handshake logic below runs.
                    if (command.IsNotification)
                    {
                        OnNotificationReceived(command);
                    }
                    else
                    {
                        OnCommandReceived(command);
                    }

                    // AuthenticationResponseAEx also uses this caption, so both response classes
                    // reach this branch.
                    if (command.Caption == nameof(AuthenticationResponseA))
                    {
                        // Only an explicit true counts; null or false goes on to send request B.
                        if (command.LoggedIn == true)
                        {
                            OnLoginCompleted();

                            return;
                        }

                        // The cast to IAuthenticationResponseA works for both
                        // AuthenticationResponseA and AuthenticationResponseAEx, since both
                        // implement it.
                        var requestToSend = this.GetAuthenticationRequestB(command);
                        this.Send(requestToSend);
                    }
                    else if (command.Caption == nameof(AuthenticationResponseB))
                    {
                        var loggedIn = command.LoggedIn == true
                                       || ((AuthenticationResponseB)command).LoggedIn == true;
                        // LoginCompleted is raised only with true; a B response that is not logged
                        // in raises nothing.
                        if (loggedIn)
                        {
                            OnLoginCompleted();
                        }
                    }
                    else if (command.Caption == "DC_SetClientNameResponse")
                    {
                        //send get client name
                        json = "{ \"Caption\": \"DC_GetClientNameRequest\" }";
                        Send(this._commandController.CreateCommandFromJson(json));


                        //get devices list
                        json = "{ \"Caption\": \"DC_GetDevicesRequest\" }";
                        Send(this._commandController.CreateCommandFromJson(json));
                    }
                    else if (command.Caption == "DC_GetAdapterVersionResponse")
                    {
                        // The version is only logged, and only when the response parameters
                        // contain a "Result" entry.
                        if (command is CommandResponse response && response.Parameters != null && response.Parameters.ContainsKey("Result"))
                        {
                            var version = response.Parameters["Result"].ToString();
                            Logger.Debug("Version retrieved {0}", version);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including one in a subscriber or in decryption, is logged with
                    // the raw JSON, and later messages are still handled.
                    Logger.Error(ex, "Exception occurred on handling the received data: {0}", json);
                }
            }
        }

        private AuthenticationRequestB GetAuthenticationRequestB(CommandBase generalCommand)
        {
            var authenticationString = ((IAuthenticationResponseA)generalCommand).AuthenticationString;
            // With no password configured, the authentication string is returned as received.
            if (!string.IsNullOrEmpty(this._jsonInterfaceController.Password))
            {
                authenticationString = DecryptString(authenticationString, this._jsonInterfaceController.Password);
            }

            return new AuthenticationRequestB{ AuthenticationString = authenticationString };
        }
    }
}
