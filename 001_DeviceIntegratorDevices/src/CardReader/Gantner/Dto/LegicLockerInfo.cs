namespace DeviceIntegrator.Devices.CardReader.Gantner.Dto
{
    /// <summary>
    /// This parameter holds additional information from a read LEGIC DESFire EV1/EV2 locker.
    /// Please consult documentation of method <see cref="IGantnerChannel.GetLockerInfo"/> for more details.
    /// 
    /// Using these parameters for Legic generation 1 has no effect and does not provide this additional information.
    /// </summary>
    public partial class LegicLockerInfo : LockerInfo
    {
        public override byte[] ToByteArray() => ToByteArray(_ => { });
    }
}
