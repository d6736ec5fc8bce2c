/*
 * A 3x3 affine matrix for row vectors: a point is transformed as v * M, and translation sits in
 * the third row. Products compose left to right, so v * (A * B) applies A first and B second.
 * Inverse builds the adjoint and scales it by 1/determinant, and it returns identity when the
 * determinant rounds to zero. Vector2d's * operator hands off to Transform, so the same convention
 * holds throughout.
 */
namespace Bratazo.Common.Math2d
{
  public struct Matrix2d
  {
    public Matrix2d(float m_1_1, float m_1_2, float m_1_3, float m_2_1, float m_2_2, float m_2_3, float m_3_1, float m_3_2, float m_3_3)
    {
      M_1_1 = m_1_1;
      M_1_2 = m_1_2;
      M_1_3 = m_1_3;
      M_2_1 = m_2_1;
      M_2_2 = m_2_2;
      M_2_3 = m_2_3;
      M_3_1 = m_3_1;
      M_3_2 = m_3_2;
      M_3_3 = m_3_3;
    }

    public float M_1_1 { get; set; }
    public float M_1_2 { get; set; }
    public float M_1_3 { get; set; }
    public float M_2_1 { get; set; }
    public float M_2_2 { set; get; }
    public float M_2_3 { get; set; }
    public float M_3_1 { get; set; }
    public float M_3_2 { get; set; }
    public float M_3_3 { get; set; }

    public static Matrix2d Identity { get { return new Matrix2d(1, 0, 0, 0, 1, 0, 0, 0, 1); } }

    /// <summary>
    /// Angle in radians. (1,0) * Rotation(θ) = (cos θ, sin θ), which turns counterclockwise when y
    /// points up.
    /// </summary>
    public static Matrix2d Rotation(float rotation)
    {
      float cos = Mathf.Cos(rotation);
      float sin = Mathf.Sin(rotation);
      return new Matrix2d(cos, sin, 0, -sin, cos, 0, 0, 0, 1);
    }
    public static Matrix2d Scale(float scale)
    {
      return Scale(new Vector2d(scale, scale));
    }
    public static Matrix2d Scale(Vector2d scale)
    {
      return new Matrix2d(scale.X, 0, 0, 0, scale.Y, 0, 0, 0, 1);
    }
    /// <summary>
    /// For example, (2,3) * Translation((5,1)) = (7,4).
    /// </summary>
    public static Matrix2d Translation(Vector2d translation)
    {
      return new Matrix2d(1, 0, 0, 0, 1, 0, translation.X, translation.Y, 1);
    }

    #region Get Vector

    /// <summary>
    /// Cofactor expansion along the first row.
    /// </summary>
    public float Determinant()
    {
      float e0 = M_1_1 * (M_2_2 * M_3_3 - M_3_2 * M_2_3);
      float e1 = M_1_2 * (M_2_1 * M_3_3 - M_3_1 * M_2_3);
      float e2 = M_1_3 * (M_2_1 * M_3_2 - M_3_1 * M_2_2);
      return e0 - e1 + e2;
    }

    public Matrix2d Inverse()
    {
      float determinant = Determinant();
      // The determinant is rounded to 4 digits, so any |det| below 0.00005 counts as singular. In
      // that case identity is returned instead of dividing.
      if (Mathf.Round(determinant) == 0)
      {
        return Matrix2d.Identity;
      }
      else
      {
        // The adjoint divided by the determinant gives the inverse.
        return Adjoint() * (1 / determinant);
      }
    }

    /// <summary>
    /// Treats the vector as (x, y, 1). The third column (M_1_3, M_2_3, M_3_3) is never read, so the
    /// result stays affine.
    /// </summary>
    public Vector2d Transform(Vector2d vector)
    {
      return new Vector2d
      {
        X = (vector.X * M_1_1) + (vector.Y * M_2_1) + (1 * M_3_1),
        Y = (vector.X * M_1_2) + (vector.Y * M_2_2) + (1 * M_3_2),
      };
    }

    public void Transform(float x, float y, out float dx, out float dy)
    {
      var vector = new Vector2d(x, y);
      vector = Transform(vector);
      dx = vector.X;
      dy = vector.Y;
    }

    /// <summary>
    /// Standard row-by-column product. The order matters: matrix1 is applied to a vector before
    /// matrix2.
    /// </summary>
    public static Matrix2d operator *(Matrix2d matrix1, Matrix2d matrix2)
    {
      return new Matrix2d(
          matrix1.M_1_1 * matrix2.M_1_1 + matrix1.M_1_2 * matrix2.M_2_1 + matrix1.M_1_3 * matrix2.M_3_1,
          matrix1.M_1_1 * matrix2.M_1_2 + matrix1.M_1_2 * matrix2.M_2_2 + matrix1.M_1_3 * matrix2.M_3_2,
          matrix1.M_1_1 * matrix2.M_1_3 + matrix1.M_1_2 * matrix2.M_2_3 + matrix1.M_1_3 * matrix2.M_3_3,
          matrix1.M_2_1 * matrix2.M_1_1 + matrix1.M_2_2 * matrix2.M_2_1 + matrix1.M_2_3 * matrix2.M_3_1,
          matrix1.M_2_1 * matrix2.M_1_2 + matrix1.M_2_2 * matrix2.M_2_2 + matrix1.M_2_3 * matrix2.M_3_2,
          matrix1.M_2_1 * matrix2.M_1_3 + matrix1.M_2_2 * matrix2.M_2_3 + matrix1.M_2_3 * matrix2.M_3_3,
          matrix1.M_3_1 * matrix2.M_1_1 + matrix1.M_3_2 * matrix2.M_2_1 + matrix1.M_3_3 * matrix2.M_3_1,
          matrix1.M_3_1 * matrix2.M_1_2 + matrix1.M_3_2 * matrix2.M_2_2 + matrix1.M_3_3 * matrix2.M_3_2,
          matrix1.M_3_1 * matrix2.M_1_3 + matrix1.M_3_2 * matrix2.M_2_3 + matrix1.M_3_3 * matrix2.M_3_3
        );
    }


    public static Vector2d operator *(Vector2d vector, Matrix2d matrix)
    {
      return matrix.Transform(vector);
    }

    /// <summary>
    /// The struct arrives by value, so scaling the parameter leaves the caller's matrix unchanged.
    /// All nine entries are scaled, including the third column.
    /// </summary>
    public static Matrix2d operator *(Matrix2d matrix, float f)
    {
      matrix.M_1_1 *= f;
      matrix.M_1_2 *= f;
      matrix.M_1_3 *= f;
      matrix.M_2_1 *= f;
      matrix.M_2_2 *= f;
      matrix.M_2_3 *= f;
      matrix.M_3_1 *= f;
      matrix.M_3_2 *= f;
      matrix.M_3_3 *= f;

      return matrix;
    }

    /// <summary>
    /// Result is in radians in the range -PI..PI, from Atan2. Only the linear part acts on the
    /// direction; translation is left out.
    /// </summary>
    public float TransformAngle(float angle)
    {
      var vector = Vector2d.FromAngle(angle);
      vector = new Vector2d((vector.X * M_1_1) + (vector.Y * M_2_1), (vector.X * M_1_2) + (vector.Y * M_2_2));
      vector = vector.Normalized();
      return vector.DirectionToAngle();
    }

    /// <summary>
    /// The transpose of the cofactor matrix. For example, M_1_2 here is the cofactor of element
    /// (2,1).
    /// </summary>
    public Matrix2d Adjoint()
    {
      return new Matrix2d
      {
        M_1_1 = M_3_3 * M_2_2 - M_3_2 * M_2_3,
        M_1_2 = -(M_3_3 * M_1_2 - M_3_2 * M_1_3),
        M_1_3 = M_2_3 * M_1_2 - M_2_2 * M_1_3,
        M_2_1 = -(M_3_3 * M_2_1 - M_3_1 * M_2_3),
        M_2_2 = M_3_3 * M_1_1 - M_3_1 * M_1_3,
        M_2_3 = -(M_2_3 * M_1_1 - M_2_1 * M_1_3),
        M_3_1 = M_3_2 * M_2_1 - M_3_1 * M_2_2,
        M_3_2 = -(M_3_2 * M_1_1 - M_3_1 * M_1_2),
        M_3_3 = M_2_2 * M_1_1 - M_2_1 * M_1_2,
      };
    }

    #endregion




  }
}
