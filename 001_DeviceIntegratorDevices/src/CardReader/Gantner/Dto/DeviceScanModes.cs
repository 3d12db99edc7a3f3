/*
 * What a Gantner scan reports in addition to a card being in the reader.
 */
namespace DeviceIntegrator.Devices.CardReader.Gantner.Dto;

public enum DeviceScanModes
{
    CardInReader,
    CardInReaderAndCardUniqueNumber,
    CardInReaderAndCardMemberNumber,
    CardInReaderAndLockerSegment,
    CardInReaderAndUserSegment
}
