/*
 * Turns an Elavon settlement reply into a SettlementOutput. ParseResponse splits the reply into
 * tags with the base class's ExtractTags, then dispatches each tag ID to a small setter that fills
 * one field of the result. Most setters store the content as ASCII text, and three store its first
 * byte as a raw value. Unlisted tags are skipped, and a tag that occurs twice leaves the value of
 * its last occurrence.
 */
using System.Collections.Generic;
using System.Text;
using DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Dto;


namespace DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Response
{
  public class DoSettlementResponse : BaseElavonResponse<SettlementOutput>
  {
      /// <summary>
      /// The result starts empty, so any field whose tag is absent from the reply keeps
      /// SettlementOutput's default. Nothing checks that any particular tag was present.
      /// </summary>
      public override SettlementOutput ParseResponse(byte[] response)
    {
      IList<TlvTag> tags = ExtractTags(response);
      var result = new SettlementOutput();
      foreach ( var item in tags )
      {
        // The four ID bytes are read as an int in the machine's byte order. On a little-endian
        // machine, the bytes 00 00 02 00 give 0x00020000, which matches the first case below.
        switch ( System.BitConverter.ToInt32( item.Command, 0 ) )
        {
          case 0x00020000:
            SetEftMessageNumber(item.Content, result);
            break;
          case 0x00010003:
            SetMerchantName(item.Content, result);
            break;
          case 0x00010004:
            SetMerchantAddress1(item.Content, result);
            break;
          case 0x00010005:
            SetMerchantAddress2(item.Content, result);
            break;
          case 0x00010006:
            SetMerchantAddress3(item.Content, result);
            break;
          case 0x00010007:
            SetMerchantAddress4(item.Content, result);
            break;
          case 0x00010008:
            SetTerminalId(item.Content, result);
            break;
          case 0x00010002:
            SetEftAcquirerMerchantId(item.Content, result);
            break;
          case 0x0001000B:
            SetTerminalCountryCode(item.Content, result);
            break;
          case 0x0001000C:
            SetTerminalCurrencyCode(item.Content, result);
            break;
          case 0x0001000D:
            SetTerminalCurrencyExponent(item.Content, result);
            break;
          case 0x00020025:
            SetBatchNumber(item.Content, result);
            break;
          case 0x00010009:
            SetAcquirerName(item.Content, result);
            break;
          case 0x0002003B:
            SetSettlementStatus(item.Content, result);
            break;
          case 0x0002003C:
            SetSettlementDateTime(item.Content, result);
            break;
          case 0x0002003D:
            SetSettlementResponse(item.Content, result);
            break;
          case 0x0002003E:
            SetCashbackCount(item.Content, result);
            break;
          case 0x0002003F:
            SetCashbackAmount(item.Content, result);
            break;
          case 0x00020040:
            SetDebitCount(item.Content, result);
            break;
          case 0x00020041:
            SetDebitAmount(item.Content, result);
            break;
          case 0x00020042:
            SetCreditCount(item.Content, result);
            break;
          case 0x00020043:
            SetCreditAmount(item.Content, result);
            break;
          case 0x00020044:
            SetVoidCount(item.Content, result);
            break;
          case 0x00020045:
            SetVoidAmount(item.Content, result);
            break;
          case 0x00020046:
            SetRefundCoun(item.Content, result);
            break;
          case 0x00020047:
            SetRefoundAmount(item.Content, result);
            break;
          case 0x00020048:
            SetGratuityTotalAmount(item.Content, result);
            break;
          case 0x00010037:
            SetHelpDeskPhoneNumber(item.Content, result);
            break;
          case 0x00010038:
            SetIsGratuityEnabled(item.Content, result);
            break;
          case 0x00010039:
            SetIsShiftProcessingEnabled(item.Content, result);
            break;
          // Unknown tag IDs are ignored rather than rejected, so a reply with extra tags still
          // parses.
          default:
            break;
        }

      }

      return result;
    }

    /// <summary>
    /// Stores the first content byte as is, not as text. An empty content array throws
    /// IndexOutOfRangeException, which ends the whole parse.
    /// </summary>
    private void SetIsShiftProcessingEnabled( byte[] content, SettlementOutput result )
    {
      result.IsShiftProcessEnabledOut = content[0];
    }

    private void SetIsGratuityEnabled( byte[] content, SettlementOutput result )
    {
      result.IsGratuityEnabledOut = content[0];
    }


    /// <summary>
    /// Encoding.ASCII turns any byte above 0x7F into '?'. The text is otherwise kept exactly as
    /// received, including any padding.
    /// </summary>
    private void SetHelpDeskPhoneNumber( byte[] content, SettlementOutput result )
    {
      var value = Encoding.ASCII.GetString(content);
      result.HelpDeskNumberOut = value;
    }


    private void SetGratuityTotalAmount( byte[] content, SettlementOutput result )
    {
      var value = Encoding.ASCII.GetString(content);
      result.GratuityAmountOut = value;
    }

    /// <summary>
    /// This tag's text goes into RefundsVoidAmountOut, and the next setter's goes into
    /// RefundsVoidCountOut.
    /// </summary>
    private void SetRefoundAmount( byte[] content, SettlementOutput result )
    {
      var value = Encoding.ASCII.GetString(content);
      result.RefundsVoidAmountOut = value;
    }

    private void SetRefundCoun( byte[] content, SettlementOutput result )
    {
      var value = Encoding.ASCII.GetString(content);
      result.RefundsVoidCountOut = value;
    }

    private void SetVoidAmount( byte[] content, SettlementOutput result )
    {
      var value = Encoding.ASCII.GetString(content);
      result.SalesVoidAmountOut = value;
    }

    private void SetVoidCount( byte[] content, SettlementOutput result )
    {
      var value = Encoding.ASCII.GetString(content);
      result.SalesVoidCountOut = value;
    }

    /// <summary>
    /// Counts and amounts are stored as strings with no numeric parsing or scaling here, so
    /// converting them is left to whoever reads SettlementOutput.
    /// </summary>
    private void SetCreditAmount( byte[] content, SettlementOutput result )
    {
      var value = Encoding.ASCII.GetString(content);
      result.CreditAmountOut = value;
    }

    private void SetCreditCount( byte[] content, SettlementOutput result )
    {
      var value = Encoding.ASCII.GetString(content);
      result.CreditCountOut = value;
    }

    private void SetDebitAmount( byte[] content, SettlementOutput result )
    {
      var value = Encoding.ASCII.GetString(content);
      result.DebitAmountOut = value;
    }

    private void SetDebitCount( byte[] content, SettlementOutput result )
    {
      var value = Encoding.ASCII.GetString(content);
      result.DebitCountOut = value;
    }

    private void SetCashbackAmount( byte[] content, SettlementOutput result )
    {
      var value = Encoding.ASCII.GetString(content);
      result.CashbacksAmountOut = value;
    }

    private void SetCashbackCount( byte[] content, SettlementOutput result )
    {
      var value = Encoding.ASCII.GetString(content);
      result.CashbacksCountOut = value;
    }

    private void SetSettlementResponse( byte[] content, SettlementOutput result )
    {
      var value = Encoding.ASCII.GetString(content);
      result.SettleResponseOut = value;
    }

    /// <summary>
    /// The date and time are kept as the raw text received, not parsed into a DateTime.
    /// </summary>
    private void SetSettlementDateTime( byte[] content, SettlementOutput result )
    {
      var value = Encoding.ASCII.GetString(content);
      result.SettlementDateTimeOut = value;
    }

    private void SetSettlementStatus( byte[] content, SettlementOutput result )
    {
      var value = Encoding.ASCII.GetString(content);
      result.SettlementStatusOut = value;
    }

    /// <summary>
    /// From here on the parameter is named command, but like the content parameter above it
    /// receives the tag's value bytes, not its ID.
    /// </summary>
    private void SetEftMessageNumber( byte[] command, SettlementOutput result )
    {
      var value = Encoding.ASCII.GetString(command);
      result.MessageNumberOut = value;
    }

    private void SetAcquirerName( byte[] command, SettlementOutput result )
    {
      var value = Encoding.ASCII.GetString(command);
      result.AcquirerNameOut = value;
    }

    private void SetBatchNumber( byte[] command, SettlementOutput result )
    {
      var value = Encoding.ASCII.GetString(command);
      result.BatchNumberOut = value;
    }

    /// <summary>
    /// Like the two flag setters, the currency exponent is one raw byte from content[0], not ASCII
    /// text, and empty content throws here too.
    /// </summary>
    private void SetTerminalCurrencyExponent( byte[] command, SettlementOutput result )
    {
      result.TerminalCurrencyExponentOut = command[ 0 ];
    }

    private void SetTerminalCurrencyCode( byte[] command, SettlementOutput result )
    {
      var value = Encoding.ASCII.GetString(command);
      result.TerminalCurrencyCodeOut = value;
    }

    /// <summary>
    /// Country and currency codes are copied as text, with no check against any code list.
    /// </summary>
    private void SetTerminalCountryCode( byte[] command, SettlementOutput result )
    {
      var value = Encoding.ASCII.GetString(command);
      result.TerminalCountryCodeOut = value;
    }

    private void SetTerminalId( byte[] command, SettlementOutput result )
    {
      var value = Encoding.ASCII.GetString(command);
      result.TerminalIdentifierOut = value;
    }

    private void SetMerchantAddress4( byte[] command, SettlementOutput result )
    {
      var value = Encoding.ASCII.GetString(command);
      result.MerchantAddress4Out = value;
    }

    private void SetMerchantAddress3( byte[] command, SettlementOutput result )
    {
      var value = Encoding.ASCII.GetString(command);
      result.MerchantAddress3Out = value;
    }

    private void SetMerchantAddress2( byte[] command, SettlementOutput result )
    {
      var value = Encoding.ASCII.GetString(command);
      result.MerchantAddress2Out = value;
    }

    private void SetMerchantAddress1( byte[] command, SettlementOutput result )
    {
      var value = Encoding.ASCII.GetString(command);
      result.MerchantAddress1Out = value;
    }

    private void SetMerchantName( byte[] command, SettlementOutput result )
    {
      var value = Encoding.ASCII.GetString(command);
      result.MerchantNameOut = value;
    }

    private void SetEftAcquirerMerchantId( byte[] command, SettlementOutput result )
    {
      var value = Encoding.ASCII.GetString(command);
      result.AcquirerMerchantIDOut = value;
    }
  }
}
