/*
 * Holds the phone's direct session with a robot during the first onboarding phase.
 * ConnectToRobotPhase1 must run first: it opens the RobotClient, maps failure codes to localized
 * errors and fetches the robot's Wi-Fi list into networks. SetRobotName and ConfirmSetHomeWIFI
 * reuse that client. ConfirmSetHomeWIFI sends the home Wi-Fi credentials with the current cloud
 * host code, signals that Wi-Fi setup is done and terminates the client, so it must come last.
 * Dispose releases any client still open.
 */
using System;
using System.Threading.Tasks;
using TelsaRio.Common.Functionallity;
using System.Collections.Generic;

using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.RobotCommunications;
using TelsaRio.Common.Services;
using System.Net;
using Microsoft.AppCenter.Analytics;

namespace TelsaRio.Droid
{
    public class OnboardingPhase1Model : IDisposable
    {
        
        /// <summary>
        /// Null before ConnectToRobotPhase1 and after ConfirmSetHomeWIFI; the other methods use it
        /// without a null check.
        /// </summary>
        RobotClient robotClient;
		
		public string RobotName { get; private set; }

        public string RobotId { get; private set; }

		public string WifiName { get; private set; }

        /// <summary>
        /// Filled once by GetAvailableNetworksFromRobot, with each entry kept as a raw byte array.
        /// </summary>
        public List<byte[]> networks;

		public string WifiPassword { get; private set; }

        public async Task ConnectToRobotPhase1(string robotId, string ipaddr)
		{
            RobotId = robotId;
            // Parse throws on a malformed address before any connection attempt, after RobotId has
            // already been set.
            IPAddress ip = IPAddress.Parse(ipaddr);
            // Try to connect to robot
            robotClient = await RobotClient.Create(robotId, ip, true);
            if (robotClient.ResponseCode != RobotClient.Response.Ok)
            {
                if(robotClient.ResponseCode == RobotClient.Response.IncompatibleProtocolVersions)
                {
                    throw new LocalizedException("IncompatibleProtocolVersions");
                }
                if(robotClient.ResponseCode == RobotClient.Response.AuthenticationError)
                {
                    throw new LocalizedException("AuthenticationError");
                }
                throw new LocalizedException("ConnectToAPUnknownError");
            }


            await GetAvailableNetworksFromRobot();

        }

		public async Task SetRobotName(string robotName) 
		{
            
            var ob = OB.SetRobotNameRequest(robotName, 1);

            var reply = await robotClient.Send(ob);
            if (!reply)
            {
                throw new LocalizedException("LostConnectionToRobot");
            }


            // Updated only after the robot has acknowledged the name.
            RobotName = robotName;
            
        }

        async Task GetAvailableNetworksFromRobot()
        {
            // Skips the request when a list is already held, so a repeated connect reuses the
            // first list.
            if (networks == null)
            {
                BratazoBinary oB = await robotClient.SendWithCallback(OB.GetNetworksList(), OBMinor.NETWORKS_LIST);
                if (oB != null)
                {
                    OB.NetworksList(oB, out networks);
                    // An empty list counts as a failure, just like no reply.
                    if (networks.Count < 1)
                    {
                        throw new LocalizedException("NoNetworks");
                    }
                }
                else
                {
                    PlatformSpecific.Instance.RayGunClientSendInBackground(new Exception(), new List<string> { "Unknown error", "obNL == null" });
                    throw new LocalizedException("RobotNotResponding");


                }
            }

        }


        public async Task ConfirmSetHomeWIFI(string wifiName, string wifiPassword)
        {
            this.WifiName = wifiName;
            this.WifiPassword = wifiPassword;
                     

            // The name and password go to the robot as bytes, together with the code of the cloud
            // host currently in use.
            var ob = OB.SetHomeWIFIClearRequest(BratazoBinary.StringToBytes(this.WifiName), BratazoBinary.StringToBytes(this.WifiPassword), CloudConnection.CurrentHost.Code);
            var reply1 = await robotClient.SendWithCallback(ob, OBMinor.SET_HOME_WIFI_RESPONSE);
            if (reply1 == null)
            {
                throw new LocalizedException("EstablishContact_FailedToSendNetworkKey");
            }

            var ob2 = OB.HomeWifiSetupDone();
            var reply2 = await robotClient.Send(ob2);
            if (!reply2)
            {
                throw new LocalizedException("EstablishContact_FailedToSendNetworkKey");
            }

            await robotClient.Terminate();
            // Cleared after termination so Dispose does not act on a closed client.
            robotClient = null;
            
        }


        public void Dispose()
        {
            if (robotClient != null) robotClient.Dispose();
        }
    }

}
