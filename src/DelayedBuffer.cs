using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using QUADATO.Harness.Common.Extensions;

namespace QUADATO.Harness.Common
{
	/// <summary>
	/// Batches queued items and raises OnTick with them. The first item after an idle period is
	/// sent at once, and later items wait until the timer elapses.
	/// </summary>
	internal class DelayedBuffer<T> : IDisposable
	{
		public class TickEventArgs : EventArgs
		{
			public IEnumerable<T> Items { get; }
			public bool IsEmpty { get; }
			public TickEventArgs(IEnumerable<T> items)
			{
				// The queue is copied here so that the caller can clear it right after this
				// constructor returns.
				var list = items.ToList();
				IsEmpty = list.IsEmpty();
				Items = list.AsReadOnly();
			}
		}
		private readonly Timer _timer;
		private readonly Queue<T> _items;
		private readonly object _sending = new object();
		public delegate void TickEventHandler(object sender, TickEventArgs e);
		public event TickEventHandler OnTick;
		public DelayedBuffer(int timeSpan)
		{
			_timer = new Timer(timeSpan);
			_timer.Elapsed += _timer_Elapsed;
			_items = new Queue<T>();
		}
		public void Dispose()
		{
			_timer?.Dispose();
		}
		public void Enqueue(T item)
		{
			Lock();
			_items.Enqueue(item);
			Unlock();
			// A stopped timer means nothing was sent recently, so the batch goes out now and
			// SendAll restarts the timer. Sends hold the _sending lock, so one still delivering
			// finishes, and restarts the timer, before this check.
			lock (_sending)
			{
				if (!_timer.Enabled)
				{
					SendAll();
				}
			}
		}
		public void Flush()
		{
			// The timer is stopped first so a pending Elapsed does not fire a second SendAll
			// straight after this flush.
			lock (_sending)
			{
				_timer.Stop();
				SendAll();
			}
		}
		private void Lock()
		{
			System.Threading.Monitor.Enter(_items);
		}
		private void Unlock()
		{
			System.Threading.Monitor.Exit(_items);
		}
		private void _timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			lock (_sending)
			{
				_timer.Stop();
				SendAll();
			}
		}
		private void SendAll()
		{
			Lock();
			var events = new TickEventArgs(_items);
			_items.Clear();
			Unlock();
			// An empty batch leaves the timer stopped, so the next Enqueue sends immediately.
			if (events.IsEmpty)
			{
				return;
			}
			OnTick?.Invoke(this, events);
			_timer.Start();
		}
	}
}
