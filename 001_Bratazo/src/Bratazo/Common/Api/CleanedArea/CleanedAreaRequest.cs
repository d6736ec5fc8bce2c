/*
 * Request naming one robot and the account credentials, plus the Next, Previous and Limit paging
 * fields.
 */
using BratazoCloud.Common.Models.Account;
using BratazoCloud.Common.Models.Robot;
using System;

namespace Bratazo.Common.Api.CleanedArea
{
    public class CleanedAreaRequest : IIdentifyRobot, IAccountWithRobotID
    {
        /// <summary>
        /// Next and Previous are plain strings with the same type as the Item Ids that
        /// CleanedAreaResponse exposes as its Next and Previous.
        /// </summary>
        public string Next { set; get; }
        public string Previous { set; get; }
        public int Limit { set; get; }
        public String RobotID { set; get; }
        public String Email { set; get; }
        public String AccountPassword { set; get; }
    }
}
