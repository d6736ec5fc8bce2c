using System;

namespace TelsaRio.Common.Common.Model {
    public abstract class RobotMember {

        public string RobotID { get; set; }
        public string RobotPassword { get; set; }
        // When the robot is not reachable via Cloud, the app needs to hold the password temporarily
        public string LocalRobotPassword { get; set; }
        /// <summary>
        /// Paired with LocalRobotPassword, presumably so the temporary password can be expired
        /// later.
        /// </summary>
        public DateTime LocalRobotPasswordTimestamp { get; set; }
        /// <summary>
        /// Two progress fields with different types; the code shown does not tie them to one
        /// another.
        /// </summary>
        public int? UpgradeProgress { get; set; }
        public double? UpdateProgress { get; set; }

        public bool? EcoMode { get; set; }
        public bool? Mute { get; set; }
        public string Language { get; set; }
    }
}
