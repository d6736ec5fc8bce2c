/*
 * Tests the app's link to the cloud: the AppUser websocket, what is logged for a robot ID request,
 * and what happens when the cloud refuses the stored credentials. The robots and their owner
 * accounts come from the test script named in the comments.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Bratazo.WebSocketClient.Client;
using BratazoCloud.Common.Models.Robot;
using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.Functionallity;
using TelsaRio.Common.Services;
using StandIn;
using TelsaRio.Droid;
using Xunit;

namespace TelsaRio.Tests
{
    [Collection("phone")]
    public class CloudSocketTests
    {
        /// <summary>Robot T3 belongs to cloud@example.com in the test script.</summary>
        [Fact]
        public async Task AppUpdateCommandComesBackAsTheRobotsStateAndItsEvent()
        {
            await Phone.Run(() => Cloud.NewAccount("cloud@example.com", "secret123", false, "en", "en-GB", true));
            var url = "wss://" + CloudConnection.BaseUrlHost + "/api/v1/websocket/AppUser";
            using (var client = new RobotCloudClient(url, Cloud.Account.Email, Cloud.Account.Password, "T3"))
            {
                // TrySetResult keeps only the first pushed update; a later push does not throw.
                var pushed = new TaskCompletionSource<AppUpdateResponse>();
                client.OnAppUpdateEvent += (sender, update) => pushed.TrySetResult(update);
                var running = client.Run();

                // From Charging, Play moves the robot to Cleaning. That status change is also
                // pushed to the socket as a partial update.
                var state = await client.AppUpdateAsync(new AppUpdateRequest { CleaningCommand = (int)CleaningCommand.Play });

                Assert.Equal("Attic", state.RobotName);
                Assert.Equal((int)RobotStatus.Cleaning, state.RobotStatus);
                // Waits at most 5000 for the push, so a missing event fails the test instead of
                // hanging it.
                Assert.Same(pushed.Task, await Task.WhenAny(pushed.Task, Task.Delay(5000)));
                Assert.Equal((int)RobotStatus.Cleaning, (await pushed.Task).RobotStatus);
            }
        }

        [Fact]
        public async Task RobotIdRequestLeavesTheRobotsPasswordOutOfTheLog()
        {
            var log = new StringWriter();
            var console = Console.Out;
            // The writer is synchronized because any thread may write to the console while it is
            // captured.
            Console.SetOut(TextWriter.Synchronized(log));
            try
            {
                await Phone.Run(() => new CloudConnection().GenerateRandomRobotID("T1", "robot-secret-1"));
            }
            finally
            {
                // Restored in finally so a failing call does not leave later tests writing into
                // this buffer.
                Console.SetOut(console);
            }
            Assert.Contains("GenerateRandomRobotID", log.ToString());
            Assert.DoesNotContain("robot-secret-1", log.ToString());
        }

        /// <summary>Robot T5 belongs to gone@example.com in the test script.</summary>
        [Fact]
        public async Task RefusedCloudLinkSendsTheDashboardBackToSignIn()
        {
            await Phone.Run(SharedDataManager.LogoutAsync);
            await Phone.Run(() => Cloud.NewAccount("gone@example.com", "secret123", false, "en", "en-GB", true));
            var robot = (await Phone.Run(Cloud.Account.GetRobots)).Single();
            // Another phone changes the password, so this one's credentials no longer hold.
            var changed = await Cloud.Client.PostAsync("/api/v1/accounts/ChangePassword", Cloud.ToJSON(new
            {
                email = "gone@example.com",
                password = "secret123".SimpleHashPassword(),
                newPassword = "another1".SimpleHashPassword(),
            }));
            // Only the stored credentials are stale now; the robot itself is unchanged.
            Assert.True(changed.IsSuccessStatusCode);

            Phone.Run(() => RobotManager.Instance.ConnectToRobot(robot.RobotID, robot));
            Phone.Launch();

            // The refused link must end on the sign-in screen rather than leave the dashboard
            // open.
            Assert.True(Phone.WaitFor(() => Phone.Top is CreateSignInActivity));
        }
    }
}
