/*
 * Plain data shapes for a session's zones: each zone has an outline of map points, and each status
 * entry pairs a zone Id with a number.
 */
using Bratazo.Common.InteractiveMaps;
using System;
using System.Collections.Generic;

namespace Bratazo.Common.CleaningSessions
{
  public class CleaningSessionZone
  {
    public string Id { get; set; }
    public string Name { get; set; }
    public int Type { get; set; }
    public List<MapPoint> Vertices { get; set; }
  }

  public class CleaningSessionZoneStatus
  {
    public string Id { get; set; }
    public int Status { get; set; }
  }
}
