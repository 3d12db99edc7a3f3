namespace DeviceIntegrator.Devices.CardReader.Gantner.Dto
{
    using System;

    /// <summary>
    /// This parameter holds additional information from a read Mifare EV1/EV2 locker.
    /// Please consult documentation of method <see cref="IGantnerChannel.GetLockerInfo"/> for more details.
    /// 
    /// Using these parameters for Mifare cash cards has no effect and does not provide this additional information.
    /// </summary>
    public partial class MifareLockerInfo : LockerInfo
    {
        /// <summary>Segment identifier</summary>
        public Byte Index { get; set; }

        /// <summary>This date and time indcates the start of the right to use the locker</summary>
        public DateTime ValidFrom { get; set; }

        /// <summary>This status flag is set to <c>true</c> to indicate an invalid checksum.</summary>
        public bool InvalidFID { get; set; }

        /// <summary>This status flags is set to <c>true</c> to indicate that this locker was used</summary>
        public bool LockerWasUsed { get; set; }

        /// <summary>Locker usage counter</summary>
        public Byte LockCounter { get; set; }

        public override byte[] ToByteArray() => ToByteArray(writer =>
        {
            writer.Write(Index);
            writer.Write(ValidFrom.ToBinary());
            writer.Write(InvalidFID);
            writer.Write(LockerWasUsed);
            writer.Write(LockCounter);
        });
    }
}
