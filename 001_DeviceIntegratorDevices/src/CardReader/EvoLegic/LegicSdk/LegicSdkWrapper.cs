/*
 * Talks to a Legic card reader on one COM port through ILegicDllCaller. Each read opens a reader
 * handle, exchanges capability buffers and closes the handle before returning normally.
 * ReadCardData configures the reader with two SetReaderCaps calls and then reads slot 1 as hex.
 * ReadCardId asks for the card identifier and turns its bytes into a decimal number.
 * GetAvailableComPorts enumerates ports without using the configured one.
 */
using System;
using System.Collections.Generic;
using NLog;

namespace DeviceIntegrator.Devices.CardReader.EvoLegic.LegicSdk
{
    public class LegicSdkWrapper
    {
        /// <summary>
        /// Size of every capability and data buffer passed to the native calls.
        /// </summary>
        private const int BufferSize = 200;

        private readonly ILegicDllCaller _legicDllCaller;
        private readonly uint _comPort;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public LegicSdkWrapper(ILegicDllCaller dllCaller, uint comPort)
        {
            _legicDllCaller = dllCaller;
            _comPort = comPort;
        }
        public LegicReadCardResult ReadCardData()
        {
            // Open MediaReader Handle
            IntPtr mediaReaderHandle = _legicDllCaller.OpenReader(_comPort);

            // Get length of Caps-Structure
            byte[] capsBuffer = new byte[BufferSize];
            uint receivedBytes = 10;
            // The buffer filled by this query is replaced below before any of it is used.
            _legicDllCaller.GetReaderCaps(mediaReaderHandle, 8, ref capsBuffer, ref receivedBytes);
            receivedBytes = 10;
            LegicReadCardResult readResult = new LegicReadCardResult();
            uint[] baParam = new uint[3];
            baParam[0] = 0; baParam[1] = 0; baParam[2] = 0;
            capsBuffer = new byte[BufferSize];
            Buffer.BlockCopy(baParam, 0, capsBuffer, 0, baParam.Length);

            LegicResultStatus status = (LegicResultStatus)_legicDllCaller.SetReaderCaps(mediaReaderHandle, 8, ref capsBuffer, (uint)(baParam.Length * 4));
            if (status == LegicResultStatus.Ok)
            {
                uint[] baParam1 = new uint[3];
                baParam1[0] = 0; baParam1[1] = 64; baParam1[2] = 0;
                Buffer.BlockCopy(baParam1, 0, capsBuffer, 0, baParam1.Length * 4);

                status = (LegicResultStatus)_legicDllCaller.SetReaderCaps(mediaReaderHandle, 9, ref capsBuffer, (uint)(baParam1.Length * 4));
                if (status == LegicResultStatus.Ok)
                {
                    uint slot = 0x1;
                    receivedBytes = 10;
                    var readStatus = _legicDllCaller.ReadData(mediaReaderHandle, slot, ref capsBuffer, ref receivedBytes);
                    if (readStatus == (uint)LegicResultStatus.Ok)
                    {
                        // Data is the received bytes as dash-separated hex, so {0x0A, 0xFF} gives
                        // "0A-FF"; it stays null when any step fails.
                        readResult.Data = BitConverter.ToString(capsBuffer, 0, (int)receivedBytes);
                    }
                }
            }
            // LegicStatus holds the last SetReaderCaps status, so a failed ReadData leaves it Ok
            // and only Data null.
            readResult.LegicStatus = status;
            _legicDllCaller.CloseReader(mediaReaderHandle);
            return readResult;
        }
        public string ReadCardId()
        {
            IntPtr mediaReaderHandle = _legicDllCaller.OpenReader(_comPort);
            var data = new byte[BufferSize];
            uint bytesread = BufferSize;
            Buffer.BlockCopy(BitConverter.GetBytes(Convert.ToUInt32(LegicCardTypeEnum.Legic)), 0, data, 0, 4);
            var statusReadCapsData = (LegicResultStatus)_legicDllCaller.GetReaderCaps(mediaReaderHandle, 8, ref data, ref bytesread);
            // Every return path closes the handle; a null result means either an error status or
            // that no card bytes came back.
            if (statusReadCapsData != LegicResultStatus.Ok)
            {
                Logger.Error("Error reading Legic card: {0}", statusReadCapsData);
                _legicDllCaller.CloseReader(mediaReaderHandle);
                return null;
            }
            if (!HasReadACard(bytesread))
            {
                _legicDllCaller.CloseReader(mediaReaderHandle);
                return null;
            }
            var cardBytes = new byte[8];
            // data[4] is the identifier length and the identifier starts at data[5]; it is copied
            // into the last four bytes of cardBytes, so a length over 4 makes BlockCopy throw.
            Buffer.BlockCopy(data, 5, cardBytes, 4, data[4]);

            var cardNumber = ConvertBytesToCardNumberString(cardBytes);
            _legicDllCaller.CloseReader(mediaReaderHandle);
            return cardNumber;
        }

        private bool HasReadACard(uint bytesRead)
        {
            return bytesRead != 0;
        }
        /// <summary>
        /// The bytes are read as a big-endian number. With data[4] = 4 and bytes {0x00, 0x00, 0x01,
        /// 0x02}, cardBytes ends in 01 02, which gives 0x0102, or "258".
        /// </summary>
        private static string ConvertBytesToCardNumberString(byte[] cardBytes)
        {
            //because only Intel architecture is supported (little endian)
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(cardBytes);
            }
            return BitConverter.ToInt64(cardBytes, 0).ToString();
        }
        public List<uint> GetAvailableComPorts()
        {
            var list = new List<uint>();
            uint index = 0;
            uint comPortValue;
            // Indexes are queried from 0 upward until the call returns uint.MaxValue, which ends
            // the list and is not added.
            while ((comPortValue = _legicDllCaller.GetAvailableCom(index)) != uint.MaxValue)
            {
                list.Add(comPortValue);
                index++;
            }
            return list;
        }
    }
}
