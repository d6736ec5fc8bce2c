/*
 * Extension helpers for the schedule and interactive-map features. Weekly schedules (ScheduleV2)
 * are sorted, split into one entry per weekday by Clones, described for display, and converted to
 * and from the seven-day RobotScheduleObject. Maps and zones get naming, point-in-zone tests and
 * conversions between robot and PNG coordinates, all of which go through Rotate. Maps fetched from
 * Model.Cloud are merged into the lists the handler keeps. UpdateCloud stamps App.Author on each
 * upload, and AddMap and AddGuiMap skip updates carrying that same author.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bratazo.Common.CleaningSessions;
using Bratazo.Common.InteractiveMaps;
using Bratazo.Common.Math2d;
using BratazoCloud.Common.Models.Robot;
using TelsaRio.Common.Capabilities;
using TelsaRio.Common.Common;
using Model = TelsaRio.Common.Common.Model;
using TelsaRio.Common.Functionallity;

namespace TelsaRio.Common.InteractiveMaps {
	public static class InteractiveMapExtensions {
		/// <summary>
		/// Width in world units that RobotScaleFactor divides by the map's world width;
		/// CHARGERDISTANCE reuses it.
		/// </summary>
		const float ROBOTWIDTH = 0.3f;
		const float CHARGERDISTANCE = ROBOTWIDTH;
		/// <summary>
		/// Lower bound for RobotScaleFactor, so very wide maps still get a usable zoom.
		/// </summary>
		const float MINSCALE = 0.08f;

		/// <summary>
		/// Returns each weekday that has at least one entry, listed once and sorted Monday first by
		/// Index. Entries whose WeekDays has no true flag give null and are left out.
		/// </summary>
		public static List<DayOfWeek> WeekdaysWithEntries(this ScheduleV2 schedule) {
			var weekdays = new List<DayOfWeek>();
			schedule.Entries.ForEach(entry => {
				DayOfWeek? weekday = entry.DayOfWeek();
				if (weekday.HasValue && !weekdays.Contains(weekday.Value)) {
					weekdays.Add(weekday.Value);
				}
			});
			weekdays = weekdays.OrderBy(day => day.Index()).ToList();
			return weekdays;
		}

		public static int Index(this DayOfWeek dayOfWeek) { //We want to start with Monday and continue to Sunday (C# enumeration starts with Sunday)
			// Sunday is 0 in the enum, so (0+6)%7 = 6; Monday is 1, so (1+6)%7 = 0.
			return ((int) dayOfWeek + 6) % 7;
		}

		public static List<ScheduleV2Entry> OrderedEntries(this ScheduleV2 schedule, DayOfWeek weekday) {
			// Calling .Value is safe here because OrderedEntries has already dropped entries with
			// no weekday.
			return OrderedEntries(schedule).Where(entry => entry.DayOfWeek().Value == weekday).ToList();
		}

		public static List<ScheduleV2Entry> OrderedEntries(this ScheduleV2 schedule) {
			// Entries with no weekday flag are left out. The rest are sorted by weekday, then
			// hour, then minute, so two entries on the same day at 7:30 and 9:00 keep that order.
			return schedule.Entries.Where(entry => entry.DayOfWeek().HasValue).OrderBy(e => e.DayOfWeek().Value.ToInt()).ThenBy(e => e.Hour).ThenBy(e => e.Minute).ToList();
		}

		public static List<ScheduleV2Entry> OrderedEntriesIncluded(this ScheduleV2 schedule) {
			return OrderedEntries(schedule).Where(e => e.Enabled).ToList();
		}

		public static List<ScheduleV2Entry> OrderedEntriesNotIncluded(this ScheduleV2 schedule) {
			return OrderedEntries(schedule).Where(e => !e.Enabled).ToList();
		}

		/// <summary>
		/// Copies the schedule while splitting every entry with several weekdays into one entry per
		/// day through Clones. The copy therefore can hold more entries than the source.
		/// </summary>
		public static ScheduleV2 Clone(this ScheduleV2 schedule) {
			var result = new ScheduleV2 {
				Enabled = schedule.Enabled,
				Entries = new List<ScheduleV2Entry>()
			};
			schedule.Entries.ForEach(entry => {
				result.Entries.AddRange(entry.Clones());
			});
			return result;
		}

		public static string ScreenTitle(this ScheduleV2 schedule) {
			return string.Format(Language.Get("Schedule_Edit_Top"), RobotManager.Instance.Scope.RobotName);
		}

		/// <summary>
		/// Entries are read by position 0 to 6, not by their weekday flags. The schedule needs at
		/// least seven entries, laid out as IsV2Compatible checks or as ToScheduleV2 produces them.
		/// </summary>
		public static RobotScheduleObject ToRobotScheduleObject(this ScheduleV2 schedule) {
			var result = new RobotScheduleObject();
			for (var day = 0; day < 7; day++) {
				RobotScheduleObject.Day rsoDay = result.Days[day];
				ScheduleV2Entry scheduleV2Entry = schedule.Entries[day];
				rsoDay.Enabled = scheduleV2Entry.Enabled;
				// Hour and minute are narrowed to byte for the robot format.
				rsoDay.Hour = (byte) scheduleV2Entry.Hour;
				rsoDay.Minute = (byte) scheduleV2Entry.Minute;
			}
			return result;
		}

		public static bool IsV2Compatible(this ScheduleV2 schedule) {
			List<ScheduleV2Entry> orderedEntries = schedule.OrderedEntries();
			// Compatible only when exactly seven dated entries exist and sorting puts them in
			// order Monday through Sunday. That means one entry per day; two entries on the same
			// day fail the check.
			if (orderedEntries.Count == 7 &&
				orderedEntries[0].DayOfWeek().HasValue && orderedEntries[0].DayOfWeek().Value == System.DayOfWeek.Monday &&
				orderedEntries[1].DayOfWeek().HasValue && orderedEntries[1].DayOfWeek().Value == System.DayOfWeek.Tuesday &&
				orderedEntries[2].DayOfWeek().HasValue && orderedEntries[2].DayOfWeek().Value == System.DayOfWeek.Wednesday &&
				orderedEntries[3].DayOfWeek().HasValue && orderedEntries[3].DayOfWeek().Value == System.DayOfWeek.Thursday &&
				orderedEntries[4].DayOfWeek().HasValue && orderedEntries[4].DayOfWeek().Value == System.DayOfWeek.Friday &&
				orderedEntries[5].DayOfWeek().HasValue && orderedEntries[5].DayOfWeek().Value == System.DayOfWeek.Saturday &&
				orderedEntries[6].DayOfWeek().HasValue && orderedEntries[6].DayOfWeek().Value == System.DayOfWeek.Sunday) {
				return true;
			}
			return false;
		}

		public static ScheduleV2 ToScheduleV2(this RobotScheduleObject schedule) {
			var result = new ScheduleV2 {
				Entries = new List<ScheduleV2Entry>()
			};
			// Builds one entry per robot day, each with a fresh GUID and no zones. This is the
			// layout that ToRobotScheduleObject reads back by position.
			for (var day = 0; day < 7; day++) {
				var scheduleV2Entry = new ScheduleV2Entry {
					Id = Guid.NewGuid().ToString(),
					GoZoneIds = new List<string>()
				};
				// This relies on a new entry already holding a WeekDays array with room for index
				// day.
				scheduleV2Entry.WeekDays[day] = true;
				result.Entries.Add(scheduleV2Entry);
				RobotScheduleObject.Day rsoDay = schedule.Days[day];
				scheduleV2Entry.Enabled = rsoDay.Enabled;
				scheduleV2Entry.Hour = (int) rsoDay.Hour;
				scheduleV2Entry.Minute = (int) rsoDay.Minute;
			}
			return result;
		}

		public static void Weekday(this ScheduleV2Entry scheduleEntry, int weekday) {
			// Replaces any earlier flags so that exactly one day is set; weekday must be 0 to 6 or
			// the indexer throws.
			scheduleEntry.WeekDays = new[]{false, false, false, false, false, false, false};
			scheduleEntry.WeekDays[weekday] = true;
		}

		public static int Weekday(this ScheduleV2Entry scheduleEntry) {
			// Returns the index of the first true flag, so an entry with several days reports only
			// the earliest; -1 means no day is set.
			for (var i = 0; i < scheduleEntry.WeekDays.Length; i++) {
				if (scheduleEntry.WeekDays[i])
					return i;
			}
			return -1;
		}

		public static DayOfWeek? DayOfWeek(this ScheduleV2Entry scheduleEntry) {
			int weekday = scheduleEntry.Weekday();
			if (weekday == -1)
				return null;
			return weekday.ToDayOfWeek();
		}

		/// <summary>
		/// Builds the label showing what gets cleaned. No map id means full cleaning.
		/// </summary>
		public static string What(this ScheduleV2Entry scheduleEntry) {
			if (string.IsNullOrEmpty(scheduleEntry.PersistentMapId)) {
				return Language.Get("Zones_TaskListOption_FullCleaning");
			}
			GuiMap guiMap = InteractiveMapsHandler.CurrentInstance().GuiMapWithID(scheduleEntry.PersistentMapId);
			// The map is no longer known, so the entry is reset to full cleaning here as a side
			// effect of building its label.
			if (guiMap == null) {
				scheduleEntry.PersistentMapId = null;
				scheduleEntry.GoZoneIds = new List<string>();
				return Language.Get("Zones_TaskListOption_FullCleaning");
			}
			// Map exists
			var guiZones = new List<GuiZone>();
			foreach(var zoneId in scheduleEntry.GoZoneIds) {
				// Zone ids with no matching zone on the map are skipped. If none match, the result
				// is an empty string.
				GuiZone guiZone = guiMap.GuiZones.FirstOrDefault(mz => mz.zoneRef.Id == zoneId);
				if (guiZone != null) {
					guiZones.Add(guiZone);
				}
			}
			return string.Join(", ", guiZones.Select(z => z.Name));
		}

		public static string WhatDay(this ScheduleV2Entry scheduleEntry) {
			// Builds a key such as "Weekday_01_short" when ToInt gives 0.
			return Language.Get("Weekday_0" + (scheduleEntry.DayOfWeek().Value.ToInt() + 1) + "_short");
		}

		public static string WhatDayLong(this ScheduleV2Entry scheduleEntry) {
			DayOfWeek dayOfWeek = scheduleEntry.DayOfWeek().Value;
			return dayOfWeek.WhatDayLong();
		}

		public static string WhatDayLong(this DayOfWeek dayOfWeek) {
			return WhatDayLong(dayOfWeek.Index());
		}

		/// <summary>
		/// The index is zero-based, Monday first as from Index, so Monday (0) looks up "Weekday_1".
		/// </summary>
		public static string WhatDayLong(this int index) {
			index += 1;
			return Language.Get("Weekday_" + index);
		}

		public static string WhatTime(this ScheduleV2Entry scheduleEntry) {
			// Formats the entry's time as a time of today; see ToDateTime.
			return PlatformSpecific.Instance.TimeToString(scheduleEntry.ToDateTime());
		}

		public static IEnumerable<ScheduleV2Entry> Clones(this ScheduleV2Entry entry) {
			// This method creates one entry per weekday for each entry and SCHEDULE.
			// This way we can enable and disable explicite weekdays for an maps
			// cleaning session
			var clones = new List<ScheduleV2Entry>();
			// The first clone keeps the source Id and every later clone gets a new GUID, so
			// existing references to the entry still find one of its days.
			var first = true;
			// Only the first seven flags are read, even if WeekDays is longer. For example, flags
			// for Monday and Wednesday give two clones, each with a single day set.
			for (var i = 0; i < Math.Min(entry.WeekDays.Length, 7); i++) {
				if (entry.WeekDays[i]) {
					string guid = Guid.NewGuid().ToString();
					if (first) {
						guid = entry.Id;
						first = false;
					}
					var clone = new ScheduleV2Entry {
						Enabled = entry.Enabled,
						Hour = entry.Hour,
						Id = guid,
						Minute = entry.Minute,
						PersistentMapId = entry.PersistentMapId,
						Repeat = entry.Repeat,
						GoZoneIds = new List<string>()
					};
					clone.WeekDays[i] = true;
					// A full cleaning with no map keeps only the first power mode.
					if (string.IsNullOrEmpty(entry.PersistentMapId)  &&  entry.PowerModes != null  &&  entry.PowerModes.Count > 0) {
						clone.PowerModes = new List<int>{ entry.PowerModes[0]};
					} else if (! string.IsNullOrEmpty(entry.PersistentMapId)  &&  entry.GoZoneIds != null) {
						// With a map, zone ids are copied in order. Power modes are copied only
						// when there is exactly one per zone; otherwise clone.PowerModes keeps
						// whatever a new entry starts with.
						if (entry.PowerModes != null && entry.PowerModes.Count == entry.GoZoneIds.Count)
							clone.PowerModes = new List<int>();
						for (var j = 0; j < entry.GoZoneIds.Count; j++) {
							clone.GoZoneIds.Add(entry.GoZoneIds[j]);
							if (clone.PowerModes != null)
								clone.PowerModes.Add(entry.PowerModes[j]);
						}
					}
					clones.Add(clone);
				}
			}
			return clones;
		}

		/// <summary>
		/// Single-entry copy; unlike Clones it keeps all weekday flags in one entry.
		/// </summary>
		[Obsolete]
		public static ScheduleV2Entry Clone(this ScheduleV2Entry entry) {
			var result = new ScheduleV2Entry {
				Enabled = entry.Enabled,
				Hour = entry.Hour,
				Id = entry.Id,
				Minute = entry.Minute,
				PersistentMapId = entry.PersistentMapId,
				Repeat = entry.Repeat,
				GoZoneIds = new List<string>(),
				WeekDays = entry.WeekDays
			};
			if (string.IsNullOrEmpty(entry.PersistentMapId)  &&  entry.PowerModes != null  &&  entry.PowerModes.Count > 0) {
				result.PowerModes = new List<int> {entry.PowerModes[0]};
			} else if (! string.IsNullOrEmpty(entry.PersistentMapId)  &&  entry.GoZoneIds != null) {
				if (entry.PowerModes != null && entry.PowerModes.Count == entry.GoZoneIds.Count)
					result.PowerModes = new List<int>();
				for (var i = 0; i < entry.GoZoneIds.Count; i++) {
					result.GoZoneIds.Add(entry.GoZoneIds[i]);
					if (result.PowerModes != null)
						result.PowerModes.Add(entry.PowerModes[i]);
				}
			}
			return result;
		}

		public static string ScreenTitle(this ScheduleV2Entry entry) {
			// The key uses the enum name, e.g. "Schedule_Edit_Monday"; an entry with no weekday
			// makes .Value throw.
			return Language.Get("Schedule_Edit_" + entry.DayOfWeek().Value);
		}

		public static string BodyText(this ScheduleV2Entry entry) {
			return string.Format(Language.Get("Schedule_Edit_Cleans"), RobotManager.Instance.Scope.RobotName);
		}

		/// <summary>
		/// Puts the entry's hour and minute on today's local date, so 7:30 becomes today at 07:30.
		/// </summary>
		public static DateTime ToDateTime(this ScheduleV2Entry entry) {
			var result = DateTime.Today;
			result = result.AddHours(entry.Hour);
			result = result.AddMinutes(entry.Minute);
			return result;
		}

		public static InteractiveMap MapWithId(this List<InteractiveMap> maps, string mapId) {
			// Returns null when no map has the id; SingleOrDefault throws if more than one does.
			return maps.SingleOrDefault(map => map.Id == mapId);
		}

		// This is usefull to only zoom in on the robot enough, to see if the robot is within
		// a zone. Moreover it is used to show the user, that a map is too small to zoom in enough to specify
		// zones.
		public static float RobotScaleFactor(this PersistentMapImageInfo imageInfo) {
			// Example: a world width of 2 gives 0.3/2 = 0.15, which is kept; a width of 10 gives
			// 0.03, which is raised to MINSCALE.
			var scale = ROBOTWIDTH / Math.Abs(imageInfo.WorldBottomRight.X - imageInfo.WorldTopLeft.X);
			if (scale < MINSCALE)
				scale = MINSCALE;
			return scale;
		}

		public static bool HasRobotData(this GuiMap map) {
			return map.Map.HasRobotData();
		}

		public static bool HasRobotData(this InteractiveMap map) {
			// A map counts as having robot data as soon as it has any zone.
			return map.Zones.Any();
		}

		/// <summary>
		/// Today and yesterday get fixed labels; other dates use the platform's date format.
		/// </summary>
		static string DateToString(this DateTime date) {
			if (date.Date == DateTime.Today)
				return Language.Get("LastCleaning_Today");
			if (date.Date == DateTime.Today.AddDays(-1))
				return Language.Get("LastCleaning_Yesterday");
			return PlatformSpecific.Instance.DateToString(date);
		}

		public static string DisplayName(this InteractiveMap map) {
			// Maps with no name are shown by the date and time of their Timestamp.
			if (string.IsNullOrEmpty(map.Name)) {
				return DateToString(map.Timestamp) + " " + PlatformSpecific.Instance.TimeToString(map.Timestamp);
			}
			return map.Name;
		}

		/// <summary>
		/// Does nothing when no handler holds this map.
		/// </summary>
		public static void UpdateCloud(this InteractiveMap map) {
			InteractiveMapsHandler handler = InteractiveMapsHandler.InstanceWithMap(map.Id);
			if (handler != null) {
				// A new InteractiveId and App.Author mark this upload. AddMap and AddGuiMap later
				// skip cloud copies with the same author, so the device does not overwrite its own
				// edit.
				map.InteractiveTimeStamp = DateTime.Now;
				map.InteractiveId = Guid.NewGuid().ToString();
				map.InteractiveAuthor = App.Author;
				// With the capability on, a map is frozen exactly when it has zones.
				if (Capability.FreezeMapOnDemand.IsActive()) {
					map.Freeze = map.Zones.Any();
				}

				ConsoleEx.WriteLine("Map: "+map.Id+" "+map.DisplayName()+" "+map.InteractiveId);
				// The handler's maps are sorted before the map is sent to the cloud.
				handler.SortDetailedMaps();
				Model.Cloud.UpdateInteractiveMap(handler.RobotID, map);
			}
		}

		/// <summary>
		/// Schedule entries that point to the map are turned back into disabled full cleanings,
		/// since What treats an empty map id as full cleaning. The schedule is saved only if some
		/// entry changed.
		/// </summary>
		public static void DeleteMapScheduleWithMapId(string mapId) {
			ConsoleEx.WriteLine("");
			if (Capability.InteractiveMaps.IsActive()) {
				var changed = false;
				foreach (ScheduleV2Entry entry in CleaningSchedule.Instance.RobotSchedule2.Entries) {
					if (entry.PersistentMapId == mapId) {
						entry.PersistentMapId = "";
						entry.GoZoneIds = null;
						entry.Enabled = false;
						changed = true;
					}
				}
				if (changed) {
					CleaningSchedule.Instance.SaveSchedule();
				}
			}
		}

		/// <summary>
		/// Schedule cleanup runs only after the handler has deleted the map. Without a handler,
		/// neither step happens.
		/// </summary>
		public static void Delete(this InteractiveMap map) {
			ConsoleEx.WriteLine("");
			InteractiveMapsHandler handler = InteractiveMapsHandler.InstanceWithMap(map.Id);
			if (handler != null) {
				handler.DeleteMap(map.Id);
				InteractiveMapExtensions.DeleteMapScheduleWithMapId(map.Id);
			}
		}

		public static bool CanKeep(this InteractiveMap map) {
			// Saved maps can always be kept; otherwise the answer comes from the handler that
			// holds the map.
			if (map.Keep) // Map is saved
				return true;
			return InteractiveMapsHandler.InstanceWithMap(map.Id).CanKeep;
		}

		public static Zone ZoneWithId(this List<Zone> zones, string zoneId) {
			// Null when no zone matches; SingleOrDefault throws on duplicate ids.
			return zones.SingleOrDefault(zone => zone.Id == zoneId);
		}

		// Using raycasting algorithm from https://rosettacode.org/wiki/Ray-casting_algorithm#C
		// 2D only!
		public static bool Inside(this Zone zone, MapPoint point) {
			// Even-odd rule: each edge from vertex j (the previous one) to vertex i flips the
			// result when a horizontal ray to the right of the point crosses it. A zone with no
			// vertices is never inside.
			int count = zone.Vertices.Count;
			var inside = false;
			var i = 0;
			var j = count - 1;
			for (; i < count; j = i++) {
				// The first test ensures the two Y values differ, and && stops before the division
				// otherwise. Example: in the unit square, the point (0.5,0.5) crosses only the
				// edge at x=1, so one flip means inside.
				if ((zone.Vertices[i].Y > point.Y) != (zone.Vertices[j].Y > point.Y) &&
					(point.X < (zone.Vertices[j].X - zone.Vertices[i].X) * (point.Y - zone.Vertices[i].Y) / (zone.Vertices[j].Y - zone.Vertices[i].Y) + zone.Vertices[i].X)
				   ) {
					inside = !inside;
				}
			}
			return inside;
		}

		/// <summary>
		/// Shifts every image vertex in place by (x, y); the zone's Zone vertices are left as they
		/// are.
		/// </summary>
		public static void Move(this GuiZone zone, float x, float y) {
			zone.ImageVertices.ForEach(point => {
				point.X += x;
				point.Y += y;
			});
		}

		/// <summary>
		/// Lists are compared pair by pair in order, so the same zones in another order count as
		/// different. Each step logs why it stopped.
		/// </summary>
		public static bool EqualValue(this List<Zone> oneList, List<Zone> anotherList) {
			if (oneList == null && anotherList == null) {
				ConsoleEx.Log("both null");
				return true;
			} 
			if (oneList == null || anotherList == null) {
				ConsoleEx.Log("one null");
				return false;
			}
			if (oneList.Count != anotherList.Count) {
				ConsoleEx.Log($"Count different, {oneList.Count} != {anotherList.Count}");
				return false;
			}
			for (var i = 0; i < oneList.Count; i++) {
				Zone oneZone = oneList[i];
				Zone anotherZone = anotherList[i];
				ConsoleEx.WriteLine(oneZone.VerticesToString());
				ConsoleEx.WriteLine(anotherZone.VerticesToString());
				// Name, id, type, category and vertex count must all match before vertices are
				// compared one by one.
				if (oneZone.Name != anotherZone.Name || oneZone.Id != anotherZone.Id || oneZone.ZoneType != anotherZone.ZoneType || oneZone.RoomCategory != anotherZone.RoomCategory || oneZone.Vertices.Count != anotherZone.Vertices.Count) {
					ConsoleEx.Log("properties different");
					return false;
				}
				for (var j = 0; j < oneZone.Vertices.Count; j++) {
					if (!oneZone.Vertices[j].EqualEnough(anotherZone.Vertices[j])) {
						ConsoleEx.Log("vertices different");
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Builds a line such as "Name: x1,y1 x2,y2" for the log output in EqualValue and
		/// AddGuiMap.
		/// </summary>
		public static string VerticesToString(this Zone zone) {
			var s = zone.Name+":";
			for (var i = 0; i < zone.Vertices.Count; i++) {
				s += $" {zone.Vertices[i].X},{zone.Vertices[i].Y}";
			}
			return s;
		}

		public static string VerticesToString(this InteractiveMapDetailed map) {
			var s = map.DisplayName()+":";
			map.Zones.ForEach(zone => {
				s += $"\n    {zone.VerticesToString()}";
			});
			return s;
		}

		public static string VerticesToString(this GuiMap map) {
			return map.Map.VerticesToString();
		}

		public static string SuggestZoneName(this GuiMap map, RoomCategory category) {
			var categoryName = Language.Get("Zones_RoomList_" + category);
			// If a zone already has the category name "X", then "X 2", "X 3" and so on are tried
			// until a free one is found.
			if (!map.Zones.Any(zone => zone.Name == categoryName)) {
				return categoryName;
			} else {
				var testNumber = 2;
				while (map.Zones.Any(zone => zone.Name == categoryName + " " + testNumber)) {
					testNumber++;
				}
				return categoryName + " " + testNumber;
			}
		}

		public static bool IsRectangle(this GuiZone zone) {
			// Only the vertex count is checked, so any four-cornered zone qualifies.
			return zone.ImageVertices.Count == 4;
		}

		public static int Width(this GuiMap map) {
			return map.Map.ImageInfo.PngWidth ?? 512; // Fallback value if there is no idea about the width
		}

		public static int Height(this GuiMap map) {
			return map.Map.ImageInfo.PngHeight ?? 512; // Fallback value if there is no idea about the height
		}

		public static MapPoint Center(this GuiMap map) {
			// Integer division: a 512-pixel image gives 256, and 511 gives 255.
			return new MapPoint {
				X = map.Width()/2,
				Y = map.Height()/2
			};
		}

		public static MapPoint Charger(this GuiMap map) {
			// The charger's image coordinates are scaled to pixels and then turned by the map's
			// rotation around the image center, just like zone points.
			return new MapPoint {
				X = map.Width() * map.Map.ImageInfo.ChargerPoseImageCoordinates.X,
				Y = map.Height() * map.Map.ImageInfo.ChargerPoseImageCoordinates.Y
			}.Rotate(map.Rotation, map.Center());
		}

		public static List<GuiMap> GuiMaps(this List<InteractiveMapDetailed> maps) {
			var guiMaps = new List<GuiMap>();
			// Wraps each detailed map in a new GuiMap in the same order.
			maps.ForEach(map => guiMaps.Add(new GuiMap(map)));
			return guiMaps;
		}

		public static List<GuiZone> GuiZones(this List<Zone> zones, GuiMap guiMap) {
			var guiZones = new List<GuiZone>();
			zones.ForEach(zone => guiZones.Add(new GuiZone(zone, guiMap)));
			return guiZones;
		}

		// robotPoints can be obtained from the robot (responsing to MapGetAreaRequest) or
		// from the interactive maps database
		public static List<MapPoint> ToPngCoordinates(this List<MapPoint> robotPoints, GuiMap guiMap) {
			// Each point goes through the map matrix, is scaled from normalized to pixels and is
			// rotated about the center. Rotate changes pngPoint in place here.
			var pngPoints = new List<MapPoint>();
			robotPoints.ForEach(robotPoint => {
				var pngPoint = new MapPoint(robotPoint, guiMap.Matrix);
				pngPoint.X *= guiMap.Width();
				pngPoint.Y *= guiMap.Height();
				pngPoint.Rotate(guiMap.Rotation, guiMap.Center());
				// Inserting at the front reverses the list: [a,b,c] comes back as [c',b',a'].
				// ToRobotCoordinates reverses again, so a round trip restores the order.
				pngPoints.Insert(0, pngPoint); // To preserve ordering
			});
			return pngPoints;
		}

		// robotPoints can be obtained from the robot (responsing to MapGetAreaRequest) or
		// from the interactive maps database
		public static List<MapPoint> ToPngCoordinates(this List<MapPoint> robotPoints, CleaningSession cleaningSession, float mapWidth = 512.0f) {
			var pngPoints = new List<MapPoint>();
			// Rotation stays 0 when the session has no map id or the current handler doesn't know
			// the map.
			float rotation = 0.0f;
			if (string.IsNullOrEmpty(cleaningSession.PersistentMapId) == false) {
				GuiMap guiMap = InteractiveMapsHandler.CurrentInstance().GuiMapWithID(cleaningSession.PersistentMapId);
				if (guiMap != null)
					rotation = guiMap.Rotation;
			}

			robotPoints.ForEach(robotPoint => {
				// A session with no WorldToImage matrix uses the identity.
				var pngPoint = new MapPoint(robotPoint, cleaningSession.WorldToImage ?? Matrix2d.Identity);
				// we leave the although normalized coordinates y inverted i.e. bottom-up.
				pngPoint.X *= mapWidth;
				// Both axes are scaled by mapWidth, so the image is treated as square; the default
				// is 512.
				pngPoint.Y *= mapWidth;
				pngPoint.Rotate(rotation, new MapPoint{X = mapWidth / 2, Y = mapWidth / 2});
				pngPoints.Insert(0, pngPoint); // To preserve ordering
			});
			return pngPoints;
		}

		// robotPoints can be obtained from the robot (responsing to MapGetAreaRequest) or
		// from the interactive maps database
		public static List<MapPoint> ToRobotCoordinates(this List<MapPoint> pngPoints, GuiMap guiMap) {
			var robotPoints = new List<MapPoint>();
			pngPoints.ForEach(pngPoint => {
				// Undoes the map rotation first, without changing the input point, then normalizes
				// by image size and applies the inverse matrix. These are the steps of
				// ToPngCoordinates in reverse order.
				var rotated = pngPoint.Rotate(-guiMap.Rotation, guiMap.Center(), false);
				robotPoints.Insert(0, new MapPoint(rotated.X / guiMap.Width(), rotated.Y / guiMap.Height(), guiMap.Matrix.Inverse()));
			});
			return robotPoints;
		}

		/// <summary>
		/// Rotates by angle in radians around rotateAround. For example, (1,0) around (0,0) by π/2
		/// gives about (0,1). A new point is always returned; updatePoint also writes the result
		/// into mapPoint.
		/// </summary>
		public static MapPoint Rotate(this MapPoint mapPoint, float angle, MapPoint rotateAround, bool updatePoint = true) {
			var normalized = new MapPoint{X = mapPoint.X - rotateAround.X, Y = mapPoint.Y - rotateAround.Y};
			var newX = (float) (normalized.X * Math.Cos(angle) - normalized.Y * Math.Sin(angle));
			newX += rotateAround.X;
			var newY = (float) (normalized.Y * Math.Cos(angle) + normalized.X * Math.Sin(angle));
			newY += rotateAround.Y;
			if (updatePoint) {
				mapPoint.X = newX;
				mapPoint.Y = newY;
			}
			return new MapPoint {
				X = newX,
				Y = newY
			};
		}

		/// <summary>
		/// Zones and Id are not copied, so callers set zones on their own, as AddMap and AddGuiMap
		/// do. ImageInfo and PngImage are assigned, so both maps then share those objects.
		/// </summary>
		public static void Copy(this InteractiveMapDetailed target, InteractiveMapDetailed source) {
			target.InteractiveId = source.InteractiveId;
			target.InteractiveTimeStamp = source.InteractiveTimeStamp;
			target.ImageInfo = source.ImageInfo;
			target.PngImage = source.PngImage;
			target.Name = source.Name;
			target.Rotation = source.Rotation;

			// overriding normal Map properties
			target.Keep = source.Keep;
			target.Timestamp = source.Timestamp;
			target.SequenceNumber = source.SequenceNumber;
		}

		/// <summary>
		/// Fetches the full map and merges it into existingMaps. Maps with no data or no ImageInfo
		/// are ignored, and errors are logged and swallowed.
		/// </summary>
		public static async Task AddMap(this List<InteractiveMapDetailed> existingMaps, InteractiveMap map, string robotID) {
			try {
				InteractiveMapDetailed updatedDetailedMap = await Model.Cloud.GetInteractiveMap(robotID, map.Id);
				// All maps should have a defined set of zones. Even if there are none zones should be an empty list
				if (updatedDetailedMap == null)
					return;
				if (updatedDetailedMap.Zones == null)
					updatedDetailedMap.Zones = new List<Zone>();
				if (updatedDetailedMap.ImageInfo == null)
					return;
				if (existingMaps.Any(m => m.Id == updatedDetailedMap.Id)) { // Map exists
					InteractiveMapDetailed existingMap = existingMaps.Single(m => m.Id == updatedDetailedMap.Id);
					// Only changes made by others are applied, and only when the interactive id
					// differs or is missing.
					if (updatedDetailedMap.InteractiveAuthor == null || updatedDetailedMap.InteractiveAuthor != App.Author) {
						if (existingMap.InteractiveId != updatedDetailedMap.InteractiveId || updatedDetailedMap.InteractiveId == null) {
							ConsoleEx.WriteLine("Replacing map " + updatedDetailedMap.DisplayName() + " (" + updatedDetailedMap.Id + ") version " + existingMap.InteractiveId + " with " + updatedDetailedMap.InteractiveId);
							existingMap.Zones = updatedDetailedMap.Zones;
							existingMap.Copy(updatedDetailedMap);
						}
					}
				} else { // New map
					existingMaps.Add(updatedDetailedMap);
					if (updatedDetailedMap.Zones == null)
						updatedDetailedMap.Zones = new List<Zone>();
				}
			} 
			catch (Exception ex) {
				ConsoleEx.Log(ex);
				ConsoleEx.WriteLine(ex, "");
			}
		}

		/// <summary>
		/// Like AddMap, but works on the GuiMap list and tells listeners about what changed.
		/// Returns true for a new map or a name or sequence change; a change only to rotation or
		/// zones raises notifications but returns false.
		/// </summary>
		public static async Task<bool> AddGuiMap(this List<GuiMap> guiMaps, InteractiveMap map, string robotID) {
			ConsoleEx.WriteLine("");
			bool changed = false;
			try {
				InteractiveMapDetailed updatedDetailedMap = await Model.Cloud.GetInteractiveMap(robotID, map.Id);
				// All maps should have a defined set of zones. Even if there are none zones should be an empty list
				if (updatedDetailedMap == null)
					return false;
				if (updatedDetailedMap.Zones == null)
					updatedDetailedMap.Zones = new List<Zone>();
				if (updatedDetailedMap.ImageInfo == null)
					return false;
				if (guiMaps.Any(m => m.Id == updatedDetailedMap.Id)) { // Map exists
					var existingMap = guiMaps.Single(m => m.Id == updatedDetailedMap.Id); // Get old map
					existingMap.Validate();
					ConsoleEx.WriteLine("existing: " + existingMap.VerticesToString());
					ConsoleEx.WriteLine("updated: " + updatedDetailedMap.VerticesToString());
					// The flag is set before the author check, so it can be true even when the
					// update itself is skipped.
					if (existingMap.Map.SequenceNumber != updatedDetailedMap.SequenceNumber ||
						existingMap.Name != updatedDetailedMap.Name)
						changed = true;
					if (updatedDetailedMap.InteractiveAuthor == null || updatedDetailedMap.InteractiveAuthor != App.Author) {
						if (existingMap.Map.InteractiveId != updatedDetailedMap.InteractiveId || updatedDetailedMap.InteractiveId == null) {
							// Differences are computed before Copy overwrites the old values, so
							// each notification below matches a real change.
							bool nameChanged = existingMap.Name != updatedDetailedMap.Name;
							bool sequenceChanged = existingMap.Map.SequenceNumber != updatedDetailedMap.SequenceNumber;
							bool rotationChanged = ! existingMap.Rotation.EqualEnough(updatedDetailedMap.Rotation);
							bool zonesChanged = ! existingMap.Zones.EqualValue(updatedDetailedMap.Zones);

							if (zonesChanged) {
								// Zones are replaced before Copy, and Validate runs again so that
								// every GuiZone is present.
								existingMap.SetZones(updatedDetailedMap.Zones); // Replace old zones with new zones
								existingMap.Validate();   // To be sure that all GuiZones are added
							}
							existingMap.Map.Copy(updatedDetailedMap);	  // Replace old wth new map
							if (nameChanged)
								existingMap.NotifyPropertyChanged("Name");  // Update GuiMap
							if (sequenceChanged)
								existingMap.NotifyPropertyChanged("PersistentMap");	// Update GuiMap
							if (rotationChanged)
								existingMap.NotifyPropertyChanged("Rotation");	// Update GuiMap
							if (zonesChanged)
								existingMap.NotifyPropertyChanged("GuiZones");	// Update GuiMap
						}
					}
				} else { // New map
					if (updatedDetailedMap.Zones == null)
						updatedDetailedMap.Zones = new List<Zone>();
					// The handler's detailed list gets the map too, unless it already has it, so
					// it stays in step with the GUI list.
					if (InteractiveMapsHandler.CurrentInstance().DetailedMaps.Any(dm => dm.Id == updatedDetailedMap.Id) == false)
						InteractiveMapsHandler.CurrentInstance().DetailedMaps.Add(updatedDetailedMap);
					guiMaps.Add(new GuiMap(updatedDetailedMap));
					changed = true;
				}
				return changed;
			} 
			catch (Exception ex) {
				ConsoleEx.Log(ex);
				ConsoleEx.WriteLine(ex, "");
				return false;
			}
		}

		public static bool EqualEnough(this MapPoint lv, MapPoint rv) {
			return lv.X.EqualEnough(rv.X) && lv.Y.EqualEnough(rv.Y);
		}

		public static bool EqualEnough(this float lv, float rv) {
			// float.Epsilon is the smallest positive float, so this passes only for values that
			// are equal or differ by that single tiny step.
			return Math.Abs(lv - rv) <= float.Epsilon;
		}
	}
}
