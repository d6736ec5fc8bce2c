/*
 * Keeps a robot's cleaning schedule in two forms, a legacy per-day object and a V2 list of
 * entries, and works out when the next cleaning is due. Whether the InteractiveMaps capability is
 * active decides which form is used. LoadSchedule copies the active form into the editable
 * Schedule property, and SaveSchedule writes it back. Saving goes through setters that raise
 * change notifications, recompute NextScheduledCleaning and then notify RobotManager
 * asynchronously. Per-robot V2 schedules waiting to go to the cloud are queued in the static
 * LocalChanges list, which is mirrored into SharedDataManager's data; a send that fails puts its
 * entry back in the queue.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Bratazo.Common.InteractiveMaps;
using BratazoCloud.Common.Models.Robot;
using TelsaRio.Common.Capabilities;
using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.InteractiveMaps;
using TelsaRio.Common.RobotCommunications;

namespace TelsaRio.Common.Functionallity
{
    public class CleaningSchedule : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Shared queue of unsent V2 schedules, with at most one entry per robot when filled
        /// through AddLocalChange.
        /// </summary>
        public static List<LocalChange> LocalChanges = new List<LocalChange>();

        static CleaningSchedule()
        {
            // Replaces the initializer's empty list with the list held in SharedDataManager's
            // data, so entries stored there become the queue.
            LocalChanges = SharedDataManager.Instance.Data.CleaningScheduleLocalChanges;
        }

        /// <summary>
        /// Not a stored singleton: it returns whatever schedule the current robot scope holds, so
        /// the result follows scope changes.
        /// </summary>
        public static CleaningSchedule Instance {
            get {
                return RobotManager.Instance.Scope.CleaningSchedule;
            }
        }

        private RobotScheduleObject _robotSchedule = new RobotScheduleObject();

        public bool HasScheduleV2LocalChanges { get; set; }
        public Bratazo.Common.InteractiveMaps.ScheduleV2 Schedule { get; private set; }
        /// <summary>
        /// Null is turned into an empty object so the Monday to Sunday getters below always have
        /// something to read. The recompute afterwards can raise a second notification for
        /// NextScheduledCleaning.
        /// </summary>
        public RobotScheduleObject RobotSchedule
        {
            get
            {
                return _robotSchedule;
            }
            set
            {
                if (value == null)
                {
                    _robotSchedule = new RobotScheduleObject();
                }
                else
                {
                    _robotSchedule = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RobotSchedule)));
                NextScheduledCleaning = GetNextScheduledCleaning();
            }
        }

        /// <summary>
        /// Null means no V2 schedule has been assigned or built yet. GetNextScheduledCleaning tests
        /// this field, not the property, to pick its legacy or V2 branch.
        /// </summary>
        private Bratazo.Common.InteractiveMaps.ScheduleV2 _robotSchedule2 { get; set; }
        public Bratazo.Common.InteractiveMaps.ScheduleV2 RobotSchedule2
        {
            get
            {
                // Builds a default on first read: an enabled schedule with seven disabled entries
                // at 09:00. Entry i marks only weekday index i and gets its own new GUID.
                if(_robotSchedule2 == null){
                    _robotSchedule2 = new Bratazo.Common.InteractiveMaps.ScheduleV2();
                    _robotSchedule2.Enabled = true;
                    _robotSchedule2.Entries = new List<Bratazo.Common.InteractiveMaps.ScheduleV2Entry>();
                    for (int i = 0; i < 7;i++){
                        Bratazo.Common.InteractiveMaps.ScheduleV2Entry emptyEntry = new Bratazo.Common.InteractiveMaps.ScheduleV2Entry();
                        emptyEntry.Enabled = false;
                        emptyEntry.GoZoneIds = new List<string>();
                        emptyEntry.Hour = 9;
                        emptyEntry.Minute = 0;
                        emptyEntry.Id = Guid.NewGuid().ToString();
                        emptyEntry.PersistentMapId = null;
                        emptyEntry.Repeat = Bratazo.Common.InteractiveMaps.ScheduleV2Repeat.EveryWeek;
                        emptyEntry.PowerModes = null;
                        emptyEntry.WeekDays[i] = true;
                        _robotSchedule2.Entries.Add(emptyEntry);
                    }
                }
                else {
                    // Existing schedules get empty lists in place of null GoZoneIds, so callers
                    // can enumerate the zones without null checks.
                    _robotSchedule2.Entries.ForEach(entry => {
                        if (entry.GoZoneIds == null)
                        {
                            entry.GoZoneIds = new List<string>();
                        }
                    });
                }
                return _robotSchedule2;
            }
            set
            {
                // Assigning an equal value does nothing, so no notification is raised and the next
                // cleaning is not recomputed.
                if (value != _robotSchedule2)
                {
                    _robotSchedule2 = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RobotSchedule2)));
                    NextScheduledCleaning = GetNextScheduledCleaning();
                }
            }
        }

        public RobotScheduleObject.Day Monday
        {
            get
            {
                return RobotSchedule.Monday;
            }
        }

        public RobotScheduleObject.Day Tuesday
        {
            get
            {
                return RobotSchedule.Tuesday;
            }
        }

        public RobotScheduleObject.Day Wednesday
        {
            get
            {
                return RobotSchedule.Wednesday;
            }
        }

        public RobotScheduleObject.Day Thursday
        {
            get
            {
                return RobotSchedule.Thursday;
            }
        }

        public RobotScheduleObject.Day Friday
        {
            get
            {
                return RobotSchedule.Friday;
            }
        }

        public RobotScheduleObject.Day Saturday
        {
            get
            {
                return RobotSchedule.Saturday;
            }
        }

        public RobotScheduleObject.Day Sunday
        {
            get
            {
                return RobotSchedule.Sunday;
            }
        }

        public void LoadSchedule(){
            // Schedule is either a clone of the V2 schedule or a conversion of the legacy object.
            // Edits to it reach the robot only through SaveSchedule.
            if (CapabilitiesExtensions.IsActive(Capability.InteractiveMaps)) {
                Schedule = RobotSchedule2.Clone();
            }
            else {
                Schedule = RobotSchedule.ToScheduleV2();   
            }
        }

        /// <summary>
        /// Expects LoadSchedule to have set Schedule first. On the V2 path RobotSchedule2 is then
        /// the same object as Schedule, so later edits to Schedule also show up in RobotSchedule2.
        /// </summary>
        public void SaveSchedule(){
            if (CapabilitiesExtensions.IsActive(Capability.InteractiveMaps)) {
                RobotSchedule2 = Schedule;
                CommitLocalChanges2();
            }else{
                RobotSchedule = Schedule.ToRobotScheduleObject();
                CommitLocalChanges();
            }
        }

        private async void CommitLocalChanges(){
            // A null property name tells listeners that every property may have changed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
            try
            {
                // Runs as async void: callers cannot await the result, and a failure is only
                // written out here.
                await RobotManager.Instance.OnScheduleLocalChangesAsync();
            }
            catch(Exception e)
            {
                e.WriteLine();
            }
        }

        private async void CommitLocalChanges2(){
            ConsoleEx.Log();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
            try
            {
                await RobotManager.Instance.OnScheduleV2LocalChangesAsync();
            }
            catch(Exception e)
            {
                e.WriteLine();
            }
        }

        private CleaningDay _nextScheduledCleaning { get; set; }

        public CleaningDay NextScheduledCleaning {
            get {
                return _nextScheduledCleaning;
            }
            set {
                // CleaningDay does not override equality, so references are compared.
                // GetNextScheduledCleaning returns a new object each time, so every recompute
                // notifies unless both values are null.
                if (value != _nextScheduledCleaning) {
                    _nextScheduledCleaning = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NextScheduledCleaning)));
                }
            }
        }

        /// <summary>
        /// One queued V2 schedule for one robot id.
        /// </summary>
        public class LocalChange{
            public string RobotID { get; set; }
            public Bratazo.Common.InteractiveMaps.ScheduleV2 Schedule { get; set; }
        }

        /// <summary>
        /// DayOfWeek is a weekday index from 0 to 6; DaysFromNow is the number of days from today.
        /// </summary>
        public class CleaningDay{
            public bool Enabled { get; set; }
            public int Hour { get; set; }
            public int Minute { get; set; }
            public int DayOfWeek { get; set; }
            public int DaysFromNow { get; set; }
        }

        private CleaningDay GetCleaningDay(int daysFromNow)
        {
            CleaningDay cleaningDay = new CleaningDay();
            cleaningDay.DaysFromNow = daysFromNow;
            // Wraps around the week. For example, if today maps to 5 and daysFromNow is 3, the
            // result is (5 + 3) % 7 = 1.
            cleaningDay.DayOfWeek = (DateTime.Now.DayOfWeek.ToInt() + daysFromNow) % 7;
            if (CapabilitiesExtensions.IsActive(Capability.InteractiveMaps)) {
                // Uses the computed weekday index as a position in the ordered entry list.
                ScheduleV2Entry entry = RobotSchedule2.OrderedEntries()[cleaningDay.DayOfWeek];
                cleaningDay.Enabled = entry.Enabled;
                cleaningDay.Hour = entry.Hour;
                cleaningDay.Minute = entry.Minute;                
            }
            else {
                // Each day uses three map keys: (day + 1) * 10 is the enabled flag (1 means
                // enabled), +1 is the hour and +2 is the minute. Day index 2 therefore reads keys
                // 30, 31 and 32.
                Dictionary<int, int> schedule = FactoryHelper.ScheduleToMap(RobotSchedule);
                cleaningDay.Enabled = schedule[(cleaningDay.DayOfWeek + 1) * 10] == 1;
                cleaningDay.Hour = schedule[(cleaningDay.DayOfWeek + 1) * 10 + 1];
                cleaningDay.Minute = schedule[(cleaningDay.DayOfWeek + 1) * 10 + 2];
            }
            return cleaningDay;
        }

        public CleaningDay GetNextScheduledCleaning()
        {
            if(_robotSchedule2 == null){
                // Checks eight days, today plus the next seven, so today's weekday comes round
                // again at i = 7 when today's slot has already passed. Returns null if no day is
                // enabled.
                for (int i = 0; i < 8; i++)
                {
                    CleaningDay cleaningDay = GetCleaningDay(i);
                    if (cleaningDay.Enabled)
                    {
                        if (i == 0)
                        {
                            int hour = DateTime.Now.Hour;
                            int minute = DateTime.Now.Minute;
                            // Today is skipped once the current time has reached the slot. With a
                            // slot at 09:00, a time of 09:00 skips it, but 08:59 returns it.
                            if (hour > cleaningDay.Hour || (hour == cleaningDay.Hour && minute >= cleaningDay.Minute))
                            {
                                continue;
                            }
                        }
                        return cleaningDay;
                    }
                }
            }
            else if(RobotSchedule2.Entries.Where(e => e.Enabled).Any()){
                // go through all the entries, first ones "in the past" will be removed.
                // then we need to find the first nearest entry.
                // basically the code above, with the addition of having to go to the nearest entry.
                int currentWeekDay = DateTime.Now.DayOfWeek.Index();
                // Drops the entries for weekdays earlier in the week than today.
                List<ScheduleV2Entry> orderedFutureEntries = RobotSchedule2
                                                            .OrderedEntriesIncluded()
                                                            .Where(e => e.Weekday() >= currentWeekDay)
                                                            .ToList();
                // Fallback used when nothing is left this week: the earliest entry of the week,
                // which falls in the following week.
                ScheduleV2Entry firstEntry = RobotSchedule2.OrderedEntriesIncluded().First();

                // Removes leading entries that are today and not after the current minute. It
                // stops at the first later weekday or later time today.
                while(orderedFutureEntries.Any()){
                    ScheduleV2Entry currentEntry = orderedFutureEntries.First();
                    if (currentEntry.Weekday() > currentWeekDay){
                        // future, weekday
                        break;
                    }
                    if (currentEntry.Hour > DateTime.Now.Hour){
                        // future, weekday & hours
                        break;
                    } 
                    if (currentEntry.Hour == DateTime.Now.Hour){
                        if (currentEntry.Minute > DateTime.Now.Minute){
                            // future, weekday, hours & minutes
                            break;
                        }
                    }
                    orderedFutureEntries.RemoveAt(0);
                }
                if (orderedFutureEntries.Any()){
                    firstEntry = orderedFutureEntries.First();
                }
                // For example, if today is index 5 and the fallback entry is at index 1, this
                // gives -4, and the wrap below turns it into 3.
                int daysFromNow = firstEntry.Weekday() - currentWeekDay;
                // A result of 0 with a time earlier than now means the fallback is today's own
                // slot, which next comes round in a week.
                if (daysFromNow == 0){
                    if (firstEntry.Hour < DateTime.Now.Hour || (
                        firstEntry.Hour == DateTime.Now.Hour && firstEntry.Minute < DateTime.Now.Minute
                    ) ){
                        daysFromNow = 7;
                    }
                }
                if (daysFromNow < 0)
                {
                    daysFromNow += 7;
                }
                // Always a new object, so the NextScheduledCleaning setter sees a different
                // reference each time.
                return new CleaningDay
                {
                    DayOfWeek = firstEntry.Weekday(),
                    Enabled = firstEntry.Enabled,
                    Hour = firstEntry.Hour,
                    Minute = firstEntry.Minute,
                    DaysFromNow = daysFromNow
                };
            }
            return null;
        }

        public static void AddLocalChange(string robotID, ScheduleV2 schedule)
        {
            ConsoleEx.Log();
            // Replaces any queued schedule for this robot, so only its newest schedule is sent.
            LocalChange currentChange = LocalChanges.SingleOrDefault(change => change.RobotID == robotID);
            if (currentChange != null)
            {
                LocalChanges.Remove(currentChange);
            }
            LocalChanges.Add(new LocalChange
            {
                RobotID = robotID,
                Schedule = schedule
            });
            // Writes the list back so SharedDataManager's data holds the current queue.
            SharedDataManager.Instance.Data.CleaningScheduleLocalChanges = LocalChanges;
        }
        public static void MaybeSendLocalsChanges(){
            ConsoleEx.Log();
            if(LocalChanges.Any()){
                SendLocalChanges();
            }
        }
        private static void SendLocalChanges()
        {
            ConsoleEx.Log();
            // Swaps in an empty queue before sending. Entries that fail and are re-queued then go
            // into the new list and are not lost along with the old one.
            List<LocalChange> localChanges = LocalChanges;
            LocalChanges = new List<LocalChange>();
            SharedDataManager.Instance.Data.CleaningScheduleLocalChanges = LocalChanges;
            localChanges.ForEach(localChange =>
            {
                SendLocalChange(localChange);
            });
        }

        /// <summary>
        /// Fire-and-forget. On any failure the schedule is put back in the queue for the next send
        /// attempt, unless a newer schedule for the same robot was queued meanwhile.
        /// </summary>
        private static async void SendLocalChange(LocalChange change){
            ConsoleEx.Log();
            try
            {
                // Sends the account email and password together with the robot id and schedule.
                await Cloud.AppUpdate(new RobotCommApp()
                {
                    Email = Cloud.Account.Email,
                    AccountPassword = Cloud.Account.Password,
                    RobotID = change.RobotID,
                    ScheduleV2 = change.Schedule
                });
            }catch(Exception){
                // Checks the current queue, which after SendLocalChanges is the fresh list.
                if (!LocalChanges.Any(queued => queued.RobotID == change.RobotID))
                {
                    AddLocalChange(change.RobotID, change.Schedule);
                }
            }
        }
    }
}
