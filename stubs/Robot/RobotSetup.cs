// Stand-in of the robot (a device that cannot be had here): its setup, as the app onboards a
// factory-new robot. Phase 1, on the robot's own access point: the app sets the local password and
// the time zone, reads the Wi-Fi networks around the robot, names it and hands it the home network,
// its key and the cloud host. Phase 2, on the home network: the app signs in with that local
// password, has the robot sign a cookie of the cloud with its certificate's key and gives it its
// cloud password; then the setup is complete. Discovery reports each phase.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.RobotCommunications;
using TelsaRio.Common.Services;

namespace StandIn.Robot
{
    public partial class RobotState
    {
        private uint? setupState;

        /// <summary>
        /// What discovery reports: OB.GAR.SETUP while factory-new, SETUP_PHASE2 once it has its
        /// home network, NORMAl once set up or when it belongs to an account from the start.
        /// </summary>
        public uint SetupState
        {
            get => setupState ?? (Registered ? OB.GAR.NORMAl : OB.GAR.SETUP);
            set => setupState = value;
        }

        /// <summary>The home network it joins, and its key.</summary>
        public string HomeWifi { get; set; }
        public string NetworkKey { get; set; }
        /// <summary>The password it talks to the cloud with.</summary>
        public string CloudPassword { get; set; }
    }

    public partial class RobotNetwork
    {
        /// <summary>The Wi-Fi networks around the robots, as the command line names them.</summary>
        public static List<string> Networks { get; set; } = new List<string>();

        private partial class Session
        {
            /// <summary>Answers a setup message in the phase it belongs to; false for any other frame.</summary>
            private async Task<bool> HandleSetup(BratazoBinary frame)
            {
                var phase1 = Robot.SetupState == OB.GAR.SETUP;
                var phase2 = Robot.SetupState == OB.GAR.SETUP_PHASE2 && signedIn;
                switch (frame.header.minor)
                {
                    case OBMinor.SET_LOCAL_ROBOT_PASSWORD_REQUEST when phase1:
                        OB.SetLocalRobotPasswordRequest(frame, out string password);
                        Robot.LocalRobotPassword = password;
                        Robot.LocalRobotPasswordTimestamp = DateTime.UtcNow;
                        await Send(OB.SetLocalRobotPasswordResponse());
                        return true;
                    case OBMinor.SET_TIME_ZONE when phase1:
                        await Send(Answer(OBMinor.SET_TIME_ZONE_RESPONSE, true));
                        return true;
                    case OBMinor.GET_NETWORKS_LIST when phase1:
                        await Send(OB.NetworksList(Networks.Select(BratazoBinary.StringToBytes).ToList()));
                        return true;
                    case OBMinor.SET_ROBOT_NAME_REQUEST when phase1:
                        OB.SetRobotNameRequest(frame, out string name, out _);
                        Robot.SetName(name);
                        return true;
                    case OBMinor.SET_HOME_WIFI_CLEAR_REQUEST when phase1:
                        OB.SetHomeWIFIClearRequest(frame, out byte[] ssid, out byte[] key);
                        Robot.HomeWifi = BratazoBinary.BytesToString(ssid);
                        Robot.NetworkKey = BratazoBinary.BytesToString(key);
                        Robot.CloudHost = frame.header.user1;
                        await Send(OB.SetHomeWIFIClearResponse());
                        return true;
                    case OBMinor.HOME_WIFI_SETUP_DONE when phase1 && Robot.HomeWifi != null:
                        Robot.SetupState = OB.GAR.SETUP_PHASE2;
                        return true;
                    case OBMinor.COOKIE_SIGN_REQUEST when phase2:
                        OB.SignCookieRequest(frame, out string cookie);
                        using (var rsa = network.certificate.GetRSAPrivateKey())
                        {
                            await Send(OB.SignCookieResponse(rsa.SignData(Encoding.UTF8.GetBytes(cookie), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)));
                        }
                        return true;
                    case OBMinor.SET_ROBOT_CLOUDPASSWORD_CLEAR_REQUEST when phase2:
                        OB.SetRobotCloudPasswordClearRequest(frame, out string cloudPassword);
                        Robot.CloudPassword = cloudPassword;
                        await Send(OB.SetRobotPasswordResponse());
                        return true;
                    case OBMinor.COMPLETE_SETUP_DONE when phase2 && Robot.CloudPassword != null:
                        Robot.SetupState = OB.GAR.NORMAl;
                        return true;
                }
                return false;
            }
        }
    }
}
