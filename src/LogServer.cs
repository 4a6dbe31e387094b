/*
 * Serves trace output to local TCP clients by acting as a TraceListener. Write queues messages
 * into a blocking collection, and StartServer binds a loopback listener before starting two
 * background tasks. One task accepts clients into a shared collection, and the other drains the
 * queue and sends each message to every connected client. A single cancellation source links all
 * three. Any accept failure or Dispose cancels it, which stops queuing and sending and makes the
 * accept loop close all clients.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using QUADATO.Harness.Common.DataStructures;

namespace QUADATO.Harness.Common
{
	public class LogServer : TraceListener
	{
		private TcpListener _listener;
		private readonly ConcurrentCollection<TcpClient> _clients;
		private readonly BlockingCollection<string> _messages;
		private readonly CancellationTokenSource _cancel;
		public short Port { get; private set; }
		private const int DefPort = 4321;
		public LogServer()
		{
			_clients = new ConcurrentCollection<TcpClient>();
			_messages = new BlockingCollection<string>();
			_cancel = new CancellationTokenSource();
		}
		public override void Write(string message)
		{
			// After Dispose or a failed accept the message is dropped.
			try
			{
				_messages.Add(message, _cancel.Token);
			}
			catch (OperationCanceledException)
			{
			}
		}
		public override void WriteLine(string message)
		{
			// Each line is queued as one message with its line break, so clients receive complete
			// lines.
			Write(message + Environment.NewLine);
		}
		public void StartServer()
		{
			// The listener must exist before the accept loop starts, since that loop reads
			// _listener once at entry and returns if it is null.
			_listener = TryStartListener();
			new Task(ClientAcceptLoop).Start();
			new Task(MessageSendLoop).Start();
		}
		private TcpListener TryStartListener()
		{
			TcpListener listener = null;
			// Starts one below DefPort so the first increment tries 4321; if 4321 is taken, 4322
			// is tried next, and so on. The loop stops on the first successful bind, or at
			// short.MaxValue, and then returns null.
			Port = DefPort - 1;
			do
			{
				Port++;
				listener = StartTcpListener(Port);
			} while (listener is null && Port < short.MaxValue);
			return listener;
		}
		private async void ClientAcceptLoop()
		{
			if (_listener is null)
			{
				return;
			}
			do
			{
				try
				{
					var tcpClient = await Task.Run(() => _listener.AcceptTcpClientAsync(), _cancel.Token);
					_clients.Add(tcpClient);
				}
				catch
				{
					// Cancelling here ends this loop and also stops Write and MessageSendLoop,
					// since they share the token.
					_cancel.Cancel();
				}
			} while (!_cancel.IsCancellationRequested);
			_listener.Stop();
			foreach (var client in _clients.GetExclusiveEnumerable(CancellationToken.None, false))
			{
				client.Close();
			}
			_clients.Clear();
		}
		private void MessageSendLoop()
		{
			foreach (var msg in _messages.GetConsumingEnumerable(_cancel.Token))
			{
				// Encoding.Unicode gives UTF-16 little-endian bytes, so clients must decode with
				// the same encoding.
				var data = System.Text.Encoding.Unicode.GetBytes(msg);
				foreach (var client in _clients.GetExclusiveEnumerable(_cancel.Token, true))
				{
					try
					{
						client.GetStream().Write(data, 0, data.Length);
					}
					catch (Exception)
					{
						// A client whose write throws is dropped and closed, so one broken
						// connection doesn't stop delivery to the others.
						_clients.Remove(client);
						client.Close();
					}
				}
				if (_cancel.IsCancellationRequested)
				{
					break;
				}
			}
		}
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			_cancel.Cancel();
			// Stopping the listener ends the pending accept, so no client connects after Dispose.
			_listener?.Stop();
		}
		private TcpListener StartTcpListener(short port)
		{
			try
			{
				// Binding to Loopback accepts only connections from the same machine.
				var listener = new TcpListener(IPAddress.Loopback, port);
				listener.Start();
				return listener;
			}
			catch (SocketException)
			{
				return null;
			}
		}
	}
}
