/*
 * Describes a robot seen on the network and checks whether a local password works with it.
 * TestConnection stores the password in the shared data, opens a client to the robot's address,
 * and keeps the password only if the client reports Ok. A robot not reachable over Wi-Fi skips the
 * check.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.Functionallity;

namespace TelsaRio.Common.RobotCommunications
{
    public class AvailableRobot : INetworkRobot
    {
        public string RobotID { get; set; }
        public string RobotName { get; set; }
        public IPAddress IPAdress { get; set; }
        public bool AvailableOnCloud { get; set; }
        public bool AvailableOnWifi { get; set; }
        public uint GAR { get; set; }

        public bool SetupEnabled 
        { get => GAR == OB.GAR.SETUP || GAR == OB.GAR.SETUP_PHASE2; }


        public async Task<RobotClient.Response> TestConnection(string localRobotPassword)
        {
            if (!AvailableOnWifi)
            {
                return RobotClient.Response.Ok;
            }

            // The old value is kept so it can be written back if the new password is rejected; the
            // new one is stored before the client is created.
            var temp = SharedDataManager.Instance.GetLocalRobotPassword(RobotID);
            SharedDataManager.Instance.SetLocalRobotPassword(RobotID, localRobotPassword);

            // The last argument is true only for OB.GAR.SETUP, not for SETUP_PHASE2.
            using (RobotClient client = await RobotClient.Create(RobotID, IPAdress, this.GAR == OB.GAR.SETUP))
            {
                RobotClient.Response ret = client.ResponseCode;
                if (ret != RobotClient.Response.Ok)
                {
                    SharedDataManager.Instance.SetLocalRobotPassword(RobotID, temp);
                }

                await client.Terminate();
                return ret;
            }
        }

        public DateTime LastMessage { get; set; }
    }
}
