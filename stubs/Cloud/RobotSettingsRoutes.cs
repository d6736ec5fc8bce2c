// Stand-in of the maker's cloud (a server that commands other machines): the calls of the app's
// robot settings: the voice languages a robot offers, the firmware the cloud offers it (the one
// --firmware names, when the robot runs an older one) and the firmware update, which the robot runs.
using System;
using Bratazo.Common.Api;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using StandIn.Robot;

namespace StandIn.Cloud
{
    public static class RobotSettingsRoutes
    {
        /// <summary>The firmware on offer, with its change notes; null when none is.</summary>
        public static Firmware Offer { get; set; }

        public static void Map(WebApplication app, Accounts accounts)
        {
            app.MapPost("/api/v1/robots/AvailableLanguages", async context =>
            {
                var body = await Program.Body(context);
                var robot = Program.Owned(accounts, Program.S(body, "email"), Program.S(body, "password"), Program.S(body, "robotId"));
                if (robot == null)
                {
                    Program.Fail(context, 401, "WrongEmailOrPassword");
                    return;
                }
                await Program.Json(context, robot.Languages);
            });

            app.MapPost("/api/v2/robots/IsFirmwareUpdateAvailable", async context =>
            {
                var body = await Program.Body(context);
                var robot = Program.Owned(accounts, Program.S(body, "Email"), Program.S(body, "AccountPassword"), Program.S(body, "RobotID"));
                if (robot == null)
                {
                    Program.Fail(context, 401, "WrongEmailOrPassword");
                    return;
                }
                await Program.Json(context, new IsFirmwareUpdateAvailable2Response { CompatibleFirmware = Newer(robot) });
            });

            app.MapPost("/api/v1/robots/UpdateFirmware", async context =>
            {
                var body = await Program.Body(context);
                var robot = Program.Owned(accounts, Program.S(body, "email"), Program.S(body, "accountPassword"), Program.S(body, "robotId"));
                if (robot == null)
                {
                    Program.Fail(context, 401, "WrongEmailOrPassword");
                    return;
                }
                var offer = Newer(robot);
                if (offer == null)
                {
                    Program.Fail(context, 404, "None");
                    return;
                }
                _ = robot.UpdateFirmware(offer.Version);
            });
        }

        /// <summary>The firmware on offer when it is newer than the one the robot runs, else null.</summary>
        private static Firmware Newer(RobotState robot)
        {
            return Offer != null && Version.Parse(Offer.Version) > Version.Parse(robot.FirmwareVersion) ? Offer : null;
        }
    }
}
