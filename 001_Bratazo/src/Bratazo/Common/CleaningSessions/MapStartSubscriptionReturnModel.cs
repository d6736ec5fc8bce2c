/*
 * Result of starting a map subscription: a list of sessions, a timestamp and a maximum activity
 * count.
 */
using System;
using System.Collections.Generic;
using Bratazo.Common.CleaningSessions;

namespace Bratazo.Common.CleaningSessions
{
    public class MapStartSubscriptionReturnModel
    {
		public int MaxActivityCount { get; set; }
		
        public List<CleaningSession> Sessions { get; set; }

        public DateTime Timestamp { get; set; }
    }
}
