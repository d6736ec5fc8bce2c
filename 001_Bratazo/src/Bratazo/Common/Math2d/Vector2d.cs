/*
 * An immutable-style float 2D vector with exact equality, rounded text output and angle helpers,
 * used by Matrix2d for transforms.
 */
namespace Bratazo.Common.Math2d
{
  public struct Vector2d
  {
    public float X { get; set; }
    public float Y { get; set; }

    public Vector2d(float x, float y)
    {
      X = x;
      Y = y;
    }

    public override string ToString()
    {             
      // Rounds to 4 digits for display only, so two vectors that print the same can still be
      // unequal.
      return string.Format("({0}, {1})", Mathf.Round(X), Mathf.Round(Y));
    }

    public override bool Equals(object obj)
    {
      return obj is Vector2d && this == (Vector2d)obj;
    }

    public override int GetHashCode()
    {
      // Uses the same X and Y as ==, so equal vectors give equal hashes.
      return X.GetHashCode() ^ Y.GetHashCode();
    }

    public static bool operator ==(Vector2d a, Vector2d b)
    {
      // Exact float comparison with no tolerance.
      return a.X == b.X && a.Y == b.Y;
    }

    public static bool operator !=(Vector2d a, Vector2d b)
    {
      return !(a == b);
    }   

    public Vector2d Round(int digits = 4)
    {
      return new Vector2d(Mathf.Round(X, digits), Mathf.Round(Y, digits)); 
    }    

    /// <summary>
    /// For example, FromAngle(0) = (1,0).
    /// </summary>
    public static Vector2d FromAngle(float angle)
    {
      return new Vector2d(Mathf.Cos(angle), Mathf.Sin(angle));
    }

    public float DirectionToAngle()
    {
      return Mathf.Atan2(Y, X);
    }

    /// <summary>
    /// A zero vector gives InvSqrt(0) = infinity, and 0 * infinity makes both components NaN.
    /// </summary>
    public Vector2d Normalized()
    {
      var inverse = Mathf.InvSqrt(X * X + Y * Y);
      return new Vector2d(X * inverse, Y * inverse);
    }    
  }
}
