/*
 * One entry in the CardData array of a card detected notification. The DateTime fields are not
 * nullable. When the JSON leaves one out, it keeps DateTime.MinValue after deserialisation, so an
 * absent date cannot be told apart from an explicit minimum value.
 */
using System;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Notifications
{
    public sealed class CardDataSegment
    {
        public int SID { get; set; }
        public bool Valid { get; set; }
        public int FID { get; set; }
        public int LN { get; set; }
        public int BattInf { get; set; }
        public int SubFID { get; set; }
        public int UseCnt { get; set; }
        public int Idx { get; set; }
        public int CType { get; set; }
        public DateTime VFrom { get; set; }
        public DateTime VTo { get; set; }
        public DateTime FirstUse { get; set; }
        public DateTime LastUse { get; set; }
        public bool Locked { get; set; }
        public bool WasLocked { get; set; }
        public bool Disabled { get; set; }
        public bool ChkUseTime { get; set; }
    }
}
