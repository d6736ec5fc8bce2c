/*
 * Wraps an InteractiveMapDetailed for the GUI and keeps one GuiZone for each of its Zones, so the
 * view can edit zones in image coordinates. SetZones reconciles the map's Zone list and the
 * GuiZones list by Id, and raises a GuiZones change when zones are added or removed. Matrix
 * converts world coordinates to image coordinates for the charger pose. UpdateCloud writes each
 * GuiZone's image vertices back into its Zone before the map itself is sent. Removing a zone also
 * strips its Id from cleaning schedule entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

using Bratazo.Common.InteractiveMaps;
using Bratazo.Common.Math2d;

using TelsaRio.Common.Common;
using TelsaRio.Common.Functionallity;
using Bratazo.Common.CleaningSessions;

namespace TelsaRio.Common.InteractiveMaps
{
    public class GuiMap : INotifyPropertyChanged
    {
        private static float IconWidth { get { return .3f; } }
        private static float MinScale { get { return .08f; } }

        public event PropertyChangedEventHandler PropertyChanged;
       
        public InteractiveMapDetailed Map { get; private set; }
        public float Rotation
        {
            get { return Map.Rotation; }
            set { Map.Rotation = value; }
        }
        public List<GuiZone> GuiZones { get; private set; }
        public List<Zone> Zones { get { return Map.Zones; } }
        
        public string Id { get { return Map.Id; } }
        public bool Keep { get { return Map.Keep; } }
        public bool CanKeep { get { return Map.CanKeep(); } }
        public string Name
        {
            get { return Map.Name; }
            set { Map.Name = value; }
        }

        public string DisplayName { get { return Map.DisplayName(); } }

        public Matrix2d Matrix {  
            get
            {
                // WorldToImage is nullable; when it is absent the identity matrix is used, so
                // image coordinates equal world coordinates.
                return Map.ImageInfo.WorldToImage == null ? Matrix2d.Identity : (Matrix2d)Map.ImageInfo.WorldToImage;
            } 
        }

        public byte[] PngImage { get { return Map.PngImage; } }

        public bool ShowCharger
        {
            // True only when a map exists and the reliability flag is set and true; a null flag
            // counts as false.
            get { return (Map != null && Map.ImageInfo.IsChargerPoseReliable != null) ? ((bool)Map.ImageInfo.IsChargerPoseReliable) : false; }
        }


        public Pose ChargerPoseImageCoordinates
        {
            // Transforms the world charger pose into image coordinates; null whenever ShowCharger
            // is false, so callers must check for it.
            get { return ShowCharger ? Map.ImageInfo.ChargerPose * Matrix :  null; }
        }


        private Vector2d WorldTopLeft { get { return new Vector2d(0,0) * Matrix.Inverse(); } }
        private Vector2d WorldBottomRight { get { return new Vector2d(1, 1) * Matrix.Inverse(); } }

        public float ChargerScaleFactor
        {
            get
            { 
                // Icon width divided by the world span in X, floored at MinScale. Example: a 2 m
                // span gives .3/2 = .15, while a 10 m span gives .03, which is raised to .08. A
                // zero span gives positive infinity, which passes the floor unchanged.
                var factor = IconWidth / Math.Abs(Map.ImageInfo.WorldBottomRight.X - Map.ImageInfo.WorldTopLeft.X);
                if (factor < MinScale)
                    factor = MinScale;
                return factor;
            }
        }

        /// <summary>
        /// Image width from the Width extension divided by the same world X span that
        /// ChargerScaleFactor uses.
        /// </summary>
        public float PointsPerMeter { get { return this.Width() / Math.Abs(Map.ImageInfo.WorldBottomRight.X - Map.ImageInfo.WorldTopLeft.X); } }

        public GuiMap(InteractiveMapDetailed map)
        {
            Map = map;
            // Zones without an Id are filtered out of the list passed in, so SetZones also drops
            // them from Map.Zones. Because GuiZones is still empty, each remaining zone gets a new
            // GuiZone that wraps the map's own Zone object.
            SetZones(map.Zones.Where(zone => !string.IsNullOrEmpty(zone.Id)).ToList());
            Validate();
        }

        public void SetZones(List<Zone> newZones)
        {
            // Ensure we have lists of zones to operate on
            if (Map.Zones == null) Map.Zones = new List<Zone>();
            if (GuiZones == null) GuiZones = new List<GuiZone>();

            // Get list of zones to remove
            var toRemove = Map.Zones.Where(oldZone => !newZones.Any(newZone => newZone.Id == oldZone.Id)).ToList();
            toRemove.ForEach(removedZone =>
            {
                Map.Zones.Remove(removedZone);
                // SingleOrDefault throws if two entries share an Id, so Ids must be unique in both
                // lists.
                var guiRemove = GuiZones.SingleOrDefault(z => z.Id == removedZone.Id);
                if (guiRemove != null) GuiZones.Remove(guiRemove);
            });

            // Update existing and add new zones
            var zonesAdded = false;
            // A duplicate Id inside newZones is added once and then updated: the second entry
            // finds the first as existingZone and overwrites its name and vertices.
            newZones.ForEach(newZone =>
            {
                var existingZone = Map.Zones.SingleOrDefault(z => z.Id == newZone.Id);
                var existingGuiZone = GuiZones.SingleOrDefault(gz => gz.Id == newZone.Id);

                if (existingZone == null)
                {
                    // Zone is not in existing, must be new
                    if (existingGuiZone != null) GuiZones.Remove(existingGuiZone);

                    zonesAdded = true;
                    Map.Zones.Add(newZone);
                    GuiZones.Add(new GuiZone(newZone, this));
                }
                else
                {
                    if (existingGuiZone != null)
                    {
                        // Goes through the GuiZone setters, which raise per-zone Name and
                        // ImageVertices events; image vertices are recomputed from the new world
                        // vertices through this map.
                        existingGuiZone.Name = newZone.Name;
                        existingGuiZone.ImageVertices = newZone.Vertices.ToPngCoordinates(this);

                        existingZone.Vertices = newZone.Vertices;
                    }
                    else
                    {
                        // Update data in versions that *will* exist after this loop
                        existingZone.Name = newZone.Name;
                        existingZone.Vertices = newZone.Vertices;

                        // The GuiZone wraps existingZone, the object held in Map.Zones, so later
                        // edits made through it reach the map.
                        GuiZones.Add(new GuiZone(existingZone, this));
                        zonesAdded = true;
                    }
                }
            });

            // In-place updates of existing zones raise no GuiZones event; only a removal or an
            // addition does.
            if (toRemove.Any() || zonesAdded)
                NotifyPropertyChanged("GuiZones");
        }

        public void Delete()
        {
            Map.Delete();
        }

        public void RotateZones(float angle)
        {
            GuiZones.ForEach(zone =>
            {
                // Rotates each zone's image vertices in place about the map center given by the
                // Center extension.
                zone.Rotate(angle, this.Center());
            });
        }

        public void UpdateCloud()
        {
            ConsoleEx.WriteLine("");
            Validate();
            GuiZones.ForEach(guiZone =>
            {
                // Converts each GuiZone's image vertices into robot coordinates and stores them in
                // its Zone. This must happen before Map.UpdateCloud so that the map carries the
                // edited shapes.
                guiZone.PrepareCloudUpdate();
            });
            Validate();
            // The map is marked to keep when it has a non-empty name or at least one zone.
            Map.Keep = !string.IsNullOrEmpty(Name) || GuiZones.Count > 0;
            Map.UpdateCloud();
            Validate();
        }

        public bool Validate()
        {
            // Returns false on the first mismatch: the counts differ, or some GuiZone's Zone is
            // not the one held in the map.
            if (GuiZones.Count != Zones.Count)
                return false;
            for (int listIndex = 0; listIndex < GuiZones.Count; listIndex++)
            {
                if (!GuiZones[listIndex].Validate())
                    return false;
            }
            return true;
        }

        public bool Contains(GuiZone zone)
        {
            // Checks by Id against the map's Zone list, not against GuiZones.
            return Zones.Any(z => z.Id == zone.Id);
        }

        public GuiZone ZoneWithId(string zoneId)
        {
            // Returns null when no zone has the Id, and throws if more than one does.
            return GuiZones.SingleOrDefault(z => z.zoneRef.Id == zoneId);
        }

        #region RemoveZone

        public void DeleteZoneScheduleWithZoneId(string zoneId)
        {
            foreach (var schedule in CleaningSchedule.Instance.RobotSchedule2.Entries)
            {
                // Every entry with a non-empty PersistentMapId loses this zone Id. An entry left
                // with no zone Ids is disabled, including one whose list was already empty.
                if (!string.IsNullOrEmpty(schedule.PersistentMapId))
                {
                    schedule.GoZoneIds.RemoveAll((id) =>
                    {
                        return id == zoneId;
                    }
                    );
                    if (!schedule.GoZoneIds.Any())
                    {
                        schedule.Enabled = false;
                    }
                }
            }
        }

        public void RemoveZone(GuiZone zone)
        {
            // Schedules are cleaned even when the zone is not in this map; List.Remove on an
            // absent item just returns false.
            DeleteZoneScheduleWithZoneId(zone.zoneRef.Id);

            Zones.Remove(zone.zoneRef);
            GuiZones.Remove(zone);
        }

        public void RemoveZoneWithId(string zoneId)
        {
            var guiZone = ZoneWithId(zoneId);
            if (guiZone != null)
            {
                DeleteZoneScheduleWithZoneId(zoneId);
                Zones.Remove(guiZone.zoneRef);
                GuiZones.Remove(guiZone);
            }
        }

        #endregion

        public void UpdateFromClone(GuiZone clone)
        {
            Validate();
            // The clone's Zone is a separate object with the same Id, so the original is found by
            // Id, not by reference.
            var original = GuiZones.FirstOrDefault(z => z.zoneRef.Id == clone.zoneRef.Id);
            if (original != null)
            {
                original.UpdateFromClone(clone);
                Validate();
            }
            else
            {
                ConsoleEx.Log("Couldn't match clone");
            }
        }

        public void NotifyPropertyChanged(String propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }


}
