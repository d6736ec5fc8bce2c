/*
 * Identifies a robot reachable on the network by its ID and IP address.
 */
using System;
using System.Net;

namespace TelsaRio.Common.RobotCommunications
{
    public interface INetworkRobot
    {
        String RobotID { get; set; }

        IPAddress IPAdress { get; set; }
    }
}
