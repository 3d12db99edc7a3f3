namespace DeviceIntegrator.Devices.CardReader.Gantner.Dto
{
    using System;

    /// <summary>
    /// This parameter holds additional information from a read locker.
    /// Please consult documentation of method <see cref="IGantnerChannel.GetLockerInfo"/> for more details.
    /// </summary>
    public abstract class LockerInfo
    {
        /// <summary>The current battery status of the locker. If this is below a certain treshold, the locker should be changed.</summary>
        public short BatteryStatus { get; set; }
        /// <summary>This status flag is set to <c>true</c> to indicate an invalid checksum.</summary>
        public bool CRCInvalid { get; set; }
        /// <summary>This date and time indicate the right to use the locker expires or ends.</summary>
        public DateTime ExpiryDate { get; set; }
        /// <summary>If this loocker identifier is set to <c>true</c>, this locker is in use.</summary>
        public bool LockerOneInUse { get; set; }
        /// <summary>The key number of the frist locker.</summary>
        public ushort LockerOneNumber { get; set; }
        /// <summary>If this loocker identifier is set to <c>true</c>, this locker is in use.</summary>
        public bool LockerTwoInUse { get; set; }
        /// <summary>The key number of the second locker.</summary>
        public ushort LockerTwoNumber { get; set; }
        /// <summary>To secure the locker additional with a certifcate, this flag has to be enabled.</summary>
        public bool SegmentCertificateEnabled { get; set; }

        /// <summary>
        /// Create byte stream representation of this locker info.
        /// </summary>
        /// <returns>Byte array containing locker information in binary format.</returns>
        public abstract byte[] ToByteArray();

        /// <summary>
        /// Writes the common fields in declaration order (little-endian, dates as DateTime.ToBinary),
        /// followed by what the derived type writes.
        /// </summary>
        protected byte[] ToByteArray(Action<System.IO.BinaryWriter> writeOwnFields)
        {
            using var stream = new System.IO.MemoryStream();
            using (var writer = new System.IO.BinaryWriter(stream))
            {
                writer.Write(BatteryStatus);
                writer.Write(CRCInvalid);
                writer.Write(ExpiryDate.ToBinary());
                writer.Write(LockerOneInUse);
                writer.Write(LockerOneNumber);
                writer.Write(LockerTwoInUse);
                writer.Write(LockerTwoNumber);
                writer.Write(SegmentCertificateEnabled);
                writeOwnFields(writer);
            }
            return stream.ToArray();
        }
    }
}
