/*
 * Base for parsing Elavon terminal replies, which are sequences of tag records. ExtractTags splits
 * a reply into TlvTag items, and the generic subclass adds a typed ParseResponse built on it.
 */
using System;
using System.Collections.Generic;
using DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Dto;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol
{
  public class BaseElavonResponse
  {
      protected static readonly ILogger  Logger = LogManager.GetCurrentClassLogger();
      
      /// <summary>
      /// Each record is a four-byte tag ID, a four-byte length in machine byte order, then that
      /// many content bytes. An empty reply, a short header or a length past the end throws
      /// ArgumentException. For example, a 10-byte reply with length 2 gives one tag, while 3 extra
      /// trailing bytes would throw on the next pass.
      /// </summary>
      protected IList<TlvTag> ExtractTags(byte[] response)
    {
      var list = new List<TlvTag>();
      var index = 0;
      do
      {
        if ( response.Length - index < 8 )
          throw new ArgumentException("Response is too short to contain a TLV tag header.", nameof(response));

        var tempSizeArray = new byte[ 4 ];
        Array.Copy(response, index + 4, tempSizeArray, 0, 4);
        var tempSize = BitConverter.ToInt32(tempSizeArray, 0);

        if ( tempSize < 0 || tempSize > response.Length - index - 8 )
          throw new ArgumentException("TLV tag length exceeds the response size.", nameof(response));

        var commandWithSizeArray = new byte[ 8 + tempSize ];
        Array.Copy(response, index, commandWithSizeArray, 0, 8 + tempSize);

        var onlyTempArray = new byte[ tempSize ];
        Array.Copy(response, index + 8, onlyTempArray, 0, tempSize);
        index += 8 + tempSize;
        list.Add(new TlvTag
        {
          Command = new []{ commandWithSizeArray[0], commandWithSizeArray[1], commandWithSizeArray[2], commandWithSizeArray[3] },
          Content = onlyTempArray
        });

      } while ( index < response.Length );

      return list;
    }
  }

  public abstract class BaseElavonResponse<TOutput> : BaseElavonResponse
  {
      public abstract TOutput ParseResponse(byte[] response);
  }
}
