/*
 * Runs an action only while Enabled is true and no earlier call through this instance is still in
 * progress. A call that arrives meanwhile returns at once and its action is dropped, not queued.
 */
using System;
using System.Threading.Tasks;

namespace Ion.Sdk.Framework
{
	internal class ConcurrentCommand
	{
		public bool Enabled { get; set; } = true;

		private readonly object sync = new object();

		private bool isRunning;

		public void Execute (Action action)
		{
			if (!this.Enabled) {
				return;
			}

			// The flag is checked and set under the lock, so two callers racing here cannot both
			// get past it.
			lock (this.sync) {
				if (this.isRunning) {
					return;
				}

				this.isRunning = true;
			}

			try {
				action.Invoke ();
			} finally {
				this.isRunning = false;
			}
		}

		public async Task ExecuteAsync (Func<Task> action)
		{
			if (!this.Enabled) {
				return;
			}

			lock (this.sync) {
				if (this.isRunning) {
					return;
				}

				this.isRunning = true;
			}

			try {
				// The flag stays set until the returned task finishes, so overlapping awaits are
				// rejected as well.
				await action.Invoke ();
			} finally {
				this.isRunning = false;
			}
		}
	}
}
