/*
 * A disposable device that can show a form built from a DTO and close it again.
 */
using DeviceIntegrator.Devices.SignatureReader.Dto;
using DeviceIntegrator.Infrastructure.Devices;
using System;

namespace DeviceIntegrator.Devices.SignatureReader
{
    public interface ISignatureReader : IDevice, IDisposable
    {
        void ShowForm(ShowSignatureFormDto dto);
        void CloseForm();
    }
}
