// Stand-in for UnityEngine.Matrix4x4: translation and scale only (the stand-in's transforms do not rotate).
namespace UnityEngine
{
	/// <summary>
	/// Keeps only scale and translation, so TRS ignores the rotation that Unity's full 4x4 matrix
	/// applies.
	/// </summary>
	public struct Matrix4x4
	{
		public float m00, m11, m22, m03, m13, m23;

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			return new Matrix4x4 { m00 = s.x, m11 = s.y, m22 = s.z, m03 = pos.x, m13 = pos.y, m23 = pos.z };
		}

		public Matrix4x4 inverse => new Matrix4x4 { m00 = 1 / m00, m11 = 1 / m11, m22 = 1 / m22, m03 = -m03 / m00, m13 = -m13 / m11, m23 = -m23 / m22 };

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			return new Matrix4x4 { m00 = a.m00 * b.m00, m11 = a.m11 * b.m11, m22 = a.m22 * b.m22,
				m03 = a.m00 * b.m03 + a.m03, m13 = a.m11 * b.m13 + a.m13, m23 = a.m22 * b.m23 + a.m23 };
		}

		public Vector3 MultiplyPoint(Vector3 p) => new Vector3(m00 * p.x + m03, m11 * p.y + m13, m22 * p.z + m23);
		public Vector3 MultiplyVector(Vector3 v) => new Vector3(m00 * v.x, m11 * v.y, m22 * v.z);
	}
}
