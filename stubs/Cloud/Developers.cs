// Stand-in of the maker's cloud (a server that commands other machines): what a developer account
// reaches. The accounts named with --developer on the command line are developers; the network
// test of the app asks REST AppUpdate for a robot's state and the web's front page at
// www.google.com, which the loopback maps to this server.
using System;
using System.Collections.Generic;
using BratazoCloud.Common.Models.Robot;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace StandIn.Cloud
{
    public static class Developers
    {
        /// <summary>The emails given with --developer.</summary>
        public static readonly HashSet<string> Emails = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public static void Map(WebApplication app, Accounts accounts)
        {
            app.MapGet("/", () => "search stand-in").RequireHost("www.google.com");

            // The REST twin of the websocket's AppUpdate: the commands it carries go to the robot,
            // and the answer is the robot's whole state.
            app.MapPost("/api/v1/robots/AppUpdate", async context =>
            {
                var body = await Program.Body(context);
                var robot = Program.Owned(accounts, Program.S(body, "Email"), Program.S(body, "AccountPassword"), Program.S(body, "RobotID"));
                if (robot == null)
                {
                    Program.Fail(context, 401, "WrongEmailOrPassword");
                    return;
                }
                AppSocket.Apply(robot, body.ToObject<AppUpdateRequest>());
                await Program.Json(context, Program.WithId(robot));
            });
        }
    }
}
