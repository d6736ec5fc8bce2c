/*
 * Start time, count and last-update values for starting a map subscription, each of which may be
 * left null.
 */
using System;
using Bratazo.Common.CleaningSessions;

namespace Bratazo.Common.CleaningSessions
{
    public class MapStartSubscriptionRequestModel
    {
        public DateTime? StartingAt { get; set; }
        public int? Count { get; set; }
        public DateTime? LastUpdate { get; set; }
    }
}
