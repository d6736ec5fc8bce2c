/*
 * A float 2D point type that moves points through Matrix2d, adds and subtracts them, and measures
 * distance, along with a zone that is outlined by such points.
 */
using Bratazo.Common.CleaningSessions;
using Bratazo.Common.Math2d;
using System;
using System.Collections.Generic;

namespace Bratazo.Common.InteractiveMaps
{
  public class MapPoint
  {
    public float X { get; set; }
    public float Y { get; set; }

    public MapPoint() { }

    public MapPoint(float x, float y)
    {
      X = x;
      Y = y;
    }

    /// <summary>
    /// Transforms the point as a row vector, so translation in the matrix's third row is applied.
    /// </summary>
    public MapPoint(MapPoint point, Matrix2d matrix)
    {
      var vector = new Vector2d(point.X, point.Y) * matrix;
      X = vector.X; Y = vector.Y;
    }

    public MapPoint(float x, float y, Matrix2d matrix)
    {
      var vector = new Vector2d(x, y) * matrix;
      X = vector.X; Y = vector.Y;
    }

    public static MapPoint operator +(MapPoint lv, MapPoint rv)
    {
      return new MapPoint { X = lv.X + rv.X, Y = lv.Y + rv.Y };
    }
    public static MapPoint operator -(MapPoint lv, MapPoint rv)
    {
      return new MapPoint { X = lv.X - rv.X, Y = lv.Y - rv.Y };
    }

    /// <summary>
    /// Euclidean distance. For example, (0,0) to (3,4) gives sqrt(9+16) = 5.
    /// </summary>
    public float distanceTo(MapPoint otherPoint)
    {
      float dx = Math.Abs(otherPoint.X - X);
      float dy = Math.Abs(otherPoint.Y - Y);
      return (float)Math.Sqrt(dx * dx + dy * dy);
    }

    /// <summary>
    /// Returns a new point with the same coordinates, so changing it leaves the original alone.
    /// </summary>
    public MapPoint Clone() => new MapPoint { X = X, Y = Y };
  }

  public class Zone
  {
    public string Name { get; set; }
    public string Id { get; set; }
    public ZoneType ZoneType { get; set; }
    public RoomCategory RoomCategory { get; set; }
    public List<MapPoint> Vertices { get; set; }
  }
}
