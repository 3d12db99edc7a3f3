/*
 * Result block shared by the terminal replies.
 */
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Common
{
    public class Response
    {
        public string Result { get; set; }
        public string AdditionalResponse { get; set; }
        public string ErrorCondition { get; set; }

        /// <summary>
        /// True only when Result matches the enum name Success exactly; a null Result or one with
        /// different casing counts as invalid.
        /// </summary>
        public bool IsValid => Result == ResultEnum.Success.ToString();
    }
}
