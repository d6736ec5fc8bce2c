/*
 * Extension methods that turn a CleaningSession, or a list of them, into values for display:
 * cleaned area, date and time text, durations, status messages and robot position checks. A
 * session counts as live while Completion is null and as completed once it is set. Times come from
 * StartTime with EventTime as the fallback. Formatting goes to PlatformSpecific and text keys to
 * Language. Several methods read shared singletons (CleaningSessionsHandler, CleanedAreasHandler,
 * RobotManager, SharedDataManager), so results depend on their current state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bratazo.Common.Api.CleanedArea;
using Bratazo.Common.CleaningSessions;
using Bratazo.Common.InteractiveMaps;
using TelsaRio.Common.CleanedAreas;
using TelsaRio.Common.Common;
using TelsaRio.Common.Functionallity;
using TelsaRio.Common.InteractiveMaps;

namespace TelsaRio.Common.CleaningSessions
{
	public static class CleaningSessionExtensions
	{
		const float ROBOTWIDTH = 0.3f;
		/// <summary>
		/// Used both as the per-axis tolerance for being at the charger and as the numerator of the
		/// robot scale factor.
		/// </summary>
		const float CHARGERDISTANCE = 0.3f;
		/// <summary>
		/// Lower bound for RobotScaleFactor, so the robot marker does not shrink below this on
		/// large maps.
		/// </summary>
		const float MINSCALE = 0.08f;

		/// <summary>
		/// Completed sessions take the first CleanedAreasHandler entry that matches. Live sessions,
		/// or completed ones with no match, fall back to AreaRaw, which is 0 when AreaCovered is
		/// null. The value is never converted to imperial here; LocalizedAreaText(float) does that.
		/// </summary>
		public static float CleanedArea (this CleaningSession cleaningSession)
		{
			if (cleaningSession.IsCompleted ()) {
				var cleanedArea = CleanedAreasHandler.Instance.CleanedAreas.FirstOrDefault (ca => ca.Matches(cleaningSession));
				if (cleanedArea != null)
				{
					return (float)cleanedArea.CleanedArea;
				}
			}
			return cleaningSession.AreaRaw ();
		}
		/// <summary>
		/// A null IsTimeReliable counts as reliable; only an explicit false hides the time. After
		/// that, either StartTime or EventTime must exist.
		/// </summary>
		public static bool DisplayDateTime (this CleaningSession cleaningSession)
		{
			if (cleaningSession.IsTimeReliable != null) {
				if (!cleaningSession.IsTimeReliable.Value) {
					return false;
				}
			}

			if (cleaningSession.StartTime == null) {
				return cleaningSession.EventTime != null;
			}

			return true;
		}
		public static string LocalizedDateText(this CleaningSession cleaningSession)
		{
			// Always uses the plain platform date and appends two spaces, unlike
			// LocalizedDateText2, which substitutes Today or Yesterday.
			return (PlatformSpecific.Instance.DateToString(cleaningSession.RelevantTime()) + "  ");
		}
		public static string LocalizedDateText2(this CleaningSession cleaningSession)
		{
			return DateToString (cleaningSession.RelevantTime ()) ?? "";
		}

		/// <summary>
		/// Returns null rather than an empty list when the handler has no zone cleanings for this
		/// session id.
		/// </summary>
		public static List<CleaningSessionsHandler.ZoneCleaning> ZoneCleanings(this CleaningSession cleaningSession)
		{
			if (CleaningSessionsHandler.Instance.ZoneCleanings.ContainsKey(cleaningSession.Id))
			{
				return CleaningSessionsHandler.Instance.ZoneCleanings[cleaningSession.Id];
			}

			return null;
		}

		/// <summary>
		/// Compares only the date part against the local DateTime.Today. For example, an entry from
		/// yesterday evening yields the Yesterday text, and anything older uses the platform date
		/// format.
		/// </summary>
		static string DateToString(DateTime date)
		{
			if (date.Date == DateTime.Today)
			{
				return Language.Get("LastCleaning_Today");
			}
			if (date.Date == DateTime.Today.AddDays(-1))
			{
				return Language.Get("LastCleaning_Yesterday");
			}

			return PlatformSpecific.Instance.DateToString(date);
		}

		/// <summary>
		/// A completed session with both times gives "start-end", while a live one shows only its
		/// start. Without StartTime, EventTime is printed on both sides of the range, so EventTime
		/// must then be non-null.
		/// </summary>
		public static string LocalizedTimeText(this CleaningSession cleaningSession)
		{
			if (cleaningSession.StartTime != null) {
				if (cleaningSession.EventTime != null && (cleaningSession.IsCompleted()))
				{
					return (PlatformSpecific.Instance.TimeToString(cleaningSession.StartTime.Value) + "-" + PlatformSpecific.Instance.TimeToString(cleaningSession.EventTime.Value));
				}
				return (PlatformSpecific.Instance.TimeToString(cleaningSession.StartTime.Value));
			}
			return (PlatformSpecific.Instance.TimeToString(cleaningSession.EventTime.Value) + "-" + PlatformSpecific.Instance.TimeToString(cleaningSession.EventTime.Value));
		}

		public static string LocalizedStartTimeText(this CleaningSession cleaningSession)
		{
			if (cleaningSession.StartTime != null) {
				return PlatformSpecific.Instance.TimeToString(cleaningSession.StartTime.Value);
			}
			else if (cleaningSession.EventTime != null) {
				return PlatformSpecific.Instance.TimeToString(cleaningSession.EventTime.Value);
			}

			return "";
		}
		/// <summary>
		/// Prefers EventTime, the reverse of LocalizedStartTimeText, and returns an empty string
		/// when neither time exists.
		/// </summary>
		public static string LocalizedEndTimeText(this CleaningSession cleaningSession)
		{
			if (cleaningSession.EventTime != null)
			{
				return PlatformSpecific.Instance.TimeToString(cleaningSession.EventTime.Value);
			}
			if (cleaningSession.StartTime != null) {
				return PlatformSpecific.Instance.TimeToString(cleaningSession.StartTime.Value);
			}

			return "";
		}

		/// <summary>
		/// Shows only a single time, and EventTime must be set when StartTime is null.
		/// </summary>
		public static string LocalizedTimeText2(this CleaningSession cleaningSession)
		{
			if (cleaningSession.StartTime != null) {
				return (PlatformSpecific.Instance.TimeToString(cleaningSession.StartTime.Value));
			}
			return (PlatformSpecific.Instance.TimeToString(cleaningSession.EventTime.Value) ?? "");
		}

		public static string LocalizedDateAndTimeText(this CleaningSession cleaningSession)
		{
			// HistoryDate receives the day, a month key padded to two digits (March gives
			// "MonthGenitive_03") and the formatted time.
			return string.Format(Language.Get("HistoryDate"), cleaningSession.RelevantTime().Day, Language.Get("MonthGenitive_" + cleaningSession.RelevantTime().Month.ToString().PadLeft(2, '0')), PlatformSpecific.Instance.TimeToString(cleaningSession.RelevantTime()));
		}
		public static string LocalizedCleaningAreaText(this CleaningSession cleaningSession)
		{
			return string.Format(Language.Get("CleaningSession_Area"), cleaningSession.LocalizedAreaText(), CleaningSessionsHandler.LocalizedAreaUnitText);
		}

		public static string LocalizedCleaningDurationText(this CleaningSession cleaningSession)
		{
			// A missing duration is shown as zero minutes instead of throwing.
			if (cleaningSession.CleaningDuration != null) {
				return cleaningSession.CleaningDuration.Value.LocalizedCleaningDurationText();
			}
			return string.Format(Language.Get("TotalCleaning_DurationMinutes"), 0.ToString());
		}

		/// <summary>
		/// duration is in ticks. Days are folded into hours and seconds are dropped: 26h 5m gives
		/// Days=1, Hours=2, so hours=26; 59m 59s stays in the minutes form as 59.
		/// </summary>
		public static string LocalizedCleaningDurationText(this long duration)
		{
			var ts = TimeSpan.FromTicks(duration);
			int hours = ts.Hours + ts.Days * 24;
			int minutes = ts.Minutes;
			if (hours < 1)
			{
				return string.Format (Language.Get ("TotalCleaning_DurationMinutes"), minutes.ToString());
			}

			return string.Format(Language.Get("TotalCleaning_DurationHours"), hours.ToString(), minutes.ToString());
		}

		/// <summary>
		/// Unlike LocalizedCleaningDurationText, this one does not handle a null CleaningDuration.
		/// </summary>
		public static string LocalizedPromptCleaningDurationText(this CleaningSession cleaningSession)
		{
			return cleaningSession.CleaningDuration.Value.LocalizedPromptCleaningDurationText();
		}

		/// <summary>
		/// Same hour and minute split as LocalizedCleaningDurationText, but it uses the
		/// CleaningSession_* keys.
		/// </summary>
		public static string LocalizedPromptCleaningDurationText(this long duration)
		{
			var ts = TimeSpan.FromTicks(duration);
			int hours = ts.Hours + ts.Days * 24;
			int minutes = ts.Minutes;
			if (hours < 1)
			{
				return string.Format (Language.Get ("CleaningSession_Duration"), minutes.ToString());
			}

			return string.Format (Language.Get ("CleaningSession_DurationHours"), hours.ToString(), minutes.ToString());
		}

		/// <summary>
		/// Checks each axis separately with a strict bound, so it tests a square and not a circle.
		/// An offset of 0.29 on both X and Y, about 0.41 in a straight line, still counts as at the
		/// start.
		/// </summary>
		public static bool IsRobotAtStartPosition(this CleaningSession cleaningSession)
		{
			return (cleaningSession.RobotPose != null && cleaningSession.ChargerPose != null && Math.Abs (cleaningSession.RobotPose.X - cleaningSession.ChargerPose.X) < CHARGERDISTANCE && Math.Abs (cleaningSession.RobotPose.Y - cleaningSession.ChargerPose.Y) < CHARGERDISTANCE);
		}

		/// <summary>
		/// All must hold: no Completion, a map image either fetched or still fetching with a stream
		/// already present, and robot image coordinates.
		/// </summary>
		public static bool IsRobotCleaning(this CleaningSession cleaningSession)
		{
			CachedImage cachedImage = CleaningSessionsHandler.Instance.GetImage(cleaningSession.Id);

			if (cleaningSession.Completion == null)
			{
				if (cachedImage != null && (cachedImage.State == CachedImageStatus.fetched || (cachedImage.State == CachedImageStatus.fetching && cachedImage.ImageMemStream != null)))
				{
					if (cleaningSession.RobotPoseImageCoordinates != null)
					{
						return cleaningSession.IsLive ();
					}
				}
			}

			return false;
		}

		public static float RobotScaleFactor(this CleaningSession cleaningSession)
		{
			// The tolerance is divided by the world width of the map. A width of 2 gives 0.15; a
			// width of 10 gives 0.03, which is raised to 0.08. A zero width gives positive
			// infinity, which the clamp leaves as is.
			float scaleFactor = CHARGERDISTANCE / Math.Abs(cleaningSession.WorldBottomRight.X - cleaningSession.WorldTopLeft.X);

			if (scaleFactor < MINSCALE)
			{
				scaleFactor = MINSCALE;
			}

			return scaleFactor;
		}

		public static float? AreaInSquareFeet(this CleaningSession cleaningSession)
		{
			if (cleaningSession.AreaCovered != null)
			{
				// Multiplies by the square-metre to square-foot factor. The same factor appears in
				// LocalizedAreaText(float).
				return cleaningSession.AreaCovered * 10.76391f;
			}

			return null;
		}

		/// <summary>
		/// Returns AreaCovered in the unit the user selected, or null when it is unknown.
		/// </summary>
		public static float? Area(this CleaningSession cleaningSession)
		{
			if (cleaningSession.AreaCovered != null)
			{
				if(SharedDataManager.Instance.Data.UnitImperial)
				{
					return cleaningSession.AreaInSquareFeet ();
				} 

				return cleaningSession.AreaCovered;
			}

			return null;
		}
		public static float AreaRaw(this CleaningSession cleaningSession)
		{
			if (cleaningSession.AreaCovered != null)
			{
				return cleaningSession.AreaCovered.Value;
			}

			// new float() is 0, so an unknown area reads as zero.
			return new float();
		}

		public static string LocalizedPitstopsText(this CleaningSession cleaningSession)
		{
			int pitstopCount = 0;
			if (cleaningSession.PitstopCount != null) {
				pitstopCount = cleaningSession.PitstopCount.Value;
			}
			return string.Format(Language.Get("CleaningSession_Pitstops"), pitstopCount);
		}

		public static bool HasImage(this CleaningSession cleaningSession)
		{
			return !string.IsNullOrEmpty (cleaningSession.MapImageUrl);
		}

		public static string MessageText(this CleaningSession cleaningSession)
		{
			string messageText = "";

			// Normal shows an internal error first, then the completion reason, else the current
			// dashboard status key from the robot scope. Error shows "?" when there is no error
			// code. Any other message type yields an empty string.
			switch (cleaningSession.MessageType)
			{
			case CleaningSessionMessageType.Normal:
				{
					if (cleaningSession.RobotInternalError != null) {
						messageText = cleaningSession.RobotInternalError.Value.LocalizedText();
					} else if (cleaningSession.Completion != null) {
						messageText = cleaningSession.Completion.Value.LocalizedText();
					} else {
						messageText = Language.Get (RobotManager.Instance.Scope.DashboardStatusTextKey);
					}
					break;
				}
			case CleaningSessionMessageType.Error:
				{
					messageText = (cleaningSession.RobotInternalError != null) ? cleaningSession.RobotInternalError.Value.LocalizedText () : "?";

					break;
				}
			default:
				{
					break;
				}
			}

			return messageText;
		}

		public static string LocalizedText(this CleaningSessionCompletion completion)
		{
			return Language.Get("CleaningSessionCompletion_Value_" + completion.ToString());
		}

		public static string LocalizedText(this int error)
		{
			// Codes 10030 to 10041 inclusive share the text of 10026: 10035 looks up
			// "Error_10026".
			if (error >= 10030 && error <= 10041) {
				error = 10026;
			}

			return Language.Get("Error_" + error);
		}

		/// <summary>
		/// IsCompleted and IsLive are exact complements, both decided only by Completion.
		/// </summary>
		public static bool IsCompleted(this CleaningSession cleaningSession)
		{
			return (cleaningSession.Completion != null);
		}

		public static bool IsLive(this CleaningSession cleaningSession)
		{
			return (cleaningSession.Completion == null);
		}

		public static bool IsError(this CleaningSession cleaningSession)
		{
			return false;
		}

		public static DateTime RelevantTime(this CleaningSession cleaningSession)
		{
			// StartTime wins; EventTime.Value needs EventTime to be set when StartTime is null.
			return cleaningSession.StartTime ?? cleaningSession.EventTime.Value;
		}

		public static List<CleaningSession> CurrentMonth(this List<CleaningSession> cleaningSessions)
		{
			// Keeps sessions whose relevant time falls in the local calendar month and year of
			// today.
			return cleaningSessions.Where (cs => cs.RelevantTime().Year == DateTime.Today.Year && cs.RelevantTime().Month == DateTime.Today.Month).ToList ();
		}

		public static string LocalizedAreaAndUnitText(this List<CleaningSession> cleaningSessions)
		{
			// Sums CleanedArea, so completed sessions contribute the handler's values, and then
			// formats the total once in the user's unit.
			return cleaningSessions.Sum (cs => cs.CleanedArea ()).LocalizedAreaAndUnitText ();
		}

		public static string LocalizedAreaAndUnitText(this CleaningSession cleaningSession)
		{
			return cleaningSession.CleanedArea().LocalizedAreaAndUnitText();
		}

		public static string LocalizedAreaAndUnitText(this float area)
		{
			return string.Format("{0} {1}", area.LocalizedAreaText(), CleaningSessionsHandler.LocalizedAreaUnitText);
		}

		public static string LocalizedAreaText(this CleaningSession cleaningSession)
		{
			return cleaningSession.CleanedArea().LocalizedAreaText();
		}

		public static string LocalizedHeadlineText(this CleaningSession cleaningSession)
		{
			string returnValue = "";
			// Completed sessions show the completion reason plus an end-time line; live ones show
			// the dashboard status. A newline in the pitstop text becomes ": " so it stays on one
			// line.
			if (cleaningSession.Completion.HasValue)
			{
				returnValue = cleaningSession.Completion.Value.LocalizedText();
				returnValue = returnValue + "\n" + string.Format(Language.Get("CleaningSessionEnd_Text"), cleaningSession.LocalizedEndTimeText());
			} else {
				returnValue = Language.Get (RobotManager.Instance.Scope.DashboardStatusTextKey);
			}

			returnValue = returnValue + "\n" + cleaningSession.LocalizedPitstopsText().Replace ("\n", ": ");
			return returnValue;
		}

		public static string LocalizedDetailedInfoText(this CleaningSession cleaningSession)
		{
			// Joins the headline, duration and area texts, each turned into a single line by
			// replacing its inner newline.
			return cleaningSession.LocalizedHeadlineText() + "\n" + cleaningSession.LocalizedCleaningDurationText().Replace("\n", ": ") + "\n" + cleaningSession.LocalizedCleaningAreaText().Replace("\n", ": ");
		}

		public static string LocalizedAreaText(this float area)
		{
			// Conversion happens before the threshold check: 12 m² in imperial becomes about 129.2
			// and prints as "129", while 9.5 m² in metric prints as "9.5".
			if(SharedDataManager.Instance.Data.UnitImperial)
			{
				area *= 10.76391f;
			}

			if (area >= 100) {
				return area.ToString ("n0");
			}

			return area.ToString ("n1");
		}

		/// <summary>
		/// Returns null when the session has no persistent map id or when InteractiveMapsHandler
		/// has no map with that id.
		/// </summary>
		public static string PersistentMapName(this CleaningSession cleaningSession)
		{
			if (String.IsNullOrEmpty (cleaningSession.PersistentMapId)) {
				return null;
			}

			InteractiveMapDetailed map = InteractiveMapsHandler.MapWithId (cleaningSession.PersistentMapId);
			if (map == null)
			{
				return null;
			}
			return map.Name;
		}
	}
}
