/*
 * Keeps a per-robot list of cleaning sessions in step with a cloud subscription, together with a
 * map image and per-zone cleaning status for each session. Subscribe registers a callback or an
 * action and starts the subscription. OnUpdate then merges each incoming batch into the list of
 * the robot currently in scope, records the added, updated and deleted ids in an Update, notifies
 * listeners and only then starts any needed image fetches, which report completion through the
 * same notification path. The constructor watches the robot's dashboard status to re-announce the
 * live session, and watches the cloud connection to restart the subscription when it returns while
 * subscribed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Bratazo.Common.CleaningSessions;
using Bratazo.Common.InteractiveMaps;
using TelsaRio.Common.Common;
using TelsaRio.Common.Functionallity;
using TelsaRio.Common.InteractiveMaps;

namespace TelsaRio.Common.CleaningSessions
{
    public class CleaningSessionsHandler : INotifyPropertyChanged
    {
        /// <summary>
        /// Shape in which the robot manager delivers a batch of sessions with an optional server
        /// timestamp.
        /// </summary>
        public delegate void CloudUpdateCallback(List<CleaningSession> sessions, DateTime? timestamp);
        public delegate void UpdateCallback(Update update);

        /// <summary>
        /// Ids changed by one notification. OnUpdate walks each batch in reverse and inserts at
        /// index 0, so these lists end up in the batch's original order.
        /// </summary>
        public class Update
        {
            public List<string> Added = new List<string>();
            public List<string> Updated = new List<string>();
            public List<string> Deleted = new List<string>();
        }

        /// <summary>
        /// Zone statuses arrive as integers and are cast straight to this enum, so the numbers must
        /// keep these values.
        /// </summary>
        public enum ZoneCleaningStatus
        {
            Undefined = 0,
            Idle = 1,
            Approaching = 2,
            Started = 3,
            Finished = 4,
            Abandoned = 5,
            Terminated = 6
        }

        /// <summary>
        /// A session zone plus its current cleaning status, which starts as Idle until a zone
        /// status for it arrives.
        /// </summary>
        public class ZoneCleaning : CleaningSessionZone
        {
            public ZoneCleaning(CleaningSessionZone cleaningSessionZone)
            {
                Id = cleaningSessionZone.Id;
                Name = cleaningSessionZone.Name;
                Type = cleaningSessionZone.Type;
                Vertices = cleaningSessionZone.Vertices;
            }

            public ZoneType ZoneType => (ZoneType)Type;

            public ZoneCleaningStatus Status { get; set; } = ZoneCleaningStatus.Idle;
        }

        public class PeriodCleaningSessions
        {
            public string Name;
            public List<CleaningSession> CleaningSessions = new List<CleaningSession>();
        }

        #region properties
        /// <summary>
        /// Created lazily on first access, with IsLANNEREL set to false.
        /// </summary>
        private static CleaningSessionsHandler instance;
        public static CleaningSessionsHandler Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CleaningSessionsHandler { IsLANNEREL = false };
                }

                return instance;
            }
        }

        /// <summary>
        /// The two listener slots: OnUpdate merges a batch only when at least one is set, and
        /// ClearCache and UnsubscribeAll clear both.
        /// </summary>
        private UpdateCallback callback;
        /// <summary>
        /// Timestamp of the previous batch, used only to log the gap between batches.
        /// </summary>
        private DateTime? LastUpdate;
        private Action UpdateAction;

        public static string LocalizedAreaUnitText => Language.Get(SharedDataManager.Instance.Data.UnitImperial ? "AreaUnit_Value_Imperial" : "AreaUnit_Value_Metric");

        public static string InvalidId => "Invalid";

        /// <summary>
        /// Sessions keyed by robot id. CleaningSessions hands out the list of the robot currently
        /// in scope, creating an empty one on first access, so changing robots switches lists
        /// without discarding the others.
        /// </summary>
        private Dictionary<string, List<CleaningSession>> AllCleaningSessions = new Dictionary<string, List<CleaningSession>>();
        public List<CleaningSession> CleaningSessions
        {
            get
            {
                if (!AllCleaningSessions.ContainsKey(RobotManager.Instance.Scope.RobotId))
                {
                    AllCleaningSessions[RobotManager.Instance.Scope.RobotId] = new List<CleaningSession>();
                }

                return AllCleaningSessions[RobotManager.Instance.Scope.RobotId];
            }
        }

        public CleaningSession LiveCleaningSession => CleaningSessions.FirstOrDefault(cs => cs.IsLive());
        /// <summary>
        /// Prefers the live session; otherwise takes the first session in list order whose raw area
        /// exceeds 0.1, or null if none does. Example: with no live session and areas 0.0, 3.5 and
        /// 7.2, the 3.5 session is returned.
        /// </summary>
        public CleaningSession CleaningSession
        {
            get
            {
                var cleaningSession = LiveCleaningSession;
                if (cleaningSession == null)
                {
                    if (CleaningSessions.Any(cs => cs.AreaRaw() > 0.1))
                    {
                        cleaningSession = CleaningSessions.First(cs => cs.AreaRaw() > 0.1);
                    }
                }
                return cleaningSession;
            }
        }

        /// <summary>
        /// Set by Subscribe(UpdateCallback) and cleared by UnsubscribeAll; the connection handler
        /// restarts the subscription only while it is true.
        /// </summary>
        private bool IsSubscribing { get; set; }
        public bool IsLANNEREL { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsConnected { get; private set; }

        /// <summary>
        /// Images keyed by session id. Version holds the map image URL an image was made for, so a
        /// different URL on the session marks it as outdated.
        /// </summary>
        public Dictionary<string, CachedImage> CachedImages = new Dictionary<string, CachedImage>();

        /// <summary>
        /// Zone cleanings keyed by session id, built once per session by CacheZonesCleanings and
        /// then updated with statuses.
        /// </summary>
        public Dictionary<string, List<ZoneCleaning>> ZoneCleanings = new Dictionary<string, List<ZoneCleaning>>();

        readonly List<IDisposable> bindings = new List<IDisposable>();

        #endregion

        #region Constructor

        /// <summary>
        /// IsConnected starts as true before any connection report arrives.
        /// </summary>
        private CleaningSessionsHandler()
        {
            IsConnected = true;
            // When the dashboard status text changes, the live session is reported as updated so
            // listeners redraw it; this is skipped when there is no listener or no live session.
            bindings.Add(new PropertySubscriber<RobotScope, string>(RobotManager.Instance.Scope, e => e.DashboardStatusTextKey).OnUpdate(value =>
            {
                if (callback != null || UpdateAction != null)
                {
                    if (LiveCleaningSession != null)
                    {
                        var update = new Update();
                        update.Updated.Add(LiveCleaningSession.Id);
                        Invoke(update);
                    }
                }
            }));

            // Publishes each connection change to bound views and, on reconnect while
            // IsSubscribing is set, restarts the subscription for the shared robot id with
            // OnUpdate.
            bindings.Add(new PropertySubscriber<RobotManager, bool>(RobotManager.Instance, a => a.IsCloudClientConnected).OnUpdate(value =>
            {
                ConsoleEx.WriteLine($"{value}");
                IsConnected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsConnected)));
                if (IsConnected)
                {
                    if (IsSubscribing)
                    {
                        RobotManager.Instance.StartSubscription(
                            SharedDataManager.Instance.Data.RobotID,
                            new CloudUpdateCallback(OnUpdate));
                    }
                }
            }));
        }
        #endregion

        /// <summary>
        /// Drops every robot's sessions and images and both listeners; ZoneCleanings, LastUpdate
        /// and the running subscription are left as they are.
        /// </summary>
        public void ClearCache()
        {
            AllCleaningSessions = new Dictionary<string, List<CleaningSession>>();

            CachedImages = new Dictionary<string, CachedImage>();

            callback = null;
            UpdateAction = null;
        }

        /// <summary>
        /// The callback receives the id lists, while the action only learns that something changed.
        /// </summary>
        private void Invoke(Update update)
        {
            callback?.Invoke(update);
            UpdateAction?.Invoke();
        }

        /// <summary>
        /// Being async void, callers cannot await it. On success it reports the image's session id
        /// as updated; any exception is logged locally and to the cloud instead of propagating.
        /// </summary>
        private async void FetchImage(CachedImage cachedImage)
        {
            try
            {
                ConsoleEx.WriteLine("============================================");
                await cachedImage.FetchImage();
                var update = new Update();
                update.Updated.Add(cachedImage.Id);
                Invoke(update);
            }
            catch (Exception e)
            {
                ConsoleEx.WriteLine(e, "");
                ConsoleEx.LogInCloud(e);
            }
        }

        /// <summary>
        /// Looks up by id only, without comparing versions, and returns null when nothing is
        /// cached.
        /// </summary>
        public CachedImage GetImage(string cleaningSessionId)
        {
            if (!CachedImages.ContainsKey(cleaningSessionId))
            {
                return null;
            }

            return CachedImages[cleaningSessionId];
        }

        /// <summary>
        /// Sets the static image width to 1024, replaces any earlier callback and starts the
        /// subscription for the shared robot id. The returned list is the current robot's list
        /// object, which later batches change in place until ClearCache replaces the dictionary.
        /// </summary>
        public List<CleaningSession> Subscribe(UpdateCallback callback)
        {
            CachedImage.Width = 1024;
            this.callback = callback;
            IsSubscribing = true;

            RobotManager.Instance.StartSubscription(
                SharedDataManager.Instance.Data.RobotID,
                new CloudUpdateCallback(OnUpdate));

            return CleaningSessions;
        }

        /// <summary>
        /// Replaces any earlier action and subscribes for the given robot id; the callback,
        /// IsSubscribing and the image width are left unchanged, so a reconnect restarts this
        /// subscription only if IsSubscribing is already set.
        /// </summary>
        public void Subscribe(string robotID, Action action)
        {
            UpdateAction = action;
            RobotManager.Instance.StartSubscription(
                robotID,
                new CloudUpdateCallback(OnUpdate));
        }

        private void OnUpdate2(List<CleaningSession> sessions, DateTime? timestamp)
        {
            CleaningSession first = sessions.First();
            UpdateAction();
        }

        /// <summary>
        /// Stops the subscription and clears both listeners and the flag, so later reconnects do
        /// not restart it; cached sessions and images stay.
        /// </summary>
        public void UnsubscribeAll()
        {
            IsSubscribing = false;

            RobotManager.Instance.StopSubscription();
            callback = null;
            UpdateAction = null;
        }

        public void Unsubscribe(UpdateCallback callback)
        {
            UnsubscribeAll();
        }

        #region Subscription handling
        /// <summary>
        /// Merges one batch into the current robot's list. Known sessions are replaced at their
        /// position or removed on Delete; unknown sessions are inserted at the front only when
        /// their action is Update. Because the batch is walked last to first, its first element
        /// ends up first in the list.
        /// </summary>
        private void OnUpdate(List<CleaningSession> sessions, DateTime? timestamp)
        {
            // The format "m' 's's'" prints minutes and seconds, so a 2 min 5 s gap logs "2 5s"; it
            // is empty for the first timed batch and "Error" when the batch has no timestamp.
            var timeDelta = LastUpdate.HasValue && timestamp.HasValue ? (timestamp.Value - LastUpdate.Value).ToString("m' 's's'", CultureInfo.InvariantCulture) : timestamp.HasValue ? "" : "Error";
            ConsoleEx.WriteLine($"+++++++++++++++++++++++++++++++++++++++++++++++ {timeDelta} {string.Join(",", sessions.Select(s => s.Id + (s.IsLive() ? "#" : "")))}");
            if (timestamp.HasValue)
            {
                LastUpdate = timestamp.Value;
            }

            // With no listener the whole batch is skipped, including zone statuses and images,
            // although LastUpdate has already advanced.
            if (callback != null || UpdateAction != null)
            {
                var update = new Update();
                var needData = new List<string>();

                // Walks a copy of the batch from last to first.
                foreach (var session in sessions.ToList().AsEnumerable().Reverse())
                {
                    var id = session.Id;
                    // SingleOrDefault throws if the list holds an id twice; each branch below
                    // removes an existing entry before inserting, keeping ids unique.
                    var current = CleaningSessions.SingleOrDefault(s => s.Id == id);
                    if (current != null)
                    {
                        if (session.Action == CleaningSessionAction.Delete)
                        {
                            CleaningSessions.Remove(current);
                            update.Deleted.Add(id);
                        }
                        else
                        {
                            // The else branch covers an id that appears twice in one batch. For a
                            // batch [A, A] with A unknown, the later A is inserted first and then
                            // swapped for the earlier A, which stays at the front and is counted
                            // once as added.
                            if (!update.Added.Contains(id))
                            {
                                CleaningSessions[CleaningSessions.IndexOf(current)] = session;
                                update.Updated.Insert(0, id);
                            }
                            else
                            {
                                CleaningSessions.Remove(current);
                                update.Added.Remove(id);
                                CleaningSessions.Insert(0, session);
                                update.Added.Insert(0, id);
                            }
                        }
                    }
                    else if (session.Action == CleaningSessionAction.Update)
                    {
                        CleaningSessions.Insert(0, session);
                        update.Added.Insert(0, id);
                    }

                    // Zone data is cached for every non-Delete session, even one that was ignored
                    // above.
                    if (session.Action != CleaningSessionAction.Delete)
                    {
                        CacheZonesCleanings(session);
                    }

                    // A Delete drops the image. A changed MapImageUrl on a session that has an
                    // image stores the new URL as Version and queues a fetch. A new Update session
                    // always gets an entry, but a fetch is queued only if it has an image.
                    if (CachedImages.ContainsKey(id))
                    {
                        if (session.Action == CleaningSessionAction.Delete)
                        {
                            CachedImages.Remove(id);
                            needData.Remove(id);
                        }
                        else if (session.HasImage() && CachedImages[id].Version != session.MapImageUrl)
                        {
                            CachedImages[id].Version = session.MapImageUrl;
                            needData.Add(session.Id);
                        }
                    }
                    else if (session.Action == CleaningSessionAction.Update)
                    {
                        CachedImages[id] = new CachedImage(id, session.MapImageUrl);
                        if (session.HasImage())
                        {
                            needData.Add(id);
                        }
                    }
                }

                ConsoleEx.WriteLine($"CleaningSessions: {string.Join(",", CleaningSessions.Select(s => s.Id + (s.IsLive() ? "#" : "")))}");
                // Listeners are notified before any fetch starts, and each finished fetch sends
                // its own notification later.
                Invoke(update);

                foreach (var id in needData)
                {
                    FetchImage(CachedImages[id]);
                }
            }
        }
        #endregion

        /// <summary>
        /// Builds the zone list once per session id from its Zones, so later batches with different
        /// zones do not rebuild it, and then applies each ZoneStatus by zone id. Statuses for a
        /// session with no cached list are only logged.
        /// </summary>
        public void CacheZonesCleanings(CleaningSession cleaningSession)
        {
            if (cleaningSession == null)
            {
                return;
            }

            if (cleaningSession.Zones != null &&            // the provided session should have (had) zones
                cleaningSession.Zones.Any() &&
                !ZoneCleanings.ContainsKey(cleaningSession.Id))         // this cleaning sesison id is not cached yet
            {
                ZoneCleanings[cleaningSession.Id] = new List<ZoneCleaning>();
                cleaningSession.Zones.ForEach(z => ZoneCleanings[cleaningSession.Id].Add(new ZoneCleaning(z)));
            }

            if (cleaningSession.ZoneStatus != null && cleaningSession.ZoneStatus.Any())             // the provided session should have zone stati
            {
                if (ZoneCleanings.ContainsKey(cleaningSession.Id))
                {                                                   // the provided cleaning sesison id is cached already
                    cleaningSession.ZoneStatus.ForEach(zs =>        // go through all zone stati in the the provided session
                    {
                        // SingleOrDefault throws if two cached zones share an id.
                        var zc = ZoneCleanings[cleaningSession.Id].SingleOrDefault(c => c.Id == zs.Id);       // search for cached zone cleaning by id
                        if (zc != null)
                        {
                            // Only a changed status is logged, taking the zone's name from the
                            // zone itself, else from the matching zone of the session's persistent
                            // map, else from a placeholder text.
                            if ((int)zc.Status != zs.Status)
                            {
                                string zoneName = zc.Name;
                                if (string.IsNullOrEmpty(zoneName))
                                {
                                    InteractiveMapDetailed map = InteractiveMapsHandler.CurrentInstance().DetailedMaps.SingleOrDefault(m => m.Id == cleaningSession.PersistentMapId);
                                    if (map == null)
                                    {
                                        zoneName = "No map found";
                                    }
                                    else
                                    {
                                        Zone zone = map.Zones.SingleOrDefault(z => z.Id == zc.Id);
                                        if (zone == null)
                                        {
                                            zoneName = "No zone found";
                                        }
                                        else
                                        {
                                            zoneName = zone.Name;
                                        }
                                    }
                                }
                                ConsoleEx.WriteLine($"Zone {zoneName} status {zc.Status} -> {(ZoneCleaningStatus)zs.Status}({zs.Status})");
                                ConsoleEx.Log($"Zone {zoneName} status {zc.Status} -> {(ZoneCleaningStatus)zs.Status}({zs.Status})");
                            }

                            // The status is assigned even when unchanged, and a number outside the
                            // enum is stored as its raw value.
                            zc.Status = (ZoneCleaningStatus)zs.Status;
                        }
                        else
                        {                                                   // no casched zone cleaning found for the given cleaning session id
                            ConsoleEx.WriteLine("???????????????????????????????");
                        }
                    });
                }
                else
                {                                                       // the provided cleaning sesison id is not cached yet
                    ConsoleEx.WriteLine("???????????????????????????????");
                }
            }
        }

        /// <summary>
        /// Returns the cached image only while its Version equals the session's current
        /// MapImageUrl. Otherwise it replaces the entry with a new image and starts fetching it,
        /// returning that image before the fetch completes.
        /// </summary>
        public CachedImage GetImage(CleaningSession cleaningSession)
        {
            if (CachedImages.ContainsKey(cleaningSession.Id))
            {
                var ci = CachedImages[cleaningSession.Id];
                if (ci.Version == cleaningSession.MapImageUrl)
                {
                    return ci;
                }
            }

            var image = new CachedImage(cleaningSession.Id, cleaningSession.MapImageUrl);
            CachedImages[cleaningSession.Id] = image;
            FetchImage(image);

            return image;
        }
    }
}
