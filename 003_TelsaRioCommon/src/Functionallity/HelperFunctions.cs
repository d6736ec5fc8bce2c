using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelsaRio.Common.Functionallity
{
    public static class HelperFunctions
    {
        /// <summary>
        /// The access point a robot opens while it is being set up.
        /// </summary>
        public static string GetRobotWifi(string robotId)
        {
            return "3Dvision-" + robotId;
        }

        /// <summary>
        /// An open network has no password; a WPA key has 8 to 63 characters.
        /// </summary>
        public static bool ValidateHomeWifiPassword(string password)
        {
            return string.IsNullOrEmpty(password) || (password.Length >= 8 && password.Length <= 63);
        }

        private static readonly Dictionary<string, CancellationTokenSource> waiting = new Dictionary<string, CancellationTokenSource>();

        public static Task InvokeWithDelay(Action action, string key, int milliseconds)
        {
            return InvokeWithDelay(() => { action(); return Task.CompletedTask; }, key, milliseconds);
        }

        /// <summary>
        /// Runs the action once the delay has passed. A newer call with the same key replaces a
        /// call still waiting: that one ends without running, so a burst of changes is sent once.
        /// </summary>
        public static async Task InvokeWithDelay(Func<Task> action, string key, int milliseconds)
        {
            var cts = new CancellationTokenSource();
            lock (waiting)
            {
                if (waiting.TryGetValue(key, out var previous))
                {
                    previous.Cancel();
                }
                waiting[key] = cts;
            }
            try
            {
                await Task.Delay(milliseconds, cts.Token);
            }
            catch (TaskCanceledException)
            {
                return;
            }
            finally
            {
                lock (waiting)
                {
                    if (waiting.TryGetValue(key, out var current) && current == cts)
                    {
                        waiting.Remove(key);
                    }
                }
            }
            await action();
        }
    }
}
