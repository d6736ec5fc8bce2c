/*
 * Computes the vector projection of a onto b, (a·b / b·b)·b, for raw floats or for MapPoints.
 */
using TelsaRio.Common.Functionallity;

using Bratazo.Common.CleaningSessions;
using Bratazo.Common.InteractiveMaps;
using Bratazo.Common.Math2d;

namespace TelsaRio.Common.InteractiveMaps
{
    public static class IMHelper
    {
        public static void ProjectAonB(float a_x, float a_y, float b_x, float b_y, out float result_x, out float result_y)
        {
            // Example: a=(3,4) and b=(2,0) give a dot product of 6 and |b|² of 4, so the result is
            // (3,0). A zero b gives 0/0, which is NaN in both outputs.
            result_x = (b_x * (a_x * b_x + a_y * b_y)) / (b_x * b_x + b_y * b_y);
            result_y = (b_y * (a_x * b_x + a_y * b_y)) / (b_x * b_x + b_y * b_y);
        }

        public static MapPoint ProjectAonB(MapPoint a, MapPoint b)
        {
            MapPoint point = new MapPoint();
            point.X = (b.X * (a.X * b.X + a.Y * b.Y)) / (b.X * b.X + b.Y * b.Y);
            point.Y = (b.Y * (a.X * b.X + a.Y * b.Y)) / (b.X * b.X + b.Y * b.Y);
            return point;
        }
    }
}
