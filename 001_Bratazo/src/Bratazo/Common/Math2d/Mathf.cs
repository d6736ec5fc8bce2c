/*
 * Float wrappers over System.Math for the 2D math types, so callers don't have to cast doubles
 * back to float.
 */
using System;

namespace Bratazo.Common.Math2d
{
  public static class Mathf
  {
    public const float PI = (float)Math.PI;

    public static float Cos(float f)
    {
      return (float) Math.Cos(f);
    }

    public static float Sin(float f)
    {
      return (float) Math.Sin(f);
    }

    /// <summary>
    /// Math.Round defaults to banker's rounding, so 0.00005 at 4 digits goes to 0.
    /// </summary>
    public static float Round(float f, int digits = 4)
    {
      return (float)Math.Round(f, digits);
    }

    public static float Atan2(float y, float x)
    {
      return (float) Math.Atan2(y, x);
    }

    /// <summary>
    /// An input of 0 gives positive infinity rather than throwing.
    /// </summary>
    public static float InvSqrt(float value)
    {
      return (float)(1 / Math.Sqrt(value));
    }

    public static float Abs(float p)
    {
      return Math.Abs(p);
    }
  }
}
