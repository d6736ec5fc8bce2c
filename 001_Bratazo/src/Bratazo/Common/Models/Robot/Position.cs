/*
 * A plain pair of float X and Y coordinates.
 */
namespace Bratazo.Common.Models.Robot
{
  public class Position
  {
    public float X { get; set; }
    public float Y { get; set; }
  }
}
