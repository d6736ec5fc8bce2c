/*
 * Request and response shapes for app-driven robot updates, along with a weekly schedule.
 * RobotScheduleObject holds exactly seven Day objects, indexed 0 for Monday through 6 for Sunday.
 * They can be reached by index, by day-named properties or by flat per-day fields. It takes part
 * in ISerializable with keys built from the day names, and Equals and GetHashCode compare only
 * each day's Enabled, Hour and Minute. Day raises PropertyChanged only when a value actually
 * changes.
 */
using System;
using System.Collections.Generic;
using Bratazo.Common.Api;
using Bratazo.Common.InteractiveMaps;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Linq;

namespace BratazoCloud.Common.Models.Robot
{
  public static class IAppUpdateRequestHelper
  {
    /// <summary>
    /// True as soon as any of these eight members is set. Members outside the list, such as
    /// credentials, don't count.
    /// </summary>
    public static bool HasCommands(this IAppUpdateRequestBare request) =>
      request.Schedule != null ||
      request.CleaningCommand.HasValue ||
      request.UpdateFirmware.HasValue ||
      request.AcknowledgeMessages != null ||
      request.RobotName != null ||
      request.EcoMode.HasValue ||
      request.Mute.HasValue ||
      request.Language != null;
  }

  public class AppUpdateRequest : IAppUpdateRequest
  {
    public RobotScheduleObject Schedule { get; set; }
    public int? CleaningCommand { get; set; }
    public bool? UpdateFirmware { get; set; }
    public List<int> AcknowledgeMessages { get; set; }
    public string RobotName { get; set; }
    public bool? EcoMode { get; set; }
    public bool? Mute { get; set; }
    public string Language { get; set; }
    public string Email { get; set; }
    public string AccountPassword { get; set; }
    public string RobotID { get; set; }
    public int? PowerMode { get; set; }
    public ScheduleV2 ScheduleV2 { get; set; }
    public CustomPlay CustomPlay { get; set; }
  }

  public class AppUpdateResponse : IAppUpdateResponse
  {
    public bool? Connected { get; set; }
    public string FirmwareVersion { get; set; }
    public RobotScheduleObject Schedule { get; set; }
    public int? CleaningCommand { get; set; }
    public int? RobotStatus { get; set; }
    public int? BatteryStatus { get; set; }
    public bool? UpdateFirmware { get; set; }
    public MessageList MessageList { get; set; }
    public List<int> AcknowledgeMessages { get; set; }
    public string RobotName { get; set; }
    public string LocalRobotPassword { get; set; }
    public DateTime? LocalRobotPasswordTimestamp { get; set; }

    public int? UpgradeProgress { get; set; }
    public double? UpdateProgress { get; set; }
    public bool? EcoMode { get; set; }
    public bool? Mute { get; set; }
    public string Language { get; set; }
    public bool? CleanedAreasAvaiable { get; set; }
    public List<PersistentMap> PersistentMaps { get; set; }
    public int? NumberOfMapSlots { get; set; }
    public ScheduleV2 ScheduleV2 { get; set; }
    public int? PowerMode { get; set; }
    public RobotCapabilitiesEx RobotCapabilities { get; set; }
  }

  public class MessageList
  {
    public List<Message> Messages { get; set; }

    public class Message
    {
      public int ID { get; set; }
      public long Timestamp { get; set; }
      public int Type { get; set; }
      public int UserErrorID { get; set; }
      public int InternalErrorID { get; set; }
      public string Text { get; set; }

      public override string ToString()
      {
        // For example, UserErrorID 12 and InternalErrorID 345 give "E:12 (345)".
        return $"E:{UserErrorID} ({InternalErrorID})";
      }
    }
  }


  [Serializable]
  public class RobotScheduleObject : IEquatable<RobotScheduleObject>, ISerializable
  {
    /// <summary>
    /// The field is readonly, so the array can't be replaced, but its Day objects are shared and
    /// can be changed in place.
    /// </summary>
    public readonly Day[] Days = new Day[7];

    public RobotScheduleObject()
    {
      // Fills every slot, so indexers and day properties never return null after construction.
      for (int i = 0; i < 7; i++)
      {
        Days[i] = new Day();
      }
    }

    /// <summary>
    /// Any index outside 0..6 throws IndexOutOfRangeException.
    /// </summary>
    public Day this[int index] { get { return Days[index]; } }

    public Day Monday { get { return Days[0]; } }
    public Day Tuesday { get { return Days[1]; } }
    public Day Wednesday { get { return Days[2]; } }
    public Day Thursday { get { return Days[3]; } }
    public Day Friday { get { return Days[4]; } }
    public Day Saturday { get { return Days[5]; } }
    public Day Sunday { get { return Days[6]; } }


    /// <summary>
    /// True only when all seven days pass Day.IsValid.
    /// </summary>
    public bool IsValid { get { return Days.ToList().All(d => d.IsValid); } }


    public bool Equals(RobotScheduleObject other)
    {
      if (other == null)
        return false;
      // Compares days pairwise by index, so the same settings on different weekdays don't match.
      for (int i = 0; i < 7; i++)
      {
        if (!Days[i].Equals(other.Days[i]))
          return false;
      }
      return true;
    }

    public override int GetHashCode()
    {
      int hash = 0;

      // Folds every day's Enabled first, then every Hour, then every Minute, with multiply-by-397
      // and XOR. These are the same fields Equals compares, so equal schedules hash equally.
      Days.ToList().ForEach(d => hash = hash * 397 ^ d.Enabled.GetHashCode());
      Days.ToList().ForEach(d => hash = hash * 397 ^ d.Hour.GetHashCode());
      Days.ToList().ForEach(d => hash = hash * 397 ^ d.Minute.GetHashCode());

      return hash;
    }

    /// <summary>
    /// Key prefixes in the same order as Days, producing keys such as "MondayHour".
    /// </summary>
    private static readonly string[] prefix = { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday" };

    #region Persistence (SerializationInfo)

    public RobotScheduleObject(SerializationInfo info, StreamingContext context)
    {
      for (int i = 0; i < 7; i++)
      {
        // The field initializer only creates the empty array, so each Day must be created here
        // before it is filled.
        Days[i] = new Day();
      }

      for (int i = 0; i < 7; i++)
      {
        Days[i].Enabled = info.GetBoolean(prefix[i] + "Enabled");
        // GetObjectData stores Hour and Minute as bytes, which matches these GetByte reads. A
        // missing key throws SerializationException.
        Days[i].Hour = info.GetByte(prefix[i] + "Hour");
        Days[i].Minute = info.GetByte(prefix[i] + "Minute");
      }
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      for (int i = 0; i < 7; i++)
      {
        info.AddValue(prefix[i] + "Enabled", Days[i].Enabled);
        info.AddValue(prefix[i] + "Hour", Days[i].Hour);
        info.AddValue(prefix[i] + "Minute", Days[i].Minute);
      }
    }

    #endregion

    #region Day Properties

    /// <summary>
    /// These flat accessors read and write the Day objects in Days, so a setter here also raises
    /// that Day's PropertyChanged.
    /// </summary>
    public bool MondayEnabled { get { return Monday.Enabled; } set { Monday.Enabled = value; } }
    public byte MondayHour { get { return Monday.Hour; } set { Monday.Hour = value; } }
    public byte MondayMinute { get { return Monday.Minute; } set { Monday.Minute = value; } }

    public bool TuesdayEnabled { get { return Tuesday.Enabled; } set { Tuesday.Enabled = value; } }
    public byte TuesdayHour { get { return Tuesday.Hour; } set { Tuesday.Hour = value; } }
    public byte TuesdayMinute { get { return Tuesday.Minute; } set { Tuesday.Minute = value; } }

    public bool WednesdayEnabled { get { return Wednesday.Enabled; } set { Wednesday.Enabled = value; } }
    public byte WednesdayHour { get { return Wednesday.Hour; } set { Wednesday.Hour = value; } }
    public byte WednesdayMinute { get { return Wednesday.Minute; } set { Wednesday.Minute = value; } }

    public bool ThursdayEnabled { get { return Thursday.Enabled; } set { Thursday.Enabled = value; } }
    public byte ThursdayHour { get { return Thursday.Hour; } set { Thursday.Hour = value; } }
    public byte ThursdayMinute { get { return Thursday.Minute; } set { Thursday.Minute = value; } }

    public bool FridayEnabled { get { return Friday.Enabled; } set { Friday.Enabled = value; } }
    public byte FridayHour { get { return Friday.Hour; } set { Friday.Hour = value; } }
    public byte FridayMinute { get { return Friday.Minute; } set { Friday.Minute = value; } }

    public bool SaturdayEnabled { get { return Saturday.Enabled; } set { Saturday.Enabled = value; } }
    public byte SaturdayHour { get { return Saturday.Hour; } set { Saturday.Hour = value; } }
    public byte SaturdayMinute { get { return Saturday.Minute; } set { Saturday.Minute = value; } }

    public bool SundayEnabled { get { return Sunday.Enabled; } set { Sunday.Enabled = value; } }
    public byte SundayHour { get { return Sunday.Hour; } set { Sunday.Hour = value; } }
    public byte SundayMinute { get { return Sunday.Minute; } set { Sunday.Minute = value; } }
    #endregion


    /// <summary>
    /// Starts disabled at 12:00. Each setter only assigns and notifies when the new value differs.
    /// </summary>
    public class Day : INotifyPropertyChanged, IEquatable<Day>
    {
      private bool enabled;

      public bool Enabled
      {
        get
        {
          return enabled;
        }
        set
        {
          if (value != this.enabled)
          {
            this.enabled = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Enabled"));
          }
        }
      }
      private byte hour = 12;

      public byte Hour
      {
        get
        {
          return hour;
        }
        set
        {
          if (value != this.hour)
          {
            this.hour = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Hour"));
            // Time is computed from Hour and Minute, so it is announced as changed along with
            // them.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Time"));
          }
        }
      }
      private byte minute;

      public byte Minute
      {
        get
        {
          return minute;
        }
        set
        {
          if (value != this.minute)
          {
            this.minute = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Minute"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Time"));
          }
        }
      }

      public event PropertyChangedEventHandler PropertyChanged;

      public string Time
      {
        // Minute is padded to two digits, but Hour is not. For example, 9 and 5 give "9:05".
        get { return $"{Hour}:{Minute.ToString("D2")}"; }
      }

      public bool IsValid
      {
        get
        {
          // Hour and Minute are bytes, so the < 0 checks never hit. Valid ranges are 0..23 and
          // 0..59, which means Hour 24 fails.
          if (Hour < 0 || Hour > 23) return false;
          if (Minute < 0 || Minute > 59) return false;
          return true;
        }
      }

      public bool Equals(Day other)
      {
        // Compares only the three values, not event subscribers.
        return Enabled == other.Enabled && Hour == other.Hour && Minute == other.Minute;
      }
    }
  }

}
