/*
 * Lists the numeric FiscalWire result codes, from 0 for success to 10 for an unspecified error.
 * Each code carries a Description attribute that holds a user-facing message.
 */
using System.ComponentModel;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire;

public enum FiscalWireErrorCodes
{
    /// <summary>
    /// Explicit values tie each member to its number, whatever order the members are in.
    /// </summary>
    [Description("Command Successful")]
    CommandSuccessful = 0,
    [Description("Communication error! Make sure the device is working properly and check if it is connectedto the computer")]
    ConnectionError = 1,
    [Description("Incorrect command")]
    IncorrectCommand = 2,
    [Description("The program cannot open COM port No")]
    CannotOpenComPort = 3,
    [Description("There is no such device")]
    NoDevice = 4,
    [Description("Incorrect command syntax")]
    IncorrectCommandSyntax = 5,
    [Description("Non-existent file")]
    NoFile = 6,
    [Description("Wrong file structure")]
    FileErrorSyntax = 7,
    [Description("Please, enter the registration key")]
    NoRegistrationKey = 8,
    [Description("Please, enter all the parameters correctly")]
    IncorrectParameters = 9,
    /// <summary>
    /// UnspecifiedError is the highest code defined here.
    /// </summary>
    [Description("Unspecified error")]
    UnspecifiedError = 10
}
