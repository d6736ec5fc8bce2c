/*
 * Holds one lazily created, process-wide instance that carries the selected robot, its client and
 * two byte-array network values. The Obsolete attribute makes the compiler warn wherever this
 * class is referenced.
 */
using System;
using TelsaRio.Common.RobotCommunications;

namespace TelsaRio.Droid
{
    [Obsolete("Should not be used any more")]
    internal class SharedInformation
    {
        private static SharedInformation instance;

        public static SharedInformation Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SharedInformation();
                }
                return instance;
            }
        }

        public AvailableRobot Robot { get; set; }
        public RobotClient RobotClient { get; set; }
        public byte[] WifiNetwork { get; set; }
        public byte[] NetworkKey { get; set; }
    }
}
