using System;

namespace DeviceIntegrator.Devices.CardReader.PocketKey
{
    public class RemoveTagMessage : PocketKeyMessage
    {
        public string CardNumber => ReadCardNumber();

        /// <summary>
        /// The card number is read as a little-endian Int32 from the first four number bytes, so it
        /// is decimal here, unlike the hex form in ReadTagExtendedMessage. Fewer than four bytes
        /// makes ToInt32 throw.
        /// </summary>
        private string ReadCardNumber()
        {
            var numberBytes = new byte[Payload[0]];
            Array.Copy(Payload, 1, numberBytes, 0, Payload[0]);
            return BitConverter.ToInt32(numberBytes, 0).ToString();
        }
    }
}
