// Stand-in of the maker's cloud (a server that commands other machines): onboarding. It hands out
// cookies for a robot to sign, and registers a robot to an account once the robot's signature of
// such a cookie checks out against the certificate whose thumbprint the robot has.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;
using StandIn.Robot;
using TelsaRio.Common.Common.Model;

namespace StandIn.Cloud
{
    public static class Onboarding
    {
        /// <summary>Cookies handed out and not yet used.</summary>
        private static readonly HashSet<string> cookies = new HashSet<string>();

        public static void Map(WebApplication app, Accounts accounts)
        {
            app.MapPost("/api/v1/security/generatecookie", async context =>
            {
                var cookie = RandomNumberGenerator.GetString("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789", 16);
                lock (cookies)
                {
                    cookies.Add(cookie);
                }
                await Program.Json(context, new GenerateCookieResponse { Cookie = cookie });
            });

            app.MapPost("/api/v1/accounts/AddRobotToExistingAccountWithCookie", async context =>
            {
                var body = await Program.Body(context);
                var account = accounts.SignIn(Program.S(body, "Email"), Program.S(body, "AccountPassword"));
                var robot = accounts.Robot(Program.S(body, "RobotID"));
                if (account == null || robot == null)
                {
                    Program.Fail(context, account == null ? 401 : 404, account == null ? "WrongEmailOrPassword" : "None");
                    return;
                }
                bool issued;
                lock (cookies)
                {
                    issued = cookies.Remove(Program.S(body, "OriginalCookie") ?? "");
                }
                if (!issued || !SignedBy(robot, body))
                {
                    Program.Fail(context, 400, "CookieErrorTryAgain");
                    return;
                }
                robot.SetName(Program.S(body, "RobotName"));
                robot.LocalRobotPassword = Program.S(body, "LocalRobotPassword");
                robot.LocalRobotPasswordTimestamp = DateTime.UtcNow;
                accounts.Register(robot, account);
            });
        }

        /// <summary>Whether the signed cookie was signed with the key of the robot's own certificate.</summary>
        private static bool SignedBy(RobotState robot, JObject body)
        {
            try
            {
                using (var certificate = X509CertificateLoader.LoadCertificate(Convert.FromBase64String(Program.S(body, "CertificateRawDataBase64"))))
                using (var rsa = certificate.GetRSAPublicKey())
                {
                    return certificate.Thumbprint == robot.Thumbprint
                        && rsa.VerifyData(Encoding.UTF8.GetBytes(Program.S(body, "OriginalCookie")), Convert.FromBase64String(Program.S(body, "SignedCookieBase64")), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                }
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException || e is ArgumentNullException)
            {
                return false;
            }
        }
    }
}
