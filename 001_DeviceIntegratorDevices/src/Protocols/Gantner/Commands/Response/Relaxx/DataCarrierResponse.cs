/*
 * Empty responses that inherit the Result mapping and the extension-data parameters from
 * GenericResponseEx.
 */
using DeviceIntegrator.Devices.Protocols.Gantner.Commands.Tags.Relaxx;

namespace DeviceIntegrator.Devices.Protocols.Gantner.Commands.Response.Relaxx
{
    public class SaveDataCarrierResponse : GenericResponseEx
    {
    }

    public class DeleteDataCarrierResponse : GenericResponseEx
    {
    }
}
