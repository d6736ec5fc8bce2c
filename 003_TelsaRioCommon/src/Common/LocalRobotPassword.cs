/*
 * Stores a robot's local password together with the time it was set; SharedDataManager compares
 * these timestamps to keep only the newest password per robot.
 */
using System;
using System.Globalization;

namespace TelsaRio.Common.Common
{
    public class LocalRobotPassword
    {
        public string Password { get; set; }

        public DateTime PasswordTimestamp { get; set; }

        /// <summary>
        /// Leaves Password null and PasswordTimestamp at DateTime.MinValue.
        /// </summary>
        public LocalRobotPassword(){
        }
        
		public LocalRobotPassword(string password, DateTime passwordTimestamp)
        {
			Password = password;
			PasswordTimestamp = passwordTimestamp;
        }


		public override string ToString()
		{
			return "[LocalRobotPassword: Password=" + Password + ", PasswordTimestamp=" + PasswordTimestamp.ToString(CultureInfo.InvariantCulture) + "]";
		}
	}
}
