/*
 * Checks that SafeLoop keeps running its async action. An exception thrown on the first pass must
 * not end the loop. After Run has been called twice, Stop must still complete once the running
 * pass finishes, and no pass may start after that.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TelsaRio.Common.Functionallity;
using Xunit;

namespace TelsaRio.Tests
{
    public class SafeLoopTests
    {
        [Fact]
        public async Task ActionThatThrowsIsRunAgain()
        {
            var runs = 0;
            var loop = new SafeLoop(stop =>
            {
                // Interlocked keeps the count correct if passes run on different threads.
                if (Interlocked.Increment(ref runs) == 1)
                {
                    throw new InvalidOperationException("first pass fails");
                }
                return Task.CompletedTask;
            }, 10);

            loop.Run();
            await Task.Delay(500);
            await loop.Stop();

            Assert.True(runs > 1);
        }

        [Fact]
        public async Task StopAfterASecondRunEndsTheLoop()
        {
            var release = new TaskCompletionSource<object>();
            var runs = 0;
            var loop = new SafeLoop(async stop =>
            {
                Interlocked.Increment(ref runs);
                // Each pass waits for release, so Stop is called while a pass is still running.
                await release.Task;
            }, 10);

            loop.Run();
            loop.Run();
            var stopped = loop.Stop();
            release.SetResult(null);

            Assert.Same(stopped, await Task.WhenAny(stopped, Task.Delay(5000)));
            // Two counts taken 200 ms apart must match, which shows that no pass started after
            // Stop completed.
            var after = runs;
            await Task.Delay(200);
            Assert.Equal(after, runs);
        }
    }
}
