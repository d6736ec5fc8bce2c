/*
 * Data shapes for stored maps, named zone programs and schedules. InteractiveMap and
 * InteractiveMapDetailed extend PersistentMap step by step, with the detailed form adding image
 * data. Schedules and custom plays refer to a map by its Id and to zones by their Ids.
 */
using Bratazo.Common.CleaningSessions;
using Bratazo.Common.Math2d;
using System;
using System.Collections.Generic;

namespace Bratazo.Common.InteractiveMaps
{
  public class PersistentMapImageInfo
  {
    public Matrix2d? WorldToImage { get; set; }
    /// <summary>
    /// Without a WorldToImage matrix the identity is used, so the pose is combined with no
    /// transform at all.
    /// </summary>
    public Pose ChargerPoseImageCoordinates { get { return ChargerPose * (WorldToImage ?? Matrix2d.Identity); } }
    /// <summary>
    /// Maps image point (0,0) back to world space through the inverse. Matrix2d.Inverse returns
    /// identity for a near-singular matrix, and then this corner is simply (0,0).
    /// </summary>
    public Vector2d WorldTopLeft { get { return new Vector2d(0, 0) * (WorldToImage ?? Matrix2d.Identity).Inverse(); } }
    /// <summary>
    /// Same as WorldTopLeft, but for image point (1,1). With no matrix the result is (1,1).
    /// </summary>
    public Vector2d WorldBottomRight { get { return new Vector2d(1, 1) * (WorldToImage ?? Matrix2d.Identity).Inverse(); } }
    public int? PngWidth { get; set; }
    public int? PngHeight { get; set; }
    public bool? IsChargerPoseReliable { get; set; }
    public Pose ChargerPose { get; set; }
    public int SequenceNumber { get; set; }
  }

  public class PersistentMap
  {
    public string Id { get; set; }
    public bool Keep { get; set; }
    public int SequenceNumber { get; set; }
    public DateTime Timestamp { get; set; }
    public bool Freeze { get; set; }
  }

  public class InteractiveMap : PersistentMap
  {
    public List<Zone> Zones { get; set; }
    public List<Program> Programs { get; set; }
    public string Name { get; set; }
    public float Rotation { get; set; }
    /// <summary>
    /// These are public fields, not properties, unlike every other member of this class.
    /// </summary>
    public float posX, posY, scaleFactor;
    public string InteractiveId { get; set; }
    public DateTime? InteractiveTimeStamp { get; set; }
    public string InteractiveAuthor { get; set; }
  }

  public class InteractiveMapDetailed : InteractiveMap
  {
    public PersistentMapImageInfo ImageInfo { get; set; }
    public byte[] PngImage { get; set; }
  }


  public class Step
  {
    public string ZoneId { get; set; }
  }

  public class Program
  {
    public string Id { get; set; }
    public string Name { get; set; }
    public List<Step> Steps { get; set; }

    /// <summary>
    /// Each new program gets a fresh GUID Id, no steps and an empty name.
    /// </summary>
    public Program()
    {
      Id = Guid.NewGuid().ToString();
      Steps = new List<Step>();
      Name = string.Empty;
    }

    /// <summary>
    /// Copies each Step into a new list, so later edits to either program's steps don't touch the
    /// other. The Id is kept, not regenerated.
    /// </summary>
    public Program(Program program)
    {
      Id = program.Id;
      Name = program.Name;
      Steps = new List<Step>();
      program.Steps.ForEach(s => Steps.Add(new Step { ZoneId = s.ZoneId }));
    }



  }


  public class ScheduleV2
  {
    /// <summary>
    /// A new schedule starts enabled.
    /// </summary>
    public bool Enabled { get; set; } = true;
    public List<ScheduleV2Entry> Entries { get; set; }

  }

  public class ScheduleV2Entry
  {
    public string Id { get; set; }
    public bool Enabled { get; set; }
    /// <summary>
    /// New entries default to 9:00.
    /// </summary>
    public int Hour { get; set; } = 9;
    public int Minute { get; set; }
    /// <summary>
    /// Holds one flag per weekday, all false by default.
    /// </summary>
    public bool[] WeekDays { get; set; } = new bool[7];
    public ScheduleV2Repeat Repeat { get; set; }
    public string PersistentMapId { get; set; }
    public List<string> GoZoneIds { get; set; }
    public List<int> PowerModes { get; set; }
  }

  public class CustomPlay
  {
    public string PersistentMapId { get; set; }
    public List<string> ZoneIds { get; set; }
    public List<int> PowerModes { get; set; }
  }
}
