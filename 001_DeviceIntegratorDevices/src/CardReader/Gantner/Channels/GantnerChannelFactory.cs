/*
 * Builds and caches DirectConnect channels for the two supported Gantner card reader classes.
 * Channels are keyed by the reader's runtime type, the channel type and silent mode.
 * CreateGATChannelInstance returns a matching cached channel, or else builds one through Retry.Do
 * and caches it. GetGATChannelInstance only looks in the cache. Building binds the first usable
 * end-date synchronizer and locker number to the reader before the channel receives them. Local
 * channels and other reader types are rejected with exceptions.
 */
using Quaratro.Common;
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.CardReader.Gantner.Channels.DirectConnect;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Wrappers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DeviceIntegrator.Devices.CardReader.Gantner.Channels
{
	[Dependency]
	public class GantnerChannelFactory : IGantnerChannelFactory
	{
		/// <summary>
		/// Plain list searched in insertion order. Entries are never removed, and Set appends
		/// without checking for an existing match, so the first matching entry wins.
		/// </summary>
		private class GantnerChannelCache
		{
			private class CachedChannel
			{
				public Criterias Criteria { get; set; }
				public IGantnerChannel Channel { get; set; }

				public CachedChannel()
				{
					Criteria = new Criterias();
				}

				public class Criterias
				{
					public Type CardReaderType { get; set; }
					public ChannelType ChannelType { get; set; }
					public bool SilentMode { get; set; }
				}
			}

			private readonly List<CachedChannel> _cachedChannels = new List<CachedChannel>();

			public IGantnerChannel Get(Type gatReaderType, ChannelType channelType, bool? silentMode)
			{
				// A null silentMode drops that criterion. With entries (5250B, silent=true) then
				// (5250B, silent=false), a lookup with null returns the silent one.
				var result = _cachedChannels.FirstOrDefault(x => x.Criteria.CardReaderType == gatReaderType &&
				                                                 x.Criteria.ChannelType == channelType && (silentMode == null || x.Criteria.SilentMode == silentMode))?.Channel;

				return result;
			}

			public void Set(Type gatReaderType, ChannelType channelType, bool silentMode, IGantnerChannel channel)
			{
				// The object initializer fills the Criterias instance already created by the
				// CachedChannel constructor.
				var cc = new CachedChannel {Channel = channel, Criteria = {CardReaderType = gatReaderType, ChannelType = channelType, SilentMode = silentMode}};
				_cachedChannels.Add(cc);
			}
		}

		/// <summary>
		/// Passed to Retry.Do as the try count, together with a 500 ms interval and the
		/// application-exit cancellation token.
		/// </summary>
		private const int MaxTryCount = 10;
		private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

		private readonly ITime _time;
		private readonly IDirectConnectServiceController _directConnectServiceController;
		private readonly IGantnerCardReaderSettings _gantnerCardReaderSettings;
		private readonly IEnumerable<IEndDateSynchronizer> _endDateSynchronizer;
		private readonly IApplicationExitCancellationTokenManager _applicationExitCancellationTokenManager;
		private readonly IEnumerable<ILockerNumber> _lockerNumbers;
		private readonly GantnerChannelCache _channelCache;

		public GantnerChannelFactory(
			IGantnerCardReaderSettings gantnerCardReaderSettings,
			IEnumerable<IEndDateSynchronizer> endDateSynchronizer,
			IApplicationExitCancellationTokenManager applicationExitCancellationTokenManager, IEnumerable<ILockerNumber> lockerNumbers, ITime time, IDirectConnectServiceController directConnectServiceController)
		{
			_gantnerCardReaderSettings = gantnerCardReaderSettings;
			_endDateSynchronizer = endDateSynchronizer;
			_applicationExitCancellationTokenManager = applicationExitCancellationTokenManager;
			_lockerNumbers = lockerNumbers;
			_time = time;
			_directConnectServiceController = directConnectServiceController;
			_channelCache = new GantnerChannelCache();
		}

		public IGantnerChannel GetGATChannelInstance(IGantnerCardReader gatCardReader, ChannelType channelType, bool? silentMode)
		{
			// The key is the concrete reader class, so two reader instances of the same class
			// share the cached channels.
			var cardReaderType = gatCardReader.GetType();
			return _channelCache.Get(cardReaderType, channelType, silentMode);
		}

		public IGantnerChannel CreateGATChannelInstance(IGantnerCardReader gatCardReader, ChannelType channelType, bool silentMode)
		{
			var cardReaderType = gatCardReader.GetType();
			// Here silentMode is a bool, so the match is exact, unlike the nullable lookup in
			// GetGATChannelInstance.
			var channel = _channelCache.Get(cardReaderType, channelType, silentMode);
			if (channel != null)
			{
				Logger.Debug("Returning cached GAT channel {0}", channel.GetType().FullName);
				return channel;
			}

			channel = CreateGatChannel(gatCardReader, channelType, silentMode, cardReaderType);
			// The channel is cached only after creation returns; if CreateGatChannel throws,
			// nothing is stored.
			_channelCache.Set(cardReaderType, channelType, silentMode, channel);
			Logger.Debug("Returning created GAT channel {0}", channel.GetType().FullName);
			return channel;
		}

		private IGantnerChannel CreateGatChannel(
			IGantnerCardReader gantnerCardReader,
			ChannelType channelType,
			bool silentMode,
			Type cardReaderType)
		{
			Logger.Debug("Creating new GAT channel for reader {0}", cardReaderType.FullName);

			// The type comparison is exact, so a subclass of either reader falls through to
			// NotSupportedException.
			if (cardReaderType == typeof(Gantner5250BCardReader))
			{
				return Retry.Do(() => { return CreateGat5250BChannel(gantnerCardReader, channelType, silentMode); }, TimeSpan.FromMilliseconds(500), _applicationExitCancellationTokenManager.GetCancellationToken(), MaxTryCount);
			}
			else if (cardReaderType == typeof(Gantner6000FCardReader))
			{
				return Retry.Do(() => { return CreateGat6000FChannel(gantnerCardReader, channelType, silentMode); }, TimeSpan.FromMilliseconds(500), _applicationExitCancellationTokenManager.GetCancellationToken(), MaxTryCount);
			}

			throw new NotSupportedException($"Card reader {cardReaderType?.FullName} is not supported");
		}

		private IGantnerChannel CreateGat5250BChannel(IGantnerCardReader gatCardReader, ChannelType channelType, bool silentMode)
		{
			// This check runs inside the Retry.Do delegate, so a Local request reaches Retry.Do as
			// a thrown exception.
			if (channelType == ChannelType.Local)
			{
				throw new Exception("Local channel is not supported");
			}
				// First throws InvalidOperationException when no synchronizer or locker number
				// reports CanBeUsed. The chosen instances are then bound to this reader before the
				// channel is built.
				var endDateSynchronizer = _endDateSynchronizer.First(x => x.CanBeUsed());
				var lockerNumber = _lockerNumbers.First(x => x.CanBeUsed());

				endDateSynchronizer.SetCardReader(gatCardReader);
				lockerNumber.SetCardReader(gatCardReader);
				try
				{
					return new Gantner5250BDirectConnectChannel(_time, _gantnerCardReaderSettings, endDateSynchronizer, lockerNumber, _directConnectServiceController, _applicationExitCancellationTokenManager, silentMode);

				}
				catch (Exception e)
				{
					// Only a failure of the channel constructor is logged here, with the channel
					// type and silent mode. The bare throw keeps the original stack.
					Logger.Error(e, "Faield to create Gantner 5250B card reader channel with params {0}", new {channelType, silentMode}.Dump());
					throw;
				}
		}

		private IGantnerChannel CreateGat6000FChannel(IGantnerCardReader gatCardReader, ChannelType channelType, bool silentMode)
		{
			if (channelType == ChannelType.Local)
			{
				throw new Exception("Local channel is not supported");
			}
			// Picks and binds dependencies the same way as the 5250B path. The 6000F channel
			// receives them through its constructor.
			var endDateSynchronizer = _endDateSynchronizer.First(x => x.CanBeUsed());
			var lockerNumber = _lockerNumbers.First(x => x.CanBeUsed());

			endDateSynchronizer.SetCardReader(gatCardReader);
			lockerNumber.SetCardReader(gatCardReader);
			try
			{
				return new Gantner6000FDirectConnectChannel(_time, _gantnerCardReaderSettings, endDateSynchronizer,
					lockerNumber, _directConnectServiceController, _applicationExitCancellationTokenManager, silentMode);

			}
			catch(Exception e)
			{
				Logger.Error(e, "Faield to create Gantner 6000F card reader channel with params {0}", new {channelType, silentMode}.Dump());
				throw;
			}
		}
	}
}
