using DeviceIntegrator.Devices.TransactionTerminal;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Devices;

namespace SignalRHost.TransactionTerminal.Factories;

/// <summary>
/// Factory class responsible for creating transaction terminal instances.
/// Handles the initialization and configuration of transaction terminals based on settings.
/// </summary>
[Dependency]
public sealed class TransactionTerminalFactory : ITransactionTerminalFactory
{
  private readonly IDeviceFactory _deviceFactory;

  private readonly IBaseTransactionTerminalSettings _baseTransactionTerminalSettings;

  /// <summary>
  /// Initializes a new instance of the <see cref="TransactionTerminalFactory"/> class.
  /// </summary>
  /// <param name="deviceFactory">The factory used for creating device instances.</param>
  /// <param name="baseTransactionTerminalSettings">Configuration settings for the transaction terminal.</param>
  public TransactionTerminalFactory(
    IDeviceFactory deviceFactory,
    IBaseTransactionTerminalSettings baseTransactionTerminalSettings)
  {
    _deviceFactory = deviceFactory;
    _baseTransactionTerminalSettings = baseTransactionTerminalSettings;
  }

  /// <summary>
  /// Creates a new instance of <see cref="ITransactionTerminal"/> configured according to the provided settings.
  /// </summary>
  /// <returns>A configured transaction terminal instance ready for use.</returns>
  public ITransactionTerminal CreateTerminal()
  {
    // The configured SelectedImplementation decides which terminal the device factory builds. The
    // factory's result is returned unchanged, so a null result is passed on to the caller, and
    // RefundHandler reports that case as a terminal that is not connected.
    return _deviceFactory.Create<ITransactionTerminal>(_baseTransactionTerminalSettings.SelectedImplementation);
  }
}
