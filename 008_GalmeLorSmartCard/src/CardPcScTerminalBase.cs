using System;
using System.Runtime.CompilerServices;
using System.Text;

namespace GalmeLor.SmartCard
{
    public class CardPcScTerminalBase : SCardComm
    {
        public CardPcScTerminalBase(SCardResourceManager aResourceManager) : base(aResourceManager) { }

        /// <summary>
        /// Gets the ATR value of the card
        /// </summary>
        /// <exception>
        /// None
        /// </exception>
        public byte[] ATR
        {
            get
            {
                byte[] atrValue =null;
                SCardReaderCapabilities.GetReaderCapabilities(this.NativePcscCardHandle, SCardReaderCapability.ATRString, out atrValue);
                return(atrValue);
            }
        }

        /// <summary>
        /// Gets the serial number of the terminal
        /// </summary>
        /// <exception>
        /// None
        /// </exception>
        public string TerminalSerialNumber
        {
            get
            {
                byte[] bySerialNumber;
                string szSerialNumber = null; 
                SCardReaderCapabilities.GetReaderCapabilities(this.NativePcscCardHandle, SCardReaderCapability.VendorIFDSerialNo, out bySerialNumber);
                if (bySerialNumber != null)
                    szSerialNumber = Encoding.ASCII.GetString(bySerialNumber).TrimEnd('\0');
                return szSerialNumber;
            }
        }

        /// <summary>
        /// Sends the given command to the underlying card
        /// </summary>
        /// <returns>The response recieved from the card</returns>
        /// <param name="aCommandAPDU">The APDU to be sent to the card</param>
        /// <exception>
        /// ArgumentNullException	 : When aCommandAPDU is not specified
        /// </exception>
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining | System.Runtime.CompilerServices.MethodImplOptions.NoOptimization)]
        public CardResponseAPDU SendCommand(CardCommandAPDU aCommandAPDU)
        {
            CardResponseAPDU commandResult;
            if (aCommandAPDU==null)
            {
                throw new ArgumentNullException("aCommandAPDU", SCardResourceRetriever.GetResourceString(this.ResourceManager, "CardCommand"));
            }
            if (this.ActiveProtocol == SCardProtocolIdentifiers.T0)
                commandResult = ForceISOCommand(aCommandAPDU);
            else
                commandResult = BuildCompleteResponse(aCommandAPDU);
            return commandResult;
        }

        public bool CanVerifyPinSecure
        {
            get
            {
                if (IsReinerSCT)
                    return true;
                else
                    return (!(FeatureMctReaderDirect == 0 && FeatureMctUniversal == 0 && FeatureVerifyPinDirect == 0)
                        || (FeatureVerifyPinStart != 0 && FeatureVerifyPinFinish != 0 && FeatureGetKeyPressed != 0));
            }
        }

        public bool CanModifyPinSecure
        {
            get
            {
                return false;
            }
        }

        #region Private helpers for SendCommand

        private CardResponseAPDU ForceISOCommand(CardCommandAPDU message)
        {
	        if(message.Case==2 && ! message.IsExtended)
			    return HandleShortCase2INS0100(message);
	        else if(message.Case==4 && ! message.IsExtended)
		        return HandleShortCase4INS0100(message);
	        else if(message.Case==2 && message.IsExtended)
		        return HandleExtendedCase2INS0100(message);
	        else if(message.Case==3 && message.IsExtended)
		        return HandleExtendedCase3INS0100(message);
	        else if(message.Case==4 && message.IsExtended)
		        return HandleExtendedCase4INS0100(message);
	        else
            {
                return BuildCompleteResponse(message);	// default
            }
        }

        private CardResponseAPDU GetResponseData(CardCommandAPDU commandMessage, int le)
        {
            CardResponseAPDU responseMessage;

            CardCommandAPDU getResponseCommand= (CardCommandAPDU) commandMessage.Clone();
            getResponseCommand.Le = le == 0 ? 256 : le;
	        responseMessage=this.BuildCompleteResponse(getResponseCommand);

            responseMessage.TruncateData(commandMessage.Le);

            return responseMessage;
        }

        private CardResponseAPDU SendGetResponseCommand(byte cla, int le)
        {
	        CardCommandAPDU message = new CardCommandAPDU(cla, 0xc0, 0, 0, le);
	        return this.BuildCompleteResponse(message);
        }

        private CardResponseAPDU SendLargeGetResponseCommand(byte cla, int le, int sw2)
        {
	        CardResponseAPDU rspMsg = new CardResponseAPDU(0x9000);
            CardResponseAPDU rspCur;
	
	        int leRemain = le;
	        do
	        {
		        if(sw2 == 0)
			        sw2=0x100;
		
                rspCur = this.SendGetResponseCommand(cla, Math.Min(sw2,leRemain));

		        if(rspCur.Lr>0)
		        {
			        rspMsg.AppendData(rspCur.GetData());
			        leRemain -= rspCur.Lr; 
		        }

		
		        sw2=rspCur.SW2;	// Get the last recieved SW2
	
	        } while(leRemain>0 && rspCur.SW1==0x61);

	        rspMsg.SW=rspCur.SW;	// Set SW to last recieved

	        return(rspMsg);
        }

        private CardResponseAPDU SendPutDataCommand(byte cla, byte[] data, int startIndex, int length)
        {
	        CardCommandAPDU message = new CardCommandAPDU(cla, 0xc2, 0, 0);
	        message.SetData(data,startIndex,length);
	        return this.BuildCompleteResponse(message);
        }

        private CardResponseAPDU SendLargePutDataCommand(byte cla, byte[] data)
        {
	        CardResponseAPDU rspMsg = null;
	
	        int dataRemain=data.Length;
	        while(dataRemain>0)
	        {
	            int leCur= Math.Min(dataRemain, CardCommandAPDU.MAXSHORTLC);
		
		        rspMsg = this.SendPutDataCommand(cla, data,data.Length-dataRemain, leCur);
		        if(rspMsg.SW!=(ushort)SW.NoError)
			        return(rspMsg);
		
		        dataRemain-=leCur;
	        }
		
	        CardCommandAPDU message = new CardCommandAPDU(cla, 0xc2, 0, 0);	
	        rspMsg = BuildCompleteResponse(message);

	        return(rspMsg);
        }

        /// <summary>
        /// Handles the short Case-2 for ISO command 
        /// </summary>
        /// <param name="message">Command-message</param>
        /// <returns>Response message</returns>
        private CardResponseAPDU HandleShortCase2INS0100(CardCommandAPDU message)
        {
            CardResponseAPDU rspMessage = this.BuildCompleteResponse(message);
	
	        if(rspMessage.SW1==(byte)SW1.BadLength)
	        {
		        /* we have a Expect-LE len error, resend with prober Le */
		        rspMessage = this.GetResponseData(message, rspMessage.SW2);
	        }

	        return(rspMessage);
        }
        
        /// <summary>
        /// Handles the short Case-4 for ISO command 
        /// </summary>
        /// <param name="message">Command-message</param>
        /// <returns>Response message</returns>
        private CardResponseAPDU HandleShortCase4INS0100(CardCommandAPDU message)
        {
	        CardResponseAPDU rspMessage;
	        CardCommandAPDU cmdMessage = (CardCommandAPDU)message.Clone();

	        cmdMessage.Le = 0;
	        rspMessage = this.BuildCompleteResponse(cmdMessage);
	
	        if(rspMessage.SW == (ushort)SW.NoError && rspMessage.Lr == 0)
	        {
		        /* need more data -> send GET-RESPONSE command */
		        rspMessage = this.SendGetResponseCommand(message.CLA, message.Le);
		        if(rspMessage.SW1 == (byte)SW1.BadLength)
		        {
			        /* we have a Expect-LE len error, resend with prober Le */
			        rspMessage = this.GetResponseData(message,rspMessage.SW2);
		        }
	        }
	        else if(rspMessage.SW1 == (byte)SW1.MoreData && rspMessage.Lr == 0)
	        {
		        // Must Retrieve Data

                rspMessage = this.SendGetResponseCommand(0, Math.Min(rspMessage.SW2 == 0 ? 0x100 : rspMessage.SW2, message.Le));
	        }
        

	        return(rspMessage);
        }

        /// <summary>
        /// Handles the extended Case-2 for ISO command 
        /// </summary>
        /// <param name="message">Command-message</param>
        /// <returns>Response message</returns>
        private CardResponseAPDU HandleExtendedCase2INS0100(CardCommandAPDU message)
        {
            CardCommandAPDU cmdMessage = (CardCommandAPDU)message.Clone();
	        cmdMessage.Le = CardCommandAPDU.MAXSHORTLE;

	        CardResponseAPDU rspMessage = this.BuildCompleteResponse(cmdMessage);

	        if(rspMessage.SW1 == (byte)SW1.BadLength)
	        {
		        /* we have a Expect-LE len error, resend with prober Le */
		        rspMessage = this.GetResponseData(cmdMessage,rspMessage.SW2);
	        }
	        else if(rspMessage.SW1 == (byte)SW1.MoreData && rspMessage.Lr == 0)
	        {		
		        // Must Retrieve Data
                rspMessage = this.SendLargeGetResponseCommand(message.CLA,message.Le,rspMessage.SW2);
	        }
	
	        return(rspMessage);
        }

        /// <summary>
        /// Sends the complete command bytes wrapped in ENVELOPE commands
        /// </summary>
        /// <param name="message">Command-message</param>
        /// <returns>Response message</returns>
        private CardResponseAPDU HandleExtendedCase3INS0100(CardCommandAPDU message)
        {
        
	        byte[] bytes = message.GenerateBytes();
	        return SendLargePutDataCommand(message.CLA, bytes);
        }

        private CardResponseAPDU HandleExtendedCase4INS0100(CardCommandAPDU message)
        {
	        byte[] command;
	        CardCommandAPDU tmpMessage;

	        CardResponseAPDU rspMessage;
	
            if (message.Lc > CardCommandAPDU.MAXSHORTLC)
	        {
		        command= message.GenerateBytes();
		        rspMessage = SendLargePutDataCommand(message.CLA, command);
        
	        }
	        else
	        {
                tmpMessage = (CardCommandAPDU)message.Clone();
		        tmpMessage.Le=0;

		        rspMessage=this.BuildCompleteResponse(tmpMessage);
	        }
	

	        if(rspMessage.SW1 == (byte)SW1.NoError )
	        {
		        /* need more data -> send GET-RESPONSE command */
		        rspMessage = this.SendLargeGetResponseCommand(message.CLA, message.Le,(message.Le > 0x100 ? 0 : message.Le));

	        }
	        else if(rspMessage.SW1 == (byte)SW1.MoreData)
	        {
		        // Must Retrieve Data
                message.CLA = 0;    // needed to clear the S-bit

		        rspMessage = this.SendLargeGetResponseCommand(message.CLA, message.Le, rspMessage.SW2);
	        }
	
	        return(rspMessage);
        }

        /// <summary>
        /// Sends the given command to the underlying card
        /// </summary>
        /// <returns>The response recieved from the card</returns>
        /// <param name="message">The APDU to be sent to the card</param>
        /// <exception>
        /// None
        /// </exception>
        private CardResponseAPDU BuildCompleteResponse(CardCommandAPDU message)
        {

            byte[] rspBuffer=null;
            this.Transmit(message.GenerateBytes(), out rspBuffer);
            CardResponseAPDU response = CardResponseAPDU.ParseBytes(rspBuffer);
            return response;
        }

        #endregion Private helpers for SendCommand
    }
}
