/*
 * Turns CRT-591 operations into single command exchanges with the native library and interprets
 * the replies. Every public method goes through Execute, which sends a command/parameter pair with
 * no payload. CheckOperationStatus then throws on a transport error or a reply type other than
 * 'P'; otherwise it builds a Crt591DeviceStatus from the three status bytes, read as channel,
 * stacker and error-bin state. Stacker and bin levels that need attention set
 * ShouldSendNotification.
 */
using NLog;

namespace DeviceIntegrator.Devices.CardSupplier.CRT591.Communication
{
    // ReSharper disable once InconsistentNaming
    internal static class Crt591DllWrapper
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        public static Crt591DeviceStatus InitializeDevice(uint hdle)
        {
            return Execute(hdle, Crt591Commands.Initialize, Crt591Commands.MoveToBin, out _, "InitializeDevice");
        }

        public static Crt591DeviceStatus MoveToRfPosition(uint hdle)
        {
            return Execute(hdle, Crt591Commands.MoveCard, Crt591Commands.RfPosition, out _, "MoveToRfPosition");
        }

        public static void DeactivateCard(uint hdle)
        {
            // Uses RfCardControl with parameter 0x31, the same byte CardDownPower names. As in the
            // other void helpers the status is discarded, but a failed reply still throws.
            Execute(hdle, Crt591Commands.RfCardControl, Crt591Commands.MoveToBin, out _, "DeactivateCard");
        }

        public static void MoveToCardBin(uint hdle)
        {
            Execute(hdle, Crt591Commands.MoveCard, Crt591Commands.ErrorBin, out _, "MoveToCardBin");
        }

        public static void MoveToFrontWithHold(uint hdle)
        {
            Execute(hdle, Crt591Commands.MoveCard, Crt591Commands.FrontHoldingPosition, out _, "MoveToFrontWithHold");
        }

        public static Crt591DeviceStatus ActivateCard(uint hdle, out byte[] cardData)
        {
            return Execute(hdle, Crt591Commands.RfCardControl, Crt591Commands.CardStartup, out cardData, "ActivateCard");
        }

        public static byte GetSensorStatus(uint hdle)
        {
            Execute(hdle, Crt591Commands.Status, Crt591Commands.SensorStatus, out var data, "GetSensorStatus");
            // Only the first reply byte is used; rxDataLen is not checked, so byte 0 of the buffer
            // is returned as it stands.
            return data[0];
        }

        // ReSharper disable once TooManyArguments
        private static Crt591DeviceStatus Execute(uint hdle, byte command, byte parameter, out byte[] rxData, string commandName)
        {
            Logger.Info("Executing command {CommandName}", commandName);

            // Sending data must be empty
            var txData = new byte[1024];
            // Both buffers are 1024 bytes. txDataLen 0 means none of txData is sent, and rxData is
            // handed back to callers whole.
            rxData = new byte[1024];

            ushort txDataLen = 0;
            ushort rxDataLen = 0;
            byte reType = 0;
            byte st0 = 0;
            byte st1 = 0;
            byte st2 = 0;

            // rxDataLen is discarded after the call, so callers must locate their payload inside
            // the 1024-byte buffer themselves, as GetHexCardNumber does using byte 3.
            var result = Crt591Dll.ExecuteCommand(hdle, Crt591Constants.DefaultAddress, command, parameter, txDataLen, txData, ref reType, ref st0, ref st1, ref st2, ref rxDataLen, rxData);

            return CheckOperationStatus(result, reType, st0, st1, st2, commandName);
        }

        // ReSharper disable once TooManyArguments
        private static Crt591DeviceStatus CheckOperationStatus(int result, byte reType, byte st0, byte st1, byte st2, string commandName)
        {
            // A nonzero result means the exchange itself failed, so the reply bytes are not
            // inspected.
            if (result != 0)
            {
                throw new Crt591CommunicationException(result);
            }

            // Any reply type other than 'P' is a failure reported by the device; st1 and st2 then
            // hold an error code instead of stacker and bin states.
            if (reType != Crt591Constants.StatusOk)
            {
                // The two characters form one code, e.g. 'A' '0' is "A0" (stacker empty).
                var errorCode = $"{(char)st1}{(char)st2}";
                var errorMessage = GetErrorMessage(errorCode);
                throw new Crt591OperationFailedException(commandName, errorCode, errorMessage);
            }

            // Each helper returns null for a byte it doesn't know, and string concatenation treats
            // null as empty, so unknown states simply drop out of the text.
            var cardSupplierStatus = GetChannelStatusMessage(st0);
            cardSupplierStatus += GetStackerStatusMessage(st1, out var statusStacker, out var noCardInStacker);
            cardSupplierStatus += GetBinStatusMessage(st2, out var statusBin);

            Logger.Info("Command {Command} was executed successfully. Device status details: {Status}", commandName, cardSupplierStatus);
            // A notification is wanted for an empty or low stacker ('0' or '1') or an almost full
            // or full bin ('1' or '2'). For example, st1 '2' with st2 '1' gives true through the
            // bin. ErrorMessage stays null.
            return new Crt591DeviceStatus
            {
                ShouldSendNotification = statusStacker || statusBin,
                CardSupplierStatus = cardSupplierStatus,
                NoCardInStacker = noCardInStacker
            };
        }

        private static string GetChannelStatusMessage(byte st0)
        {
            return st0 switch
            {
                (byte)'0' => $"No card in card channel. ",
                (byte)'1' => $"One card at the Front side. ",
                (byte)'2' => $"One card at the RF/IC card operation position. ",
                _ => null
            };
        }

        private static string GetStackerStatusMessage(byte st1, out bool shouldSendNotification, out bool noCardInStacker)
        {
            shouldSendNotification = false;
            noCardInStacker = false;

            switch (st1)
            {
                // The only case that sets noCardInStacker; it also asks for a notification.
                case (byte)'0':
                    shouldSendNotification = true;
                    noCardInStacker = true;
                    return "No card in stacker. ";
                case (byte)'1':
                    shouldSendNotification = true;
                    return "Few cards in stacker. ";
                case (byte)'2':
                    return "Enough cards in stacker. ";
                default:
                    return null;
            }
        }

        private static string GetBinStatusMessage(byte st2, out bool shouldSendNotification)
        {
            var sendNotification = false;
            // The local function below can't capture an out parameter, so it sets the local
            // sendNotification, which is copied out afterwards.
            var statusMessage = st2 switch
            {
                (byte)'0' => $"The error card bin is not full.",
                (byte)'1' => SetShouldSendNotificationAndReturnMessage($"The error card bin is almost full."),
                (byte)'2' => SetShouldSendNotificationAndReturnMessage($"The error card bin is full"),
                _ => null
            };
            shouldSendNotification = sendNotification;
            return statusMessage;

            string SetShouldSendNotificationAndReturnMessage(string message)
            {
                sendNotification = true;
                return message;
            }
        }

        private static string GetErrorMessage(string errorCodeToSearch)
        {
            // The lookup ignores case, so "a0" and "A0" find the same entry.
            return Crt591ErrorCodes.ErrorCodes.TryGetValue(errorCodeToSearch, out var message)
                ? message
                : "Unknown error, error code: " + errorCodeToSearch;
        }
    }
}
