/*
 * Sends raw text requests to the configured locker address, opening a new TCP connection for each
 * attempt. Send tries TrySend up to three times and turns the third failure into
 * DeviceNotAvailable. TrySend connects within 2 s and writes the data followed by a line break. It
 * then reads until the delimiter and accepts the reply only if it contains at least one validator
 * string. The address and port come from the inherited fields set by Initialize.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DeviceIntegrator.Devices.Errors;
using NLog;

namespace DeviceIntegrator.Devices.Lockers.Gantner.Protocol
{
	public abstract class GantnerXmlProtocol : TcpIpLockerProtocol
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		protected string Send(string rawData, string[] validators, string delimiter)
		{
			// Attempts are numbered 0 to 2 in the log. Any exception, including a bad reply, uses
			// up one attempt.
			for (var i = 0; i < 3; i++)
			{
				try
				{
					Logger.Info("{0}.Send:: Trying to send a request (attempt number {1}):\n{2}.", ImplementationName, i, rawData);
					return TrySend(rawData, validators, delimiter);
				}
				catch (Exception ex)
				{
					Logger.Error(ex, "{0}.Send:: Failed while trying to send request: {1}!", ImplementationName, ex.Message);
					if (i == 2)
					{
						throw new DeviceException(ErrorCodeEnum.DeviceNotAvailable.ToString());
					}
				}
			}

			return null;
		}

		private string TrySend(string rawData, string[] validators, string delimiter)
		{
			using (var tcpClient = new TcpClient())
			{
				ConnectTcpAsync(tcpClient);

				using (var writer = new StreamWriter(tcpClient.GetStream()))
				using (var reader = new StreamReader(writer.BaseStream))
				{
					writer.Write(rawData);
					writer.WriteLine();
					writer.Flush();

					var response = ReadUntil(reader, delimiter);
					if (response == null)
					{
						Logger.Error("{0}.TrySend:: Null response from GAT!", ImplementationName);
						throw new DeviceException("1");
					}

					// An empty validators array makes every reply count as bad.
					if (!validators.Any(response.Contains))
					{
						Logger.Error("{0}.TrySend:: Bad response from GAT: {1}", ImplementationName, response);
						throw new DeviceException("1");
					}

					tcpClient.Close();
					return response;
				}
			}
		}

		private void ConnectTcpAsync(TcpClient client)
		{
			using (var connectDone = new AutoResetEvent(false))
			{
				client.SendTimeout = 2000;
				client.ReceiveTimeout = 2000;
				client.BeginConnect(_lockersAddress, _lockersPort, ar =>
				{
					try
					{
						client.EndConnect(ar);
						// This check is needed because the callback can run after the wait has
						// timed out and the using block has disposed the event.
						if (!connectDone.SafeWaitHandle.IsClosed)
						{
							connectDone.Set();
						}
					}
					catch (Exception ex)
					{
						Logger.Error(ex, "{0}.ConnectTcpAsync:: Error Connecting With GAT Lock Administrator: {1}", ImplementationName, ex.Message);
					}
				}, client);

				// A failed connect is only logged in the callback. The wait then runs out after 2
				// s, and DeviceNotAvailable is thrown.
				if (!connectDone.WaitOne(2000))
				{
					throw new DeviceException(ErrorCodeEnum.DeviceNotAvailable.ToString());
				}
			}
		}

		/// <summary>
		/// Adds chunks of up to 1000 characters to a buffer. After each chunk it searches the whole
		/// buffer for the delimiter and returns the trimmed text up to and including it, dropping
		/// anything after. For example, "  &lt;a/&gt;END extra" with "END" gives "&lt;a/&gt;END".
		/// If the stream ends or a read fails first, one last check returns null unless the
		/// delimiter has arrived.
		/// </summary>
		private string ReadUntil(StreamReader reader, string del)
		{
			var ind = default(int);
			var sb = new StringBuilder();
			var bf = new char[1000];
			Func<string> until = () =>
			{
				ind = sb.ToString().IndexOf(del);
				return ind < 0 ? default(string) : sb.ToString().Substring(0, ind + del.Length).Trim();
			};

			try
			{
				int read;
				while ((read = reader.Read(bf, 0, 1000)) > 0)
				{
					sb.Append(new string(bf, 0, read));
					var res = until();
					if (res != null)
					{
						return res;
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "{0}.ReadUntil:: {1}", ImplementationName, ex.Message);
			}

			// Return the last result.
			return until();
		}
	}
}
