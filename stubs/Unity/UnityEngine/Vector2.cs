// Stand-in for UnityEngine.Vector2.
namespace UnityEngine
{
	/// <summary>
	/// Has no arithmetic operators, unlike Unity's Vector2.
	/// </summary>
	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x; this.y = y;
		}

		public static Vector2 zero => new Vector2(0, 0);

		public override string ToString() => "(" + x.ToString("F1") + ", " + y.ToString("F1") + ")";
	}
}
