/*
 * Carries one cleaning session's identity, action and zone data. The three-argument constructor
 * also sets LastUpdate, which is not declared here and so comes from the base type.
 */
using System;
using System.Collections.Generic;

namespace Bratazo.Common.CleaningSessions
{
	public class CleaningSession : CleaningSessionData
	{
		public CleaningSession()
		{
		}

		public CleaningSession(string id, CleaningSessionAction action, DateTime lastUpdate)
		{
			Id = id;
			Action = action;
			LastUpdate = lastUpdate;
		}

		public string Id { get; set; }
		public CleaningSessionAction Action { get; set; }

		public List<CleaningSessionZoneStatus> ZoneStatus { get; set; }
		public List<CleaningSessionZone> Zones { get; set; }
	}
}
