/*
 * Base for building Elavon terminal messages as byte arrays. Subclasses produce a payload in
 * GetPayload, usually by appending tag records with the AddTag helpers. Each record is a four-byte
 * tag ID, a four-byte length from AddLength, and the value. The payload is then wrapped in
 * CreateCommand's eight-byte header.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol
{
  public abstract class BaseElavonCommand
  {
    protected abstract byte[] GetPayload(decimal amount, string description);

    /// <summary>
    /// The header is four bytes of payloadSize, then the bytes 0 and 2, then the first two bytes of
    /// command, followed by the payload. payloadSize is written as given and is not checked against
    /// the payload. A null payload yields just the 8-byte header; a 10-byte payload yields an
    /// 18-byte array.
    /// </summary>
    protected byte[] CreateCommand(int payloadSize, byte[] command, byte[] payload)
    {
      var byteList = BitConverter.GetBytes(payloadSize);
      byte[] tagMsgArray = new byte[ 8 + (payload?.Length ?? 0) ];
      Array.Copy(byteList, tagMsgArray, 4);
      tagMsgArray[ 4 ] = 0;
      tagMsgArray[ 5 ] = 2;
      Array.Copy(command, 0, tagMsgArray, 6, 2);

      if ( payload != null )
        Array.Copy(payload, 0, tagMsgArray, 8, payload.Length);

      return tagMsgArray;
    }

    private void AddLength(IList<byte> list, int val)
    {
      // BitConverter writes the int in the machine's byte order, always four bytes.
      var bytes = BitConverter.GetBytes(val);
      foreach ( var item in bytes )
      {
        list.Add(item);
      }
    }

    protected void AddTagEftMsgCustomLine1(List<byte> list, string description)
    {
      list.Add(0x26);
      list.Add(0x00);
      list.Add(0x02);
      list.Add(0x00);
      // Text over 19 characters is cut to 19, and the character count is written as the length.
      // That count matches the bytes, since the ASCII conversion gives one byte per character and
      // turns non-ASCII characters into '?'. A null description throws in TrimDescription.
      description = TrimDescription(description);
      AddLength(list, description.Length);
      byte[] unicodeBytes = Encoding.Unicode.GetBytes(description);
      byte[] asciiBytes = Encoding.Convert(Encoding.Unicode, Encoding.ASCII, unicodeBytes);

      foreach ( var b in asciiBytes )
        list.Add(b);
    }

    private string TrimDescription(string description)
    {
      string temp = description;
      if ( temp.Length > 19 )
      {
        temp = temp.Remove(19);
      }

      return temp;
    }

    protected void AddTagEftMsgTransactionType(List<byte> list)
    {
      list.Add(0x09);
      list.Add(0x00);
      list.Add(0x02);
      list.Add(0x00);
      AddLength(list, 1);
      list.Add(0x30);
    }

    protected void AddTagEftMsgAmount1Label(List<byte> list, string description)
    {
      list.Add(0x05);
      list.Add(0x00);
      list.Add(0x02);
      list.Add(0x00);
      description = TrimDescription(description);
      AddLength(list, description.Length);

      byte[] unicodeBytes = Encoding.Unicode.GetBytes(description);
      byte[] asciiBytes = Encoding.Convert(Encoding.Unicode, Encoding.ASCII, unicodeBytes);

      foreach ( var b in asciiBytes )
        list.Add(b);
    }

    protected void AddTagEftMsgAmount1(List<byte> list, decimal amount)
    {
      list.Add(0x01);
      list.Add(0x00);
      list.Add(0x02);
      list.Add(0x00);
      AddLength(list, 12);

      // Scales to minor units and truncates, so 12.345 becomes 1234 and is sent as "000000001234".
      // A scaled value beyond int range makes the cast throw OverflowException.
      int integerAmount = (int)(amount * 100);
      string bufferAmount = LeftPaddingSting(integerAmount.ToString(), '0', 12);

      byte[] unicodeBytes = Encoding.Unicode.GetBytes(bufferAmount);
      byte[] asciiBytes = Encoding.Convert(Encoding.Unicode, Encoding.ASCII, unicodeBytes);

      foreach ( var b in asciiBytes )
        list.Add(b);
    }

    protected void AddTagEftMsgNumber(IList<byte> list)
    {
      list.Add(0x00);
      list.Add(0x00);
      list.Add(0x02);
      list.Add(0x00);
      AddLength(list, 2);
      list.Add(0x30);
      list.Add(0x31);
    }

    private string LeftPaddingSting(string buffer, char paddingChar, int sizeOfBuffer)
    {
      // Prepends one pad character for each missing position. A string already at or over the size
      // is returned unchanged.
      for ( int actualLength = buffer.Length; actualLength < sizeOfBuffer; actualLength++ )
      {
        buffer = buffer.Insert(0, paddingChar.ToString());
      }

      return buffer;
    }
  }
}
