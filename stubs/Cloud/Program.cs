// Stand-in of the maker's cloud (a server that commands other machines), serving the REST calls and
// the websocket the app uses on 127.0.0.1:443, over in-memory accounts and the robots named on the
// command line, whose stand-ins it starts in the same process (stubs/Robot):
//   Cloud --cert CERT.pem --key KEY.pem [--data DIR]
//         [--robot ID:NAME:OWNER_EMAIL[:CAPABILITIES[:FIRMWARE]] | --robot ID:NAME:new] ...
//         [--firmware VERSION [--firmware-note TEXT] ...] [--push-category ID:NAME:DESCRIPTION] ...
//         [--developer EMAIL] ... [--wifi SSID] ...
// A robot with an owner belongs to that account once NewAccount has made it. CAPABILITIES names
// members of RobotCapabilities, comma-separated; FIRMWARE is the version it runs. --firmware offers
// that version, with its change notes, to every robot that runs an older one. A factory-new robot
// belongs to the account that onboards it; --wifi names a Wi-Fi network around the robots. With
// --data, the accounts and the robots' owners, names and local passwords are kept in
// DIR/cloud.json across restarts. A developer's account is told so by IsDeveloper.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Bratazo.Common.Api;
using Bratazo.Common.Api.CleanedArea;
using StandIn.Robot;
using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.Services;

namespace StandIn.Cloud
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string Arg(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();
            var robots = args.Select((a, i) => a == "--robot" ? args[i + 1].Split(':') : null).Where(r => r != null)
                .Select(r => new RobotState(r[0], r[1], r[2] == "new" ? null : r[2], r.ElementAtOrDefault(3), r.ElementAtOrDefault(4)));
            var accounts = new Accounts(robots, Arg("--data"));
            var notes = args.Select((a, i) => a == "--firmware-note" ? new ReleaseNote { Version = Arg("--firmware"), CategoryId = i, Description = args[i + 1] } : null).Where(n => n != null);
            RobotSettingsRoutes.Offer = Arg("--firmware") == null ? null : new Firmware { Version = Arg("--firmware"), ReleaseNotes = notes.ToList() };
            Developers.Emails.UnionWith(args.Select((a, i) => a == "--developer" ? args[i + 1] : null).Where(d => d != null));
            var setUpFor = CloudConnection.Hosts.Single(h => h.Description == CloudConnection.DefaultCloud).Code;
            foreach (var robot in accounts.Robots.Where(r => r.Registered))
            {
                robot.CloudHost = setUpFor;
                if (robot.LocalRobotPassword == null)
                {
                    robot.LocalRobotPassword = RandomNumberGenerator.GetInt32(100000000).ToString("D8");
                    robot.LocalRobotPasswordTimestamp = DateTime.UtcNow;
                }
            }
            RobotNetwork.Networks = args.Select((a, i) => a == "--wifi" ? args[i + 1] : null).Where(n => n != null).ToList();
            accounts.Save();
            RobotNetwork.Start(accounts.Robots);
            Cleaning.Start(accounts.Robots);
            RobotState.StartMaps(accounts.Robots);
            var certificate = X509Certificate2.CreateFromPemFile(Arg("--cert"), Arg("--key"));

            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, 443, o =>
            {
                o.Protocols = HttpProtocols.Http1;
                o.UseHttps(certificate);
            }));
            var app = builder.Build();
            app.UseWebSockets();
            Map(app, accounts, args);
            Console.WriteLine("cloud stand-in listening on 127.0.0.1:443 with " + accounts.Robots.Count + " robot(s)");
            app.Run();
        }

        /// <summary>The values of each "--name A:B:C" on the command line, split at the colons.</summary>
        private static IList<string[]> Args(string[] args, string name)
        {
            return args.Select((a, i) => a == name ? args[i + 1].Split(':') : null).Where(v => v != null).ToList();
        }

        private static void Map(WebApplication app, Accounts accounts, string[] args)
        {
            app.MapGet("/admin", () => "cloud stand-in");
            Developers.Map(app, accounts);

            app.MapPost("/api/v2/accounts/NewAccount", async context =>
            {
                var body = await Body(context);
                var account = new Account
                {
                    Email = S(body, "email"),
                    Password = S(body, "password"),
                    AcceptMail = B(body, "acceptMarketEmail") ?? false,
                    Language = S(body, "language"),
                    Locale = S(body, "locale"),
                    AcceptPrivacy2 = B(body, "acceptDataPrivacyV2") ?? false,
                };
                if (string.IsNullOrEmpty(account.Email) || string.IsNullOrEmpty(account.Password))
                {
                    Fail(context, 400, "None");
                }
                else if (!accounts.Add(account))
                {
                    Fail(context, 409, "Conflict");
                }
            });

            app.MapPost("/api/v1/accounts/ConnectToAccount", async context =>
            {
                var body = await Body(context);
                var account = accounts.SignIn(S(body, "email"), S(body, "password"));
                if (account == null)
                {
                    Fail(context, 401, "WrongEmailOrPassword");
                    return;
                }
                await Json(context, new BratazoDataAccountCommObject
                {
                    Email = account.Email,
                    AccountPassword = account.Password,
                    AccountData = Data(account),
                    RobotList = accounts.RobotsOf(account).Select(WithId).ToList(),
                });
            });

            app.MapPost("/api/v1/accounts/AccountData", async context =>
            {
                var body = await Body(context);
                var account = accounts.SignIn(S(body, "email"), S(body, "password"));
                if (account == null)
                {
                    Fail(context, 401, "WrongEmailOrPassword");
                    return;
                }
                account.AcceptPrivacy2 = B(body, "acceptDataPrivacyV2") ?? account.AcceptPrivacy2;
                account.AcceptMail = B(body, "acceptMarketEmail") ?? account.AcceptMail;
                accounts.Save();
                await Json(context, Data(account));
            });

            app.MapPost("/api/v1/accounts/IsDeveloper", async context =>
            {
                var body = await Body(context);
                if (accounts.SignIn(S(body, "email"), S(body, "password")) == null)
                {
                    Fail(context, 401, "WrongEmailOrPassword");
                    return;
                }
                await Json(context, Developers.Emails.Contains(S(body, "email")));
            });

            app.MapPost("/api/v1/accounts/ChangePassword", async context =>
            {
                var body = await Body(context);
                var account = accounts.SignIn(S(body, "email"), S(body, "password"));
                if (account == null)
                {
                    Fail(context, 401, "WrongPassword");
                    return;
                }
                account.Password = S(body, "newPassword");
                accounts.Save();
            });

            app.MapPost("/api/v1/accounts/ResetPassword", async context =>
            {
                var body = await Body(context);
                if (accounts.Find(S(body, "email")) == null)
                {
                    Fail(context, 403, "NoCloudAccountByThatEmail");
                }
            });

            app.MapPost("/api/v1/security/GetCertificate", async context =>
            {
                var robot = accounts.Robot(S(await Body(context), "robotId"));
                if (robot == null)
                {
                    Fail(context, 404, "None");
                    return;
                }
                await Json(context, new CertificateData { RobotID = robot.Id, SHA1Thumbprint = robot.Thumbprint });
            });

            Maps.Map(app, accounts);
            Push.Map(app, accounts, Args(args, "--push-category"));
            Sessions.Map(app, accounts);

            app.Map("/api/v1/websocket/AppUser", async context =>
            {
                var robot = Owned(accounts, context.Request.Headers["Email"], context.Request.Headers["AccountPassword"], context.Request.Headers["RobotId"]);
                if (robot == null || !context.WebSockets.IsWebSocketRequest)
                {
                    context.Response.StatusCode = robot == null ? 401 : 400;
                    return;
                }
                await new AppSocket(await context.WebSockets.AcceptWebSocketAsync(), robot).Run();
            });

            Onboarding.Map(app, accounts);
            RobotSettingsRoutes.Map(app, accounts);
        }

        /// <summary>The robot when the account signs in and owns it, else null.</summary>
        public static RobotState Owned(Accounts accounts, string email, string password, string robotId)
        {
            var account = accounts.SignIn(email, password);
            return account == null ? null : accounts.RobotsOf(account).FirstOrDefault(r => r.Id == robotId);
        }

        public static AppUpdateResponseWithID WithId(RobotState robot)
        {
            var state = JObject.FromObject(robot.Snapshot()).ToObject<AppUpdateResponseWithID>();
            state.RobotID = robot.Id;
            return state;
        }

        private static AccountDataResponse Data(Account account)
        {
            return new AccountDataResponse
            {
                Language = account.Language,
                Locale = account.Locale,
                AcceptPrivacyNoticeV1 = true,
                AcceptPrivacyNoticeV2 = account.AcceptPrivacy2,
                AcceptAdvertisingMail = account.AcceptMail,
            };
        }

        public static async Task<JObject> Body(HttpContext context)
        {
            var text = await new StreamReader(context.Request.Body).ReadToEndAsync();
            return string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
        }

        public static string S(JObject body, string name) => (string)body.GetValue(name, StringComparison.OrdinalIgnoreCase);

        public static bool? B(JObject body, string name) => (bool?)body.GetValue(name, StringComparison.OrdinalIgnoreCase);

        public static async Task Json(HttpContext context, object value)
        {
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(JsonConvert.SerializeObject(value));
        }

        /// <summary>The app reads a refusal's reason phrase as a GMessage name.</summary>
        public static void Fail(HttpContext context, int status, string reason)
        {
            context.Response.StatusCode = status;
            context.Features.Get<IHttpResponseFeature>().ReasonPhrase = reason;
        }
    }
}
