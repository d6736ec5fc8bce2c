/*
 * Keeps one handler per robot id, each holding that robot's detailed interactive maps and a GUI
 * map list built on demand. Maps are requested, updated and deleted through Cloud. The static
 * constructor sets up three triggers: a new robot id requests its maps, a cloud reconnect sends
 * queued map updates and requests the current robot's maps, and entering the foreground requests
 * them again. SetMaps merges an incoming map list, removing maps that are no longer present and
 * adding each incoming map, then notifies GuiMaps when anything changed. Map updates wait in the
 * static LocalChanges queue, keyed by robot and map id and mirrored into SharedDataManager's data.
 */
using System;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.Functionallity;
using System.Collections.Generic;
using System.Linq;
using TelsaRio.Common.Common;
using System.ComponentModel;
using Bratazo.Common.InteractiveMaps;
using Newtonsoft.Json;

namespace TelsaRio.Common.InteractiveMaps
{
    public class InteractiveMapsHandler : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string RobotID { get; private set;}

        /// <summary>
        /// Stays null until GuiMaps is first read. After that SetMaps keeps it in step with
        /// incoming maps.
        /// </summary>
        private List<GuiMap> _guiMaps;
        public List<GuiMap> GuiMaps { 
            get{
                if(_guiMaps == null){
                    _guiMaps = DetailedMaps.GuiMaps();
                }
                return _guiMaps;
            }
        }

        public List<InteractiveMapDetailed> DetailedMaps { get; set; }

        public int NumberOfMapSlots { get; set; }

        public bool CanKeep
        {
            // For example, with 3 slots and 2 kept maps this is true; with 3 kept maps it is
            // false.
            get => DetailedMaps.Where(m => m.Keep).Count() < NumberOfMapSlots;
        }

        public bool HasInstatiatedGuiMaps{
            get => _guiMaps != null;
        }

        /// <summary>
        /// Holds the static subscriptions so they stay referenced for as long as the type is
        /// loaded.
        /// </summary>
        private static readonly List<IDisposable> bindings = new List<IDisposable>();

        /// <summary>
        /// Private: handlers are only created through Instance(robotID).
        /// </summary>
        private InteractiveMapsHandler(string robotID)
        {
            RobotID = robotID;
            NumberOfMapSlots = 3;
            _guiMaps = null;
            DetailedMaps = new List<InteractiveMapDetailed>();
            NotifyPropertyChanged(nameof(GuiMaps));
        }

        public async void SetMaps(List<InteractiveMap> maps)
        {
            // A call that arrives while an earlier merge is still awaiting is dropped, not queued.
            // A null list is ignored.
            if (maps == null || imBusy)
            {
                return;
            }
            try
            {
                imBusy = true;
                // Maps held now whose id is missing from the incoming list.
                List<InteractiveMapDetailed> deleteMaps = DetailedMaps.Where(e => !maps.Any(n => n.Id == e.Id)).ToList();
                bool guiMapsPropertyChanged = deleteMaps.Any();
                deleteMaps.ForEach(map => {
                    // GuiMaps is only touched once it exists; reading it here would otherwise
                    // build it.
                    if (HasInstatiatedGuiMaps){
                        GuiMap oldGuiMap = GuiMaps.SingleOrDefault(m => m.Id == map.Id);
                        if (oldGuiMap != null)
                        {
                            GuiMaps.Remove(oldGuiMap);
                        }
                    }
                    DetailedMaps.Remove(map);
                });
                for (int i = 0; i < maps.Count; i++)
                {
                    if (HasInstatiatedGuiMaps){
                        // On the GUI path a change counts only when AddGuiMap reports one. The
                        // detailed path always counts as a change.
                        if (await GuiMaps.AddGuiMap(maps[i], RobotID)) guiMapsPropertyChanged = true;
                    }
                    else {
                        await DetailedMaps.AddMap(maps[i], RobotID);
                        guiMapsPropertyChanged = true;
                    }
                }
                if (guiMapsPropertyChanged)
                {
                    NotifyPropertyChanged(nameof(GuiMaps));
                }
            }
            catch (Exception e)
            {
                e.Log();
            }
            finally
            {
                // Reset in finally so a failed merge does not block later calls.
                imBusy = false;
            }
        }

        public void SortDetailedMaps(){
            // Newest first by Timestamp. This replaces the list reference, and _guiMaps is not
            // rebuilt here.
            DetailedMaps = DetailedMaps.OrderByDescending(m => m.Timestamp).ToList();
        }

        public void GetMaps()
        {
            Cloud.GetInteractiveMaps(RobotID);
        }

        /// <summary>
        /// Returns true whether or not the id is found. The map is not removed from DetailedMaps
        /// here.
        /// </summary>
        public bool DeleteMap(string mapId)
        {
            InteractiveMapDetailed map = DetailedMaps.SingleOrDefault(m => m.Id == mapId);
            if (map != null)
            {
                Cloud.DeleteInteractiveMap(RobotID, map);
            }
            return true;
        }

        private List<MapPoint> Rectangle(MapPoint topLeft, MapPoint bottomRight)
        {
            // Corners in order: topLeft, the point with topLeft's X and bottomRight's Y,
            // bottomRight, then the point with bottomRight's X and topLeft's Y.
            return new List<MapPoint>
            {
                topLeft,
                new MapPoint(topLeft.X, bottomRight.Y),
                bottomRight,
                new MapPoint(bottomRight.X, topLeft.Y)
            };
        }

        public GuiMap GuiMapWithID(string mapID)
        {
            return GuiMaps.SingleOrDefault(map => map.Id == mapID);
        }

        #region singleton

        static InteractiveMapsHandler()
        {
            LocalChanges = SharedDataManager.Instance.Data.InteractiveMapsLocalChanges;
            Instances = new Dictionary<string, InteractiveMapsHandler>();
            bindings.Add(new PropertySubscriber<RobotScope, string>(RobotManager.Instance.Scope, e => e.RobotId).OnUpdate(value =>
            {
                // An empty robot id does not trigger a request.
                if (!string.IsNullOrEmpty(value))
                {
                    Cloud.GetInteractiveMaps(value);
                }
            }));
            bindings.Add(new PropertySubscriber<RobotManager, bool>(RobotManager.Instance, e => e.IsCloudClientConnected).OnUpdate(value =>{
                if (value)
                {
                    InteractiveMapsHandler instance = CurrentInstance();
                    if (instance != null){
                        // Queued updates are sent before the maps are requested again.
                        if (LocalChanges.Any()){
                            SendLocalChanges();
                        }
                        Cloud.GetInteractiveMaps(instance.RobotID);
                    }
                }
            }));

            AppEvents.Instance.OnWillEnterForeground += HandleOnWillEnterForeground;
        }
        /// <summary>
        /// Empty on purpose: calling any static member runs the static constructor, which sets up
        /// the subscriptions.
        /// </summary>
        public static void Start(){
            
        }
        public static Dictionary<string, InteractiveMapsHandler> Instances { get; private set; }
        public static InteractiveMapsHandler Instance(string robotID){
            // Creates a handler the first time a robot id is seen; nothing here removes handlers.
            // A null id makes the Dictionary throw.
            if (!Instances.ContainsKey(robotID)){
                Instances[robotID] = new InteractiveMapsHandler(robotID);
            }
            return Instances[robotID];
        }

        public static InteractiveMapsHandler CurrentInstance(){
            if (string.IsNullOrEmpty(RobotManager.Instance.Scope.RobotId)){
                return null;
            }
            return Instance(RobotManager.Instance.Scope.RobotId);
        }

        public static InteractiveMapsHandler InstanceWithMap(string mapId){
            // Returns the first handler whose detailed maps contain the id; the order of
            // dictionary keys is not specified.
            foreach (string robotId in Instances.Keys){
                if (Instance(robotId).DetailedMaps.Any(m => m.Id == mapId)){
                    return Instance(robotId);
                }
            }
            return null;
        }
        public static InteractiveMapDetailed MapWithId(string mapId){
            InteractiveMapsHandler instance = InstanceWithMap(mapId);
            if (instance == null){
                return null;
            }
            return instance.DetailedMaps.SingleOrDefault(m => m.Id == mapId);
        }
        #endregion


        private bool imBusy;

        public static List<LocalChange> LocalChanges = new List<LocalChange>();

        private static void HandleOnWillEnterForeground(System.Object sender, EventArgs e){
            InteractiveMapsHandler instance = CurrentInstance();
            if (instance != null){
                Cloud.GetInteractiveMaps(instance.RobotID);
            }
        }

        public static void AddLocalChange(string robotID, InteractiveMap map){
            // Keyed on both robot and map id, so a newer update to the same map replaces the
            // queued one.
            LocalChange currentChange = LocalChanges.SingleOrDefault(change => change.RobotID == robotID && change.Map.Id == map.Id);
            if (currentChange != null){
                LocalChanges.Remove(currentChange);
            }
            LocalChanges.Add(new LocalChange{
                RobotID = robotID,
                Map = map
            });
            SharedDataManager.Instance.Data.InteractiveMapsLocalChanges = LocalChanges;
        }
        private static void SendLocalChanges(){
            // Swaps in an empty queue and stores it before sending the old entries.
            List<LocalChange> localChanges = LocalChanges;
            LocalChanges =  new List<LocalChange>();
            SharedDataManager.Instance.Data.InteractiveMapsLocalChanges = LocalChanges;
            localChanges.ForEach(localChange => {
                Cloud.UpdateInteractiveMap(localChange.RobotID, localChange.Map);
            });
        }
        public class LocalChange{
            public string RobotID { get; set; }
            public InteractiveMap Map { get; set; }
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
