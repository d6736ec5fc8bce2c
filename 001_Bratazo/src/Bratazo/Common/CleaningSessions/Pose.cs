/*
 * Robot position and heading, with a multiplication operator that maps both through a 2D matrix.
 */
namespace Bratazo.Common.CleaningSessions
{
	public class Pose
	{
		public Pose()
		{
		}

		/// <summary>
		/// A null array, or one shorter than three elements, leaves X, Y and Theta at zero.
		/// Elements after the third are ignored.
		/// </summary>
		public Pose(float[] xya)
		{
			if (xya != null)
			{
				if (xya.Length >= 3)
				{
					X = xya[0];
					Y = xya[1];
					Theta = xya[2];
				}
			}
		}

		public float X { get; set; }
		public float Y { get; set; }
		public float Theta { get; set; }

		public static Pose operator *(Pose pose, Bratazo.Common.Math2d.Matrix2d matrix)
		{
			if (pose == null)
				return null;
			Pose result = new Pose();
			float x,y, px, py;
			matrix.Transform(pose.X, pose.Y, out x, out y);
			result.X = x;
			result.Y = y;

			// The heading is carried through the matrix by mapping a point one unit ahead along
			// Theta and then taking the angle between the two mapped points. This way any scaling
			// or mirroring in the matrix is reflected in the new Theta.
			float pX = pose.X + Math2d.Mathf.Cos(pose.Theta);
			float pY = pose.Y + Math2d.Mathf.Sin(pose.Theta);
			matrix.Transform(pX, pY, out px, out py);
			result.Theta = Math2d.Mathf.Atan2(py - y, px - x);
			return result;
		}
	}
}
