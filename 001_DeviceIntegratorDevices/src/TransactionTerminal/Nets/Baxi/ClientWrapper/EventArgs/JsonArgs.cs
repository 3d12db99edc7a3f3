/*
 * Holds a raw JSON string for event handlers, exposes it unchanged through Content and lets As<T>
 * deserialize it with Newtonsoft.Json on demand.
 */
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.EventArgs
{
    using System;

    public class JsonArgs : System.EventArgs
    {
        public string Content => _jsonString;

        public JsonArgs(string jsonString)
        {
            _jsonString = jsonString;
        }

        /// <summary>
        /// Parses the string again on every call, so each call returns a new object, and malformed
        /// JSON fails here rather than when the args are built.
        /// </summary>
        public T As<T>()
        {
            return JsonConvert.DeserializeObject<T>(_jsonString);
        }

        private readonly string _jsonString;
    }
}
