/*
 * Holds one editable zone for the GUI: a Zone plus its vertices in image coordinates, with change
 * events for data binding. Shapes are edited in image space through ImageVertices, and
 * PrepareCloudUpdate converts them back into zoneRef.Vertices through the owning GuiMap. Edits go
 * to a copy made by Clone, whose Zone shares only the Id and descriptive fields, and
 * UpdateFromClone writes them back, so the original changes only when an edit is committed.
 * Rectangles built from image points are reordered so that vertex 0 is top-left and vertex 2 is
 * bottom-right, which the corner hit test and the size check rely on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

using Bratazo.Common.CleaningSessions;
using Bratazo.Common.InteractiveMaps;
using Bratazo.Common.Math2d;

using TelsaRio.Common.Common;
using TelsaRio.Common.Functionallity;

namespace TelsaRio.Common.InteractiveMaps
{
    public class GuiZone : INotifyPropertyChanged
    {
        public const int ButtonWidth = 15;
        public const int ButtonHeight = 15;

        public int markFunction;    //selectMarkFunction in GUI
        public GuiType guiType;   //Type of GuiShape

        /// <summary>
        /// Shared with the map's Zone list when the GuiZone is built from a map zone; a fresh Zone
        /// for new or cloned zones.
        /// </summary>
        public Zone zoneRef;   //Reference to zoneCoordinates on current Map

        private GuiMap guiMap { get; set; }
        public GuiMap Map { get { return guiMap; } }

        private List<MapPoint> imageVertices { get; set; }
        public List<MapPoint> ImageVertices
        {
            get { return imageVertices; }
            set
            {
                // The new value is stored only on the first set or on a real change, so
                // near-identical vertices raise no event.
                var areDifferent = false;
                if (imageVertices != null)
                {
                    // The value must be non-null once a list is stored, because its Count is read
                    // here. The comparison goes index by index, so the same points in a different
                    // order count as a change.
                    if (imageVertices.Count() != value.Count())
                        areDifferent = true;
                    else
                    {
                        for (int i = 0; i < imageVertices.Count(); i++)
                        {
                            if (!imageVertices[i].EqualEnough(value[i]))
                            {
                                areDifferent = true;
                                break;
                            }
                        }
                    }
                }
                if (imageVertices == null || areDifferent)
                {
                    imageVertices = value;
                    NotifyPropertyChanged("ImageVertices");
                }
            }
        }
        // property with property changed support
        public string Name { get { return zoneRef.Name; }
            set
            {
                // Writes through to the Zone, so the map's zone name changes too when zoneRef is
                // shared with the map.
                if (zoneRef.Name != value) 
                {
                    zoneRef.Name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public string Id { get { return this.zoneRef.Id;  } }

        public GuiZone(GuiType _guiType, GuiMap guiMap, List<MapPoint> imageVertices = null)
        {
            this.guiMap = guiMap;

            this.guiType = _guiType;
            // A new Guid Id means the zone belongs to no map until AddToMap puts it there.
            this.zoneRef = new Zone
            {
                Id = Guid.NewGuid().ToString()
            };

            this.ImageVertices = imageVertices ?? new List<MapPoint>();

            if (_guiType == GuiType.Rect && this.ImageVertices.Any())
            {
                // The sort reads indices 0 to 3, so a rectangle needs at least four vertices here.
                this.SortRectCoordinate(this);
            }
        }

        public GuiZone(Zone zone, GuiMap guiMap)
        {
            this.guiMap = guiMap;
            this.zoneRef = zone;

            // Without a map, ImageVertices stays null, and PrepareCloudUpdate then leaves the
            // Zone's vertices untouched.
            if (guiMap != null)
                this.ImageVertices = zone.Vertices.ToPngCoordinates(guiMap);
            if (this.IsRectangle())
            {
                this.guiType = GuiType.Rect;
            }
            else
            {
                this.guiType = GuiType.Polygon;
            }
        }

        public GuiZone(GuiZone original) { 
            
            // use private fields, else each changes in Clone infuences the original
            // Must make all in GUI -> Robot -> GUI trips stay equal because of preventing unintentional updates with schedule change
            this.guiMap = original.guiMap;
            this.guiType = original.guiType;

            // Only Id, Name, RoomCategory and ZoneType are copied; robot-space Vertices are not,
            // so the clone's shape lives only in ImageVertices.
            this.zoneRef = new Zone
            {
                Id = original.zoneRef.Id,
                Name = original.Name,
                RoomCategory = original.zoneRef.RoomCategory,
                ZoneType = original.zoneRef.ZoneType
            };

            var vertices = new List<MapPoint>();
            // Each MapPoint is cloned, so moving a vertex of the clone does not move the original.
            original.ImageVertices.ForEach(vertice => {
                vertices.Add(vertice.Clone());
            });
            this.ImageVertices = vertices;

        }

        public GuiZone Clone()
        {
            Validate();
            Map.Validate();
            // The clone's Zone is not the map's Zone, so Validate on the clone returns false, and
            // edits to the clone stay off the map until UpdateFromClone.
            var clone = new GuiZone(this);
            Validate();
            Map.Validate();
            return clone;
        }

        public void UpdateFromClone(GuiZone clone)
        {
            Map.Validate();
            this.Validate();
            // Goes through the Name setter, which raises Name only on a real change.
            this.Name = clone.Name;

            var vertices = new List<MapPoint>();
            clone.ImageVertices.ForEach(vertice => {
                vertices.Add(vertice.Clone());
            });
            // Fresh copies again keep the original and the clone independent; the setter raises
            // ImageVertices only if some point moved beyond EqualEnough.
            this.ImageVertices = vertices;

            Map.Validate();
            Validate();
        }

        public void Delete() {
            // Also removes this zone's Id from the cleaning schedules.
            Map.RemoveZone(this);
        }
        

        #region Rotate

        public void Rotate(float rotate, int xoffset, int yoffset)
        {
            foreach (MapPoint mp in ImageVertices)
            {
                // Vertices are changed in place, so the ImageVertices setter is not called and no
                // ImageVertices event is raised.
                mp.Rotate(rotate, new MapPoint()
                {
                    X = xoffset,
                    Y = yoffset
                }, true);
            }
        }

        public void Rotate(float angle, MapPoint rotateAround)
        {
            foreach (MapPoint mp in ImageVertices)
            {
                mp.Rotate(angle, rotateAround, true);
            }
        }

        #endregion

        public bool existInSchedule()
        {
            // Searches every schedule entry, whichever map it belongs to.
            foreach (var entry in CleaningSchedule.Instance.RobotSchedule2.Entries)
            {
                if (entry.GoZoneIds.Exists((id) => { return id == zoneRef.Id; }))
                {
                    return true;
                }
            }
            return false;
        }

        public void Update(ZoneType zoneType, RoomCategory roomCategory, string name)
        {
            // Writes the Zone directly and bypasses the Name setter, so no event is raised.
            zoneRef.ZoneType = zoneType;
            zoneRef.RoomCategory = roomCategory;
            zoneRef.Name = name;
        }

        public void AddToMap()
        {
            // Call once per zone: a second call adds duplicates, after which the Single lookups in
            // Validate, SetZones and ZoneWithId throw.
            guiMap.Zones.Add(this.zoneRef);
            guiMap.GuiZones.Add(this);
        }

        public bool Validate()
        {
            // False when the map holds no zone with this Id; Single throws when the map holds more
            // than one.
            if (!guiMap.Contains(this))
                return false;
            var mapZone = guiMap.Zones.Single(z => z.Id == zoneRef.Id);
            var contained = guiMap.GuiZones.Contains(this);
            if (mapZone != zoneRef || !contained)
            {
                ConsoleEx.Log("Nooooo!");
            }
            // The result depends only on whether the map's zone is zoneRef; a missing GuiZones
            // entry is only logged.
            return mapZone == zoneRef;
        }

        [Obsolete]
        private void AddToMap(ZoneType zoneType, RoomCategory roomCategory, string name)
        {
            Update(zoneType, roomCategory, name);
            guiMap.Zones.Add(this.zoneRef);
            guiMap.GuiZones.Add(this);
        }

        [Obsolete]
        public void AddCleanZoneToMap(RoomCategory roomCategory, string name = null)
        {
            if (String.IsNullOrEmpty(name))
            {
                name = Language.Get("Zones_RoomList_" + roomCategory.ToString());
                // Default names count the existing clean zones of the same category: with two
                // already present, the new one gets the translated name followed by 3.
                var alreadyExists = guiMap.Zones.Count(z => z.RoomCategory == roomCategory && z.ZoneType == ZoneType.Clean);
                if (alreadyExists > 0)
                {
                    name += (" " + (alreadyExists+1));
                }
            }
            AddToMap(ZoneType.Clean, roomCategory, name);
        }

        [Obsolete]
        public void AddAvoidZoneToMap(string name)
        {
            AddToMap(ZoneType.Avoid, RoomCategory.Other, name);
        }

        private void PrintImageCoordinate()
        {
            for (int i = 0; i < 4; i++)
            {
            }
        }

        private void PrintCoordinate()
        {
            for (int i = 0; i < 4; i++)
            {
            }
        }

        private string ImageVerticesText() 
        {
            string res = "ImageVertices:";
            for (int i = 0; i < ImageVertices.Count; i++)
            {
                res += string.Format(" {0},{1}", ImageVertices[i].X, ImageVertices[i].Y);
            }
            return res;
        }

        private string VerticesText ()
        {
            string res = "zoneRef.Vertices:";
            for (int i = 0; i < zoneRef.Vertices.Count; i++)
            {
                res += string.Format(" {0},{1}", zoneRef.Vertices[i].X, zoneRef.Vertices[i].Y);
            }
            return res;
        }

        public void PrepareCloudUpdate()
        {
            if (guiMap != null && ImageVertices != null)
            {
                // Overwrites the Zone's robot-space vertices with the image vertices converted
                // through the map.
                zoneRef.Vertices = ImageVertices.ToRobotCoordinates(guiMap);
            }
        }

        #region Rectangle
        // Sorts ImageVertices of this rectangle to start at the left upper corner with the smallest coordinates and continue clockwise
        private void SortRectCoordinate(GuiZone guiZone)
        {
            var clone = new MapPoint[4];
            var vertices = guiZone.ImageVertices;

            // The smallest X and the smallest Y over the four vertices are found separately; the
            // slots are then filled by exact comparison against them.
            var x = vertices[0].X;
            var y = vertices[0].Y;

            for (int i = 1; i < 4; i++)
            {
                if (vertices[i].X < x)
                {
                    x = vertices[i].X;
                }
                if (vertices[i].Y < y)
                {
                    y = vertices[i].Y;
                }
            }

            // Example: (5,2),(1,2),(1,7),(5,7) gives minimums (1,2). Slot 0 gets (1,2), slot 1
            // gets (5,2) (larger X at the minimum Y), slot 2 gets (5,7) and slot 3 gets (1,7).
            if (vertices[0].X == x && vertices[0].Y == y)
            {
                clone[0] = vertices[0];
            }
            else if (vertices[1].X == x && vertices[1].Y == y)
            {
                clone[0] = vertices[1];
            }
            else if (vertices[2].X == x && vertices[2].Y == y)
            {
                clone[0] = vertices[2];
            }
            else if (vertices[3].X == x && vertices[3].Y == y)
            {
                clone[0] = vertices[3];
            }


            // The exact == tests fill every slot only for an axis-aligned rectangle; a slot that
            // no vertex matches stays null and is written into the list as null.
            if (vertices[0].X > x && vertices[0].Y == y)
            {
                clone[1] = vertices[0];
            }
            else if (vertices[1].X > x && vertices[1].Y == y)
            {
                clone[1] = vertices[1];
            }
            else if (vertices[2].X > x && vertices[2].Y == y)
            {
                clone[1] = vertices[2];
            }
            else if (vertices[3].X > x && vertices[3].Y == y)
            {
                clone[1] = vertices[3];
            }

            if (vertices[0].X > x && vertices[0].Y > y)
            {
                clone[2] = vertices[0];
            }
            else if (vertices[1].X > x && vertices[1].Y > y)
            {
                clone[2] = vertices[1];
            }
            else if (vertices[2].X > x && vertices[2].Y > y)
            {
                clone[2] = vertices[2];
            }
            else if (vertices[3].X > x && vertices[3].Y > y)
            {
                clone[2] = vertices[3];
            }


            if (vertices[0].X == x && vertices[0].Y > y)
            {
                clone[3] = vertices[0];
            }
            else if (vertices[1].X == x && vertices[1].Y > y)
            {
                clone[3] = vertices[1];
            }
            else if (vertices[2].X == x && vertices[2].Y > y)
            {
                clone[3] = vertices[2];
            }
            else if (vertices[3].X == x && vertices[3].Y > y)
            {
                clone[3] = vertices[3];
            }

            // Writes through the list indexer, so the ImageVertices setter and its event are
            // bypassed.
            guiZone.ImageVertices[0] = clone[0];
            guiZone.ImageVertices[1] = clone[1];
            guiZone.ImageVertices[2] = clone[2];
            guiZone.ImageVertices[3] = clone[3];
        }
        #endregion

        #region Polygon

        //calc if the Point is in the selected Zone
        public MarkFunction InsideWithFunction(MapPoint point, float scaleFactor = 1.0f)
        {
            scaleFactor = 1.0f;
            // Rectangle Functions
            if (guiType == GuiType.Rect)
            {
                var pointX = point.X;
                var pointY = point.Y;
                // A point within 15 units of vertex 0 in both X and Y selects the top-left handle.
                // Vertex 0 is tested before vertex 2, so it wins where the two windows overlap.
                if (Math.Abs(ImageVertices[0].X - pointX) < (ButtonWidth * scaleFactor) && Math.Abs(ImageVertices[0].Y - pointY) < (ButtonWidth * scaleFactor))
                {
                    return MarkFunction.CornerLeftUp;
                }
                if (Math.Abs(ImageVertices[2].X - pointX) < (ButtonWidth * scaleFactor) && Math.Abs(ImageVertices[2].Y - pointY) < (ButtonWidth * scaleFactor))
                {
                    return MarkFunction.CornerRightDown;
                }
            }

            // calc point in polygon
            var nvert = ImageVertices.Count;
            var c = false;
            int i, j;
            // Even-odd ray casting: each edge that the ray running right from the point crosses
            // flips c. The first condition requires the edge to span point.Y, so the divisor is
            // never zero. Example: for the square (0,0),(10,0),(10,10),(0,10), the point (5,5)
            // crosses only the edge at x=10 and is Inside, while (15,5) crosses none and is
            // Outside. An empty list gives Outside.
            for (i = 0, j = nvert - 1; i < nvert; j = i++)
            {
                if ((((ImageVertices[i].Y > point.Y) != (ImageVertices[j].Y > point.Y)) && (point.X < (ImageVertices[j].X - ImageVertices[i].X) * (point.Y - ImageVertices[i].Y) / (ImageVertices[j].Y - ImageVertices[i].Y) + ImageVertices[i].X)))
                    c = !c;
            }
            if (c)
            {
                return MarkFunction.Inside;
            }
            else
            {
                return MarkFunction.Outside;
            }

        }

        //calculate the length of the hypotenuse
        private double calcHyp(float side1, float side2)
        {
            return Math.Sqrt(side1 * side1 + side2 * side2);
        }

        private double calcLineLength(int pos1, int pos2)
        {
            return calcHyp(Math.Abs(ImageVertices[pos2].X - ImageVertices[pos1].X), Math.Abs(ImageVertices[pos2].Y - ImageVertices[pos1].Y));
        }

        public static int MINZONESIZE { get { return 1; } }
        public static int MAXZONESIZE { get { return 8; } }

        public bool AcceptableSize(float scalefactor)
        {
            // Reads vertices 0 to 3, so the zone needs at least four.
            var distance1 = calcLineLength(0, 1) * scalefactor;
            var distance2 = calcLineLength(1, 2) * scalefactor;
            var distance3 = calcLineLength(2, 3) * scalefactor;
            var distance4 = calcLineLength(3, 0) * scalefactor;
            // Vertex 0 must not lie right of vertex 1 or below vertex 3, matching the order
            // SortRectCoordinate produces.
            if (ImageVertices[0].X > ImageVertices[1].X)
            {
                return false;
            }
            if (ImageVertices[0].Y > ImageVertices[3].Y)
            {
                return false;
            }
            // Each scaled side must lie between 1 and 8: a 100-unit side at factor .05 is 5 and
            // passes, while 200 units gives 10 and fails.
            if (distance1 < MINZONESIZE || distance2 < MINZONESIZE || distance3 < MINZONESIZE || distance4 < MINZONESIZE)
            {
                return false;
            }
            if(distance1 > MAXZONESIZE || distance2 > MAXZONESIZE || distance3 > MAXZONESIZE || distance4 > MAXZONESIZE)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region Observable Property
        public void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
