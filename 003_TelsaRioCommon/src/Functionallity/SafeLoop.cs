using TelsaRio.Common.Common;
using System;
using System.Threading.Tasks;

namespace TelsaRio.Common.Functionallity
{
    /// <summary>
    /// Runs an async action repeatedly with a pause of interval milliseconds between runs, until
    /// Stop is called.
    /// </summary>
    public class SafeLoop
	{
		public delegate Task SLAction(TaskCompletionSource<object> stop);

		private bool running = false;
		/// <summary>
		/// Setting false completes the current stop task, which wakes any pending wait, then swaps
		/// in a fresh one for the next run.
		/// </summary>
		private bool Running
		{
			get
			{
				return running;
			}
			set
			{
				running = value;
				if (!running)
				{
					stopRunning.SetResult(null);
					stopRunning = new TaskCompletionSource<object>();
				}
			}
		}

		/// <summary>
		/// Counts the calls of Run and Stop, so a Run still waiting for the lock knows whether it is
		/// the last one.
		/// </summary>
		private int runs = 0;
		private System.Threading.SemaphoreSlim runLock = new System.Threading.SemaphoreSlim(1);
		private SLAction action;
        private int interval;

		public SafeLoop(SLAction action, int interval) {
			this.interval = interval;
			this.action = action;
		}

        private TaskCompletionSource<object> stopRunning = new TaskCompletionSource<object>();
        private Task actionTask;

		public async void Run()
		{
            // Stops any loop already running first; the semaphore then waits until that loop has
            // left before this one starts, unless a later Run or Stop was called meanwhile.
            Running = false;
            var run = ++runs;
  			await runLock.WaitAsync();
			try {
				Running = run == runs;
				while (Running) {
                    ConsoleEx.WriteLine("");
					try {
                        // The action receives the current stop source so it can end early when Stop
                        // is called.
                        actionTask = action(stopRunning);

                        await actionTask;
					} catch (Exception e) {
						ConsoleEx.LogInCloud(e, new System.Collections.Generic.List<string>() {"safe-loop", "critical-non-crash"});
						ConsoleEx.WriteLine(e);
					}

                    if (Running)
                    {
						// Wait till "interval" or when this.Stop() is called
                        await Task.WhenAny(Task.Delay(interval), stopRunning.Task);
                    }
				}
			} finally {
				runLock.Release();
			}
        }

		/// <summary>
		/// Returns only after the running loop has released the lock, so callers know the action is
		/// no longer executing.
		/// </summary>
		public async Task Stop()
		{
			++runs;
			Running = false;
			await runLock.WaitAsync();
			runLock.Release();
		}
	}
}
