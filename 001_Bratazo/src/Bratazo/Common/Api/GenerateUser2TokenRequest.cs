/*
 * Request carrying the email and password that IAccountBase requires, plus a robot identifier
 * string.
 */
using System;

using BratazoCloud.Common.Models.Account;

namespace Bratazo.Common.Api
{
    /// <summary>
    /// RobotId here is spelled differently from IIdentifyRobot's RobotID and is not part of that
    /// interface.
    /// </summary>
    public class GenerateUser2TokenRequest : IAccountBase
    {
        public String Email { set; get; }
        public String AccountPassword { set; get; }
        public String RobotId { set; get; }
    }
}
