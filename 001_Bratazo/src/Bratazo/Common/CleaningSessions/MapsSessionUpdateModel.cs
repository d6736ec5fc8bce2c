/*
 * Timestamped batch of cleaning sessions, shaped like the subscription result but without its
 * MaxActivityCount.
 */
using System;
using System.Collections.Generic;

namespace Bratazo.Common.CleaningSessions
{
	public class MapsSessionUpdateModel
    {
		public DateTime Timestamp { get; set; }
		public List<CleaningSession> Sessions { get; set; }
	}
}
