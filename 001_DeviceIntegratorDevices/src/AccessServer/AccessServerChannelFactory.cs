/*
 * Wraps a WCF ChannelFactory for IGateService and runs each caller's code block on its own new
 * channel. When the block succeeds, the channel is closed normally. When the block or Close
 * throws, the error is logged, the channel is aborted in finally, and the exception is rethrown.
 * Dispose disposes the underlying factory.
 */
namespace DeviceIntegrator.Devices.AccessServer;

using System;
using System.ServiceModel;
using Remote;
using NLog;

public class AccessServerChannelFactory : IDisposable
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// A single binding with default settings is shared by all instances.
    /// </summary>
    private static readonly BasicHttpBinding BasicHttpBinding = new BasicHttpBinding();

    private readonly ChannelFactory<IGateService> _gateServiceChannelFactory;

    public AccessServerChannelFactory(string url)
    {
        _gateServiceChannelFactory = new ChannelFactory<IGateService>(
            BasicHttpBinding,
            new EndpointAddress(url)
        );
    }

    public TResult Use<TResult>(Func<IGateService, TResult> codeBlock)
    {
        ICommunicationObject channel = CreateChannel();
        var success = false;
        try
        {
            // This cast works because WCF proxies implement both the contract and
            // ICommunicationObject.
            TResult result = codeBlock((IGateService)channel);
            channel.Close();

            // success is set only after Close, so a failure inside Close also leads to Abort.
            success = true;
            return result;
        }
        catch (Exception e)
        {
            Logger.Error(e, "AccessServer service error");
            throw;
        }
        finally
        {
            if (!success)
            {
                channel.Abort();
            }
        }
    }

    public void Use(Action<IGateService> codeBlock)
    {
        ICommunicationObject channel = CreateChannel();
        var success = false;

        try
        {
            codeBlock((IGateService)channel);
            channel.Close();

            success = true;
        }
        catch (Exception e)
        {
            Logger.Error(e, "AccessServer service error");
            throw;
        }
        finally
        {
            if (!success)
            {
                channel.Abort();
            }
        }
    }

    private ICommunicationObject CreateChannel()
    {
        return (ICommunicationObject)_gateServiceChannelFactory.CreateChannel();
    }

    public void Dispose()
    {
        ((IDisposable)_gateServiceChannelFactory)?.Dispose();
    }
}
