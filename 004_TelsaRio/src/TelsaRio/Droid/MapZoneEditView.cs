/*
 * Draws one robot map bitmap with its charging station and editable zones, and turns touches and
 * pinches into panning, zooming, hit testing, moving, corner resizing and rectangle drawing. The
 * owning InteractiveMapsActivity supplies the map through its mapManager and shows the zone panels
 * and dialogs. Screen and image coordinates are linked by _posX, _posY and _scaleFactor: screen =
 * pos + scale × image, and every touch is converted back with (screen − pos) / scale. markedZoneId
 * ("" means none) and markFunction carry the selection from touch-down into the moves that follow.
 * New zones come either from CreateGuiZone, placed near the top left of the view, or from a
 * Rect-mode drag finished on touch-up. Each is then confirmed through a UiHelper dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Bratazo.Common.InteractiveMaps;
using TelsaRio.Common.InteractiveMaps;
using TelsaRio.Droid;
using TelsaRio.Droid.Controllers.InteractiveMaps;
using RectF = Android.Graphics.RectF;
using TelsaRio.Common.Common;

namespace TelsaRio.Droid
{
    public class MapZoneEditView : Android.Views.View
    {

        /// <summary>
        /// Zoom limits for pinch scaling. OnScale only accepts a new scale strictly between them.
        /// </summary>
        public const float MAXZOOM = 12f;
        public const float MINZOOM = .8f;
        private static readonly int InvalidPointerId = -1;
        /// <summary>
        /// Last applied rotation in degrees. It is static, so it is shared by every instance;
        /// SetRotation rotates zones by the difference from it.
        /// </summary>
        private static int oldv = 0;
        private readonly Android.Views.ScaleGestureDetector _scaleDetector;
        private int _activePointerId = InvalidPointerId;
        private float _lastTouchX;
        private float _lastTouchY;
        /// <summary>
        /// Screen offset, in pixels, of the map bitmap's top left corner. OnDraw replaces the
        /// constructor's values on the first draw.
        /// </summary>
        public float _posX;
        public float _posY;

        private InteractiveMapsActivity IMActivity;
        public float _scaleFactor = 1.0f;
        
        /// <summary>
        /// tmpX/tmpY are the image coordinates of the touch-down. tmpX2/tmpY2 are those of the
        /// latest move and together give the opposite corner of a rectangle being drawn. The corner
        /// resize code also reuses them as inputs to ResizeCornerRightDown.
        /// </summary>
        private float tmpX;
        private float tmpY;
        private float tmpX2;
        private float tmpY2;
        
        public int CanvasRotation;

        private Bitmap map;
        private Bitmap charger;

        private bool firstdraw;
        /// <summary>
        /// True while a touch could still end in a new rectangle. A pinch clears it, so a zoom
        /// never creates a zone.
        /// </summary>
        public bool createFigureInProgress = false;
        public mapmode mode = mapmode.Pointer;
        private MarkFunction markFunction;

        private List<MapPoint> tmpPoints = new List<MapPoint>();

        
        private float dragX;
        private float dragY;

        public GuiZone currentMarkedZone;
        public string markedZoneId = "";

        /// <summary>
        /// The rotation given here is also written to the static oldv, so a later SetRotation
        /// rotates zones relative to this value.
        /// </summary>
        public MapZoneEditView(Android.Content.Context context,int rotation) : base(context, null, 0)
        {
            if ((context is InteractiveMapsActivity))  IMActivity = (InteractiveMapsActivity)context;
            CanvasRotation = rotation;
            oldv = rotation;
            firstdraw = true;
            if (IMActivity != null)
            {
                // The map bitmap is decoded from the PNG bytes stored on the map; the boxmap
                // drawable is used only when the context is not an InteractiveMapsActivity.
                byte[] bitmapData = IMActivity.mapManager.guimap.Map.PngImage;
                map = BitmapFactory.DecodeByteArray(bitmapData, 0, bitmapData.Length);
            }
            else
            {
                map = BitmapFactory.DecodeResource(Resources, Resource.Drawable.boxmap);
            }

            charger = BitmapFactory.DecodeResource(Resources, Resource.Drawable.dchargingstationNew);
            

            _scaleDetector = new Android.Views.ScaleGestureDetector(context, new MyScaleListener(this));
            
            createFigureInProgress = false;
            // The view state is restored from the map's stored position and scale. A stored scale
            // of 0 is treated as 1 so that the divisions by _scaleFactor stay finite.
            _posX = IMActivity.mapManager.guimap.Map.posX;
            _posY = IMActivity.mapManager.guimap.Map.posY;
            _scaleFactor = IMActivity.mapManager.guimap.Map.scaleFactor;

            if (_scaleFactor == 0) _scaleFactor = 1;
        }

        /// <summary>
        /// Zones are rotated by the change in angle, in radians, about the bitmap's centre.
        /// Example: going from 0 to 90 degrees turns each zone by π/2, and a second call with 90
        /// turns them by 0.
        /// </summary>
        internal void SetRotation(int v)
        {

            CanvasRotation = v;
            foreach (var zone in IMActivity?.mapManager.guimap.GuiZones)
            {
                zone.Rotate((float)((v - oldv)*Math.PI/180), map.Width/2, map.Height/2);
            }
            oldv = v;
        }

        #region Methods

        /// <summary>
        /// Changing tool always clears the selection and any half-built figure points.
        /// </summary>
        public void SetMode(mapmode toolmode)
        {
            UnmarkAllFigure();
            mode = toolmode;
            tmpPoints = new List<MapPoint>();
            Invalidate();
        }

        /// <summary>
        /// Deletes the marked zone by id, then clears the selection so no handler touches the
        /// deleted zone.
        /// </summary>
        public void DeleteObj()
        {
            if (IMActivity.mapManager != null)
            {
                IMActivity.mapManager.DeleteZone(markedZoneId);
                markedZoneId = "";
                currentMarkedZone = null;
                Invalidate();
            }
        }

        #endregion

        

        /// <summary>
        /// Every mode uses the same handler; the mode is checked inside HandlingZoom.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent ev)
        {
            switch (mode)
            {
                case mapmode.Rect:
                    return HandlingZoom(ev);
                case mapmode.Pointer:
                    return HandlingZoom(ev);
                default:
                    return HandlingZoom(ev);
            }
        }


        /// <summary>
        /// Creates a GuiZone right infront of the camera view
        /// </summary>
        /// <returns></returns>
        internal GuiZone CreateGuiZone()
        {
            createFigureInProgress = true;
            // scaleImgCoord is the world width of the map divided by its width in image units, so
            // image length × scaleImgCoord gives world length.
            var scaleImgCoord = Math.Abs(IMActivity.mapManager.guimap.Map.ImageInfo.WorldBottomRight.X - IMActivity.mapManager.guimap.Map.ImageInfo.WorldTopLeft.X) / IMActivity.mapManager.guimap.Width();
            var rectSize = 200f;
            // The square's world side is rectSize × scaleImgCoord / _scaleFactor. Above 8 it is
            // reset to 7, and below 1 to 1.5. Example: with scaleImgCoord 0.05 and scale 1, 200
            // gives 10, which is above 8, so rectSize becomes 7 / 0.05 = 140.
            if (rectSize * scaleImgCoord / _scaleFactor > 8)
            {
                rectSize =  7 / scaleImgCoord * _scaleFactor;
            }
            if (rectSize * scaleImgCoord / _scaleFactor < 1)
            {
                rectSize = 1.5f / scaleImgCoord * _scaleFactor;
            }

            tmpPoints = new List<MapPoint>();
            // The four corners run clockwise from the point 200 px right and 300 px down from the
            // view's top left, converted to image coordinates. Each side is rectSize /
            // _scaleFactor image units long.
            tmpPoints.Add(new MapPoint(-_posX /_scaleFactor + 200 / _scaleFactor , -_posY / _scaleFactor + 300 / _scaleFactor));
            tmpPoints.Add(new MapPoint(-_posX / _scaleFactor + 200 / _scaleFactor + rectSize / _scaleFactor, -_posY / _scaleFactor + 300 / _scaleFactor));
            tmpPoints.Add(new MapPoint(-_posX / _scaleFactor + 200 / _scaleFactor + rectSize/_scaleFactor, -_posY / _scaleFactor + (300 + rectSize) / _scaleFactor));
            tmpPoints.Add(new MapPoint(-_posX / _scaleFactor + 200 / _scaleFactor, -_posY / _scaleFactor + (300 + rectSize) / _scaleFactor));
            

            GuiZone poly = new GuiZone(GuiType.Rect, IMActivity.mapManager.guimap, tmpPoints);
            // The zone is first added as a clean zone under a generated avoid name; CreateRect
            // then changes it as needed.
            AddZoneToMap(poly, ZoneType.Clean, GenerateAvoidZoneName());
            Invalidate();
            return poly;
        }

        internal void CreateRect(bool avoid)
        {
            // CreateGuiZone already adds the zone as a clean zone, so both branches take it off the
            // map before adding it again as the zone it is to be.
            var poly = CreateGuiZone();
            if (avoid) //Make the zone avoid
            {
                IMActivity.mapManager.guimap.Zones.Remove(poly.zoneRef);
                IMActivity.mapManager.guimap.GuiZones.Remove(poly);
                AddZoneToMap(poly, ZoneType.Avoid, GenerateAvoidZoneName());
            }
            else
            {
                // If the dialog's first callback runs, it only returns to Pointer mode and leaves
                // the clean zone as created. The second callback swaps it for a clean zone or an
                // avoid zone, depending on UiHelper.goZone. The avoid zone takes the typed name,
                // with a number added if that name is taken.
                UiHelper.AddZon(
                    IMActivity, () =>
                    {
                        SetMode(mapmode.Pointer);
                        Invalidate();
                    },
                    () =>
                    {
                        SetMode(mapmode.Pointer);
                        IMActivity.mapManager.guimap.Zones.Remove(poly.zoneRef);
                        IMActivity.mapManager.guimap.GuiZones.Remove(poly);
                        AddZoneToMap(poly, UiHelper.goZone ? ZoneType.Clean : ZoneType.Avoid, GenerateCleanZoneName(UiHelper.zoneName));
                    },TelsaRio.Common.Common.Language.Get("Cancel"), TelsaRio.Common.Common.Language.Get("Ok"));
            }
            Invalidate();
        }

        /// <summary>
        /// Matches names exactly and is case sensitive, against every zone on the map.
        /// </summary>
        private bool ExistZoneWithName(string zonename)
        {
            foreach (Zone zone in IMActivity.mapManager.guimap.Zones)
            {
                if (zone.Name.Equals(zonename))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// "Avoid1" is tried first; if it is taken, the loop tries "AvoidZone1", "AvoidZone2" and
        /// so on, until a name is free.
        /// </summary>
        private string GenerateAvoidZoneName()
        {
            var i = 1;
            var name = "Avoid" + i;
            while (ExistZoneWithName(name))
            {
                name = "AvoidZone" + i++;
            }
            return name;
        }

        /// <summary>
        /// The first clash adds 2. Example: with "Hall" taken, the result is "Hall2"; with "Hall2"
        /// also taken, it is "Hall3".
        /// </summary>
        private string GenerateCleanZoneName(string name)
        {
            var i = 2;
            var testname = name;
            while (ExistZoneWithName(testname))
            {
                testname = name + i++;
            }
            return testname;
        }

        private void AddZoneToMap(GuiZone poly, ZoneType zoneType, string zoneName)
        {
            if (zoneType == ZoneType.Avoid)
            {
                // An avoid zone gets the given name. A clean zone gets the Kitchen category, and
                // the name argument is not passed on.
                poly.AddAvoidZoneToMap(zoneName);
            }
            else
            {
                poly.AddCleanZoneToMap(RoomCategory.Kitchen, null);
            }
            
            // SetMode clears the selection, so the new zone is marked only after it.
            SetMode(mapmode.Pointer);
            IMActivity.RefreshBottomSheet();
            markedZoneId = poly.zoneRef.Id;
            Invalidate();
        }
        
        /// <summary>
        /// Unmarks all figures
        /// </summary>
        private void UnmarkAllFigure()
        {
            markedZoneId = "";
            currentMarkedZone = null;

        }

        /// <summary>
        /// Checks for touch_move/touch_down and handles region selection and movement
        /// </summary>
        /// <param name="ev"></param>
        /// <returns></returns>
        private bool HandlingZoom(MotionEvent ev)
        {
            // The scale detector sees every event first, so a pinch can update the zoom before the
            // pan and edit handling below.
            _scaleDetector.OnTouchEvent(ev);

            // Get the pointer index to make sure you are using the correct pointer, regardless of multi-touch.
            var action = ev.Action & MotionEventActions.Mask;
            int pointerIndex;

            switch (action)
            {
                case MotionEventActions.Down:
                    var zoneprop = IMActivity.FindViewById<View>(Resource.Id.zone_prop);
                    var delzone = IMActivity.FindViewById<View>(Resource.Id.del_zone);
                    _lastTouchX = ev.GetX();
                    _lastTouchY = ev.GetY();
                    // Screen to image conversion. Example: touching x 300 with _posX 100 and scale
                    // 2 gives tmpX = (300 − 100) / 2 = 100.
                    tmpX = ev.GetX() / _scaleFactor - _posX / _scaleFactor;
                    tmpY = ev.GetY() / _scaleFactor - _posY / _scaleFactor;
                    // Each touch starts a new figure at its first corner; the far corner starts
                    // there too until the finger moves.
                    tmpPoints = new List<MapPoint> { new MapPoint(tmpX, tmpY) };
                    tmpX2 = tmpX;
                    tmpY2 = tmpY;

                    if (mode == mapmode.Pointer) //Modifying zones
                    {
                        // Start from Inside; the branches below replace it with the marked zone's
                        // hit result or with Outside.
                        markFunction = MarkFunction.Inside;
                        //If we know the zone we are editing...
                        if (!string.IsNullOrEmpty(markedZoneId))
                        {

                            // A zone is already marked, so only it is tested. A hit on its body or
                            // a corner keeps it selected for moving or resizing.
                            currentMarkedZone = IMActivity.mapManager.guimap.ZoneWithId(markedZoneId);
                            MarkFunction tmpMarkFunction = currentMarkedZone.InsideWithFunction(new MapPoint(tmpX, tmpY), _scaleFactor);
                            if (tmpMarkFunction != MarkFunction.Outside) //We already know we want to go to that zone
                            {
                                markedZoneId = currentMarkedZone.zoneRef.Id;
                                markFunction = tmpMarkFunction;
                                IMActivity.RefreshBottomSheet();
                            }
                            else if (delzone != null && delzone.Visibility != ViewStates.Visible && zoneprop != null && zoneprop.Visibility != ViewStates.Visible) //We're editing a zone and click outside of the zone edit fragment redusing our selecting scope
                            {
                                currentMarkedZone = null;
                                markedZoneId = "";
                            }
                            else
                            {
                                markFunction = MarkFunction.Outside;
                            }
                        }
                        else //Otherwise just check if we hit a zone.
                        {
                            // Zones are tested in ZoneType order and every hit overwrites the
                            // selection, so when zones overlap the last hit in that order wins.
                            foreach (var kp in IMActivity.mapManager.guimap.GuiZones.OrderBy(pair => pair.zoneRef.ZoneType))
                            {
                                MarkFunction _markFunction = kp.InsideWithFunction(new MapPoint(tmpX, tmpY), _scaleFactor);
                                if (_markFunction != MarkFunction.Outside)
                                {
                                    markedZoneId = kp.zoneRef.Id;
                                    currentMarkedZone = kp;
                                    markFunction = _markFunction;
                                    IMActivity.ShowConfirm();
                                    IMActivity.RefreshBottomSheet();
                                }
                            }
                        }
                    }
                    Invalidate();

                    // Any touch in Rect or Pointer mode counts as a possible new rectangle; the Up
                    // case also checks for Rect mode and no marked zone before creating one.
                    if (mode == mapmode.Rect || (mode == mapmode.Pointer))
                    {
                        createFigureInProgress = true;
                        dragX = tmpX;
                        dragY = tmpY;
                    }

                    // Remember where we started (for dragging)
                    _activePointerId = ev.GetPointerId(0);

                    // The properties panel is shown with the current selection only when neither
                    // it nor the delete panel is already visible; currentMarkedZone can be null
                    // here.
                    if (zoneprop != null && zoneprop.Visibility != ViewStates.Visible && IMActivity.FindViewById<View>(Resource.Id.del_zone).Visibility != ViewStates.Visible) IMActivity.ShowZoneprop(currentMarkedZone);
                    break;

                case MotionEventActions.Move:
                    // Find the index of the active pointer and fetch its position
                    pointerIndex = ev.FindPointerIndex(_activePointerId);
                    // Moves are tracked for the active pointer id only; if that pointer is gone,
                    // the move is ignored.
                    if (pointerIndex < 0)
                    {
                        // The pointer with the specific id is no longer available
                        // Example of when this is possible:
                        // During a multitouch movement when you lift off the last pointer
                        return true;
                    }
                    var currentx = ev.GetX(pointerIndex);
                    var currenty = ev.GetY(pointerIndex);

                    var deltax = currentx - _lastTouchX;
                    var deltay = currenty - _lastTouchY;

                    // The map pans only in Pointer mode, only if the new offset keeps it in
                    // bounds, and only when no zone is marked or the touch began outside the
                    // marked zone, so dragging a zone never drags the map too.
                    if ((ev.PointerCount >= 1) && (mode == mapmode.Pointer && CheckPanBoundrys(_posX + deltax, _posY + deltay, _scaleFactor) && ((markedZoneId == "") || (markedZoneId != "" && markFunction == MarkFunction.Outside))))
                    {
                        _posX = _posX + deltax;
                        _posY = _posY + deltay;
                    }

                    // The far corner is worked out after any pan, so it uses the updated offset.
                    tmpX2 = ev.GetX(pointerIndex) / _scaleFactor - _posX / _scaleFactor;
                    tmpY2 = ev.GetY(pointerIndex) / _scaleFactor - _posY / _scaleFactor;

                    float oldx, oldy;

                    var markedzone = IMActivity.mapManager.guimap.ZoneWithId(markedZoneId);

                    float newx1, newy1, newx2, newy2;

                    if ((mode == mapmode.Pointer) && (ev.PointerCount == 1) && (markedZoneId != ""))
                    {
                        float newLeftUpX;

                        switch (markFunction)
                        {
                            case MarkFunction.Inside:
                                // The screen delta is divided by the scale to get image units.
                                // Example: 10 px at scale 2 moves the zone 5 image units.
                                markedzone.Move(deltax / _scaleFactor, deltay / _scaleFactor);
                                break;
                            // The corner is resized in two passes, Y first and then X. Each pass
                            // sets vertex 0, moves the neighbouring vertices by projection, and
                            // may be undone on its own by the size check. So an allowed change on
                            // one axis still applies when the other axis is refused.
                            case MarkFunction.CornerLeftUp:

                                oldy = markedzone.ImageVertices[0].Y;
                                oldx = markedzone.ImageVertices[0].X;

                                //Calculating in y axis 
                                markedzone.ImageVertices[0].Y = tmpY2;

                                newLeftUpX = tmpX2;

                                tmpX2 = oldx;

                                ResizeCornerLeftUp(oldy, oldx, markedzone, out newx1, out newy1, out newx2, out newy2);

                                //Calculating in x axis
                                oldy = markedzone.ImageVertices[0].Y;
                                oldx = markedzone.ImageVertices[0].X;
                                markedzone.ImageVertices[0].X = newLeftUpX;

                                tmpY2 = oldy;
                                tmpX2 = newLeftUpX;

                                ResizeCornerLeftUp(oldy, oldx, markedzone, out newx1, out newy1, out newx2, out newy2);
                                break;

                            // Same two passes for vertex 2. Here the helper reads the corner's
                            // displacement from tmpX2/tmpY2, so they are set to (old X, new Y) for
                            // the first pass and (new X, current Y) for the second, giving pure Y
                            // and then pure X steps.
                            case MarkFunction.CornerRightDown:
                                oldy = markedzone.ImageVertices[2].Y;
                                oldx = markedzone.ImageVertices[2].X;

                                //Calculating in y axis 
                                markedzone.ImageVertices[2].Y = tmpY2;

                                // This holds the target X coordinate for the second step.
                                float newRightDownX = tmpX2;

                                tmpX2 = oldx;

                                ResizeCornerRightDown(oldy, oldx, markedzone, out newx1, out newy1, out newx2, out newy2);

                                //Calculating in x axis
                                oldy = markedzone.ImageVertices[2].Y;
                                oldx = markedzone.ImageVertices[2].X;
                                markedzone.ImageVertices[2].X = newRightDownX;

                                tmpY2 = oldy;
                                tmpX2 = newRightDownX;

                                ResizeCornerRightDown(oldy, oldx, markedzone, out newx1, out newy1, out newx2, out newy2);
                                break;
                        }
                    }
                    // Deltas are per event, so the last position must be updated even when nothing
                    // was panned.
                    _lastTouchX = currentx;
                    _lastTouchY = currenty;

                    Invalidate();
                    break;

                case MotionEventActions.Up:

                    // A rectangle is created only in Rect mode, with nothing marked and no pinch
                    // running; touch-down in that case left one point in tmpPoints.
                    if ((mode == mapmode.Rect) && createFigureInProgress && !_scaleDetector.IsInProgress && markedZoneId == "")
                    {
                        // The remaining corners follow the first corner (tmpX, tmpY) in order:
                        // (x2, y), (x2, y2) and (x, y2).
                        tmpPoints.Add(new MapPoint(tmpX2, tmpY));
                        tmpPoints.Add(new MapPoint(tmpX2, tmpY2));
                        tmpPoints.Add(new MapPoint(tmpX, tmpY2));

                        GuiZone newgpoly = new GuiZone(GuiType.Rect, IMActivity.mapManager.guimap, tmpPoints);
                        

                        // The zone is only built here and goes onto the map when the dialog's
                        // second callback runs. That callback adds a clean zone if goZone is set,
                        // and otherwise an avoid zone named from zoneName.
                        UiHelper.AddZon(
                            IMActivity, () =>
                            {
                                SetMode(mapmode.Pointer);
                                Invalidate();
                            },
                            () =>
                            {
                                if (UiHelper.goZone)
                                {
                                    newgpoly.AddCleanZoneToMap(RoomCategory.Kitchen, null);
                                }
                                else
                                {
                                    newgpoly.AddAvoidZoneToMap(UiHelper.zoneName);
                                }
                                SetMode(mapmode.Pointer);
                                IMActivity.RefreshBottomSheet();
                                Invalidate();
                            }, TelsaRio.Common.Common.Language.Get("Cancel"), TelsaRio.Common.Common.Language.Get("Ok"));
                        Invalidate();
                    }
                    else
                    {
                        createFigureInProgress = false;
                    }
                    Invalidate();
                    break;

                case MotionEventActions.Cancel:
                    _activePointerId = InvalidPointerId;
                    break;

                case MotionEventActions.PointerUp:
                    // Extract the index of the pointer that left the touch sensor
                    pointerIndex = (int) (ev.Action & MotionEventActions.PointerIndexMask) >> (int)MotionEventActions.PointerIndexShift;
                    if (ev.GetPointerId(pointerIndex) == _activePointerId)
                    {
                        // This was our active pointer going up. Choose a new
                        // active pointer and adjust accordingly.
                        var newPointerIndex = pointerIndex == 0 ? 1 : 0;
                        _lastTouchX = ev.GetX(newPointerIndex);
                        _lastTouchY = ev.GetY(newPointerIndex);
                        _activePointerId = ev.GetPointerId(newPointerIndex);
                    }
                    break;
            }
            System.Console.WriteLine("MotionEventActions:"+action.ToString());
            return true;
        }

        /// <summary>
        /// Vertex 2 stays fixed. The displacement of vertex 0 from (oldx, oldy) is projected onto
        /// edge 2→1 and added to vertex 1, and onto edge 2→3 and added to vertex 3, so the shape
        /// stays a rectangle even when it is rotated.
        /// </summary>
        private void ResizeCornerLeftUp(float oldy, float oldx, GuiZone markedzone, out float c1x, out float c1y, out float c3x, out float c3y)
        {
            IMHelper.ProjectAonB(markedzone.ImageVertices[0].X - oldx, markedzone.ImageVertices[0].Y - oldy,
                markedzone.ImageVertices[1].X - markedzone.ImageVertices[2].X,
                markedzone.ImageVertices[1].Y - markedzone.ImageVertices[2].Y, out c1x, out c1y);
            
            markedzone.ImageVertices[1].X += c1x;
            markedzone.ImageVertices[1].Y += c1y;

            IMHelper.ProjectAonB(markedzone.ImageVertices[0].X - oldx, markedzone.ImageVertices[0].Y - oldy,
                markedzone.ImageVertices[3].X - markedzone.ImageVertices[2].X,
                markedzone.ImageVertices[3].Y - markedzone.ImageVertices[2].Y, out c3x, out c3y);
            
            markedzone.ImageVertices[3].X += c3x;
            markedzone.ImageVertices[3].Y += c3y;

            var scaleImgCoord = Math.Abs(IMActivity.mapManager.guimap.Map.ImageInfo.WorldBottomRight.X - IMActivity.mapManager.guimap.Map.ImageInfo.WorldTopLeft.X) / IMActivity.mapManager.guimap.Width();

            // If the new size is out of range, the change is rolled back exactly: vertex 0 goes
            // back to its old position and the two projections are subtracted again.
            if (!markedzone.AcceptableSize(scaleImgCoord))
            {
                markedzone.ImageVertices[0].Y = oldy;
                markedzone.ImageVertices[0].X = oldx;

                markedzone.ImageVertices[1].Y -= c1y;
                markedzone.ImageVertices[1].X -= c1x;

                markedzone.ImageVertices[3].Y -= c3y;
                markedzone.ImageVertices[3].X -= c3x;
            }
        }
        /// <summary>
        /// Mirror of ResizeCornerLeftUp, with vertex 0 fixed and vertex 2 dragged. Its displacement
        /// comes from tmpX2/tmpY2 rather than from vertex 2, so callers must set those first.
        /// </summary>
        private void ResizeCornerRightDown(float oldy, float oldx, GuiZone markedzone, out float c1x, out float c1y, out float c3x, out float c3y)
        {
            IMHelper.ProjectAonB(tmpX2 - oldx, tmpY2 - oldy,
                markedzone.ImageVertices[1].X - markedzone.ImageVertices[0].X,
                markedzone.ImageVertices[1].Y - markedzone.ImageVertices[0].Y, out c1x, out c1y);
            markedzone.ImageVertices[1].X += c1x;
            markedzone.ImageVertices[1].Y += c1y;

            IMHelper.ProjectAonB(tmpX2 - oldx, tmpY2 - oldy,
                markedzone.ImageVertices[3].X - markedzone.ImageVertices[0].X,
                markedzone.ImageVertices[3].Y - markedzone.ImageVertices[0].Y, out c3x, out c3y);
            markedzone.ImageVertices[3].X += c3x;
            markedzone.ImageVertices[3].Y += c3y;

            var scaleImgCoord = Math.Abs(IMActivity.mapManager.guimap.Map.ImageInfo.WorldBottomRight.X - IMActivity.mapManager.guimap.Map.ImageInfo.WorldTopLeft.X) / IMActivity.mapManager.guimap.Width();

            if (!markedzone.AcceptableSize(scaleImgCoord)) {
                markedzone.ImageVertices[2].Y = oldy;
                markedzone.ImageVertices[2].X = oldx;

                markedzone.ImageVertices[1].Y -= c1y;
                markedzone.ImageVertices[1].X -= c1x;

                markedzone.ImageVertices[3].Y -= c3y;
                markedzone.ImageVertices[3].X -= c3x;
            }
        }

        /// <summary>
        /// Checks if the map is outside the drawspace
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="scaleFactor"></param>
        /// <returns></returns>
        private bool CheckPanBoundrys(float x, float y, float scaleFactor)
        {
            // Accepts an offset while some of the scaled, unrotated bitmap stays on screen.
            // Example: a 1000 px wide map at scale 1 allows x from just above −1000 to just below
            // the view width.
            if (x > -map.Width * scaleFactor && y > -map.Height * scaleFactor)
            {
                if (x < Width && y < Height)
                {
                    return true;
                }
            }
            return false;
        }

        protected override void OnDraw(Canvas canvas)
        {
            
            base.OnDraw(canvas);

            canvas.Save();

            // On the first draw the offset is set to 20% of the canvas width on both axes, which
            // replaces the values restored in the constructor.
            if (firstdraw)
            {
                _posX = canvas.Width * 0.2f;
                _posY = canvas.Width * 0.2f;
                firstdraw = false;
            }

            // Translate and then scale, so drawing in image coordinates lands at pos + scale ×
            // image, the inverse of the touch conversion.
            canvas.Translate(_posX, _posY);
            canvas.Scale(_scaleFactor, _scaleFactor);

            var portmatrix = new Matrix();
            portmatrix.PostRotate(CanvasRotation, map.Width / 2, map.Height / 2);
            canvas.DrawBitmap(map, portmatrix, null);

            // Scale the icon, centre it on the charger pose (given as a fraction of the bitmap
            // size), and turn it back by −rotation about that point. Then turn it with the map
            // about the centre. The two turns cancel for the icon's direction, so it stays upright
            // and only its position follows the map rotation.
            var matrix = new Matrix();
            matrix.PostScale(IMActivity.mapManager.guimap.ChargerScaleFactor, IMActivity.mapManager.guimap.ChargerScaleFactor);
            matrix.PostTranslate(map.Width * IMActivity.mapManager.guimap.ChargerPoseImageCoordinates.X - IMActivity.mapManager.guimap.ChargerScaleFactor * charger.Width / 2f, map.Height * IMActivity.mapManager.guimap.ChargerPoseImageCoordinates.Y - IMActivity.mapManager.guimap.ChargerScaleFactor * charger.Height / 2f);
            matrix.PostRotate(-CanvasRotation, map.Width * IMActivity.mapManager.guimap.ChargerPoseImageCoordinates.X, map.Height * IMActivity.mapManager.guimap.ChargerPoseImageCoordinates.Y);
            matrix.PostRotate(CanvasRotation, map.Width / 2, map.Height / 2);
            canvas.DrawBitmap(charger, matrix, null);

            var paintAlpha50 = new Paint();
            paintAlpha50.Color = Color.Green;
            paintAlpha50.Alpha = 50;
            paintAlpha50.SetStyle(Paint.Style.Stroke);
            paintAlpha50.StrokeWidth = 5;


            //Draw user drawn objects
            if ((mode == mapmode.Rect) && (markedZoneId == "") && createFigureInProgress)
            {
                canvas.DrawRect(tmpX, tmpY, tmpX2, tmpY2, paintAlpha50);
            }

            if (IMActivity != null)
            {
                foreach (GuiZone zone in IMActivity?.mapManager.guimap.GuiZones)
                {
                    zone.Draw(canvas, this);
                }
            }

            canvas.Restore();
        }

        #region MAPMODE

        public enum mapmode
        {
            Pointer = 1,
            Rect = 2,
            Free = 3
        }

        #endregion

        #region Nested Classes

        /// <summary>
        /// Pinch zoom that keeps the image point under the fingers fixed.
        /// </summary>
        private class MyScaleListener : Android.Views.ScaleGestureDetector.SimpleOnScaleGestureListener
        {
            private readonly MapZoneEditView _view;
            public MyScaleListener(MapZoneEditView view)
            {
                _view = view;
            }

            public override bool OnScale(Android.Views.ScaleGestureDetector detector)
            {
                _view.createFigureInProgress = false;
                var scaleChange = detector.ScaleFactor;
                // New offset = pos + (focus − pos)(1 − s). Example: pos 0, focus 100 and s 2 give
                // delta −100. The image point under the focus is (100 − 0) / 1 = 100 before and
                // (100 + 100) / 2 = 100 after.
                var deltax = (detector.FocusX - _view._posX) * (1 - scaleChange);
                var deltay = (detector.FocusY - _view._posY) * (1 - scaleChange);

                // The zoom is applied only when the resulting offset is in bounds and the scale
                // stays strictly between MINZOOM and MAXZOOM. Returning false makes the detector
                // keep measuring from the last accepted event.
                if (_view.CheckPanBoundrys(_view._posX + deltax, _view._posY + deltay, _view._scaleFactor * scaleChange) & (_view._scaleFactor * scaleChange < MAXZOOM) & (_view._scaleFactor * scaleChange > MINZOOM))
                {
                    _view._scaleFactor *= detector.ScaleFactor;
                    _view._posX += deltax;
                    _view._posY += deltay;

                    if (_view._scaleFactor > MAXZOOM)
                    {
                        _view._scaleFactor = MAXZOOM;
                    }

                    if (_view._scaleFactor < MINZOOM)
                    {
                        _view._scaleFactor = MINZOOM;
                    }
                    _view.Invalidate();
                    return true;
                }
                return false;
            }
        }

        #endregion
    }
}
