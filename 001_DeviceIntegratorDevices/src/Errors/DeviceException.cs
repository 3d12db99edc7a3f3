/*
 * Defines the exception type for device failures. Two factory methods turn a failed receipt or
 * report result into one of these exceptions: the message comes from the ErrorCodes mappings, and
 * the whole result is attached as JSON in the exception's Data.
 */
using DeviceIntegrator.Devices.ReceiptPrinter;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using Newtonsoft.Json;
using System;

namespace DeviceIntegrator.Devices.Errors
{
    public class DeviceException : ApplicationException
    {
        public DeviceException(string message) : base(message)
        { }

        public DeviceException(string message, Exception ex) : base(message, ex)
        { }

        public static DeviceException CreateFromReceiptResult(ReceiptResultDto result, IReceiptPrinter printer = null)
        {
            // With no printer given, the shared thermal-printer mapping builds the code. Otherwise
            // the printer's own CreateErrorCodeFromReceiptResult decides the message.
            var message = printer == null
                ? ErrorCodes.ThermalPrinter.CreateFromReceiptResult(result)
                : printer.CreateErrorCodeFromReceiptResult(result);

            var exception = new DeviceException(message);
            // The Data key is the result's runtime type name, so a subclass of ReceiptResultDto
            // appears under its own name. The value is the JSON form of the result.
            exception.Data.Add(result.GetType().Name, JsonConvert.SerializeObject(result));
            return exception;
        }

        public static DeviceException CreateFromReportResult(ReportResultDto result)
        {
            string message = ErrorCodes.ThermalPrinter.CreateFromReportResult(result);

            DeviceException exception = new DeviceException(message);
            exception.Data.Add(result.GetType().Name, JsonConvert.SerializeObject(result));
            return exception;
        }
    }
}
