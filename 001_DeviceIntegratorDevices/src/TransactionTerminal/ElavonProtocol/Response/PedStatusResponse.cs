/*
 * Takes the terminal state from the last byte of the reply body and casts it to PedState without
 * checking that the value is a defined member. It also writes the state to the console. An empty
 * payload makes the index -1 and throws.
 */
using DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Dto;

namespace DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Response;

public class PedStatusResponse :  BaseElavonResponse<PedState>
{
    public override PedState ParseResponse(byte[] payload)
    {
        //payload with status in last cell
        PedState status = (PedState)payload[payload.Length-1];
        System.Console.WriteLine(status.ToString());
        return status;
    }
}
