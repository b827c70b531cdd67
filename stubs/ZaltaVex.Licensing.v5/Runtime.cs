// Stand-in for the licensing vendor's core (ZaltaVex.Licensing.v5): the machine identity and a restartable timeout.
using System;
using System.Diagnostics;

namespace ZaltaVex.Licensing.v5 {
	/// <summary>
	/// The identity of a computer, sent to licence services.
	/// </summary>
	[Serializable]
	public class Machine {
		public Machine() {
			this.Name = Environment.MachineName;
		}

		public string Name { get; set; }
	}

	/// <summary>
	/// A timeout that runs from its creation or its last Reset.
	/// </summary>
	public class TimeoutWrapper {
		private readonly Stopwatch _watch = new Stopwatch();
		private readonly int _timeout;

		/// <param name="timeout">The timeout, in milliseconds.</param>
		/// <param name="startExpired">Whether it is expired until the first Reset.</param>
		public TimeoutWrapper(int timeout, bool startExpired) {
			this._timeout = Math.Max(0, timeout);
			this._expired = startExpired;
			this._watch.Start();
		}

		private bool _expired;

		public bool Expired {
			get { return this._expired || this._watch.ElapsedMilliseconds >= this._timeout; }
		}

		/// <summary>
		/// Gets the milliseconds left, never below zero.
		/// </summary>
		public int RemainingTime {
			get { return this._expired ? 0 : (int)Math.Max(0L, this._timeout - this._watch.ElapsedMilliseconds); }
		}

		public TimeSpan RemainingTimeSpan {
			get { return TimeSpan.FromMilliseconds(this.RemainingTime); }
		}

		public void Reset() {
			this._expired = false;
			this._watch.Restart();
		}
	}
}
