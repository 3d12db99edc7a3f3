/*
 * Base request shape: a Guid identity and a caption string.
 */
using System;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Requests;

public interface IDirectConnectRequest
{
    Guid Id { get; }
    string Caption { get; }
}
