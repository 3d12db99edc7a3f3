using System;
using System.Numerics;

namespace DeviceIntegrator.Devices.CardReader.PocketKey
{
    public class RemoveTagMessage : PocketKeyMessage
    {
        public string CardNumber => ReadCardNumber();

        /// <summary>
        /// The card number is read as one little-endian signed integer of its length (four bytes
        /// give the Int32 value), so it is decimal here, unlike the hex form in
        /// ReadTagExtendedMessage.
        /// </summary>
        private string ReadCardNumber()
        {
            var numberBytes = new byte[Payload[0]];
            Array.Copy(Payload, 1, numberBytes, 0, Payload[0]);
            return new BigInteger(numberBytes).ToString();
        }
    }
}
