// Stand-in for UnityEngine.Rect: setting xMin/yMin moves that edge and keeps xMax/yMax, as in Unity.
namespace UnityEngine
{
	/// <summary>
	/// Only position, size and edges exist; Unity's Rect also has center, Contains and Overlaps.
	/// </summary>
	public struct Rect
	{
		public float x { get; set; }
		public float y { get; set; }
		public float width { get; set; }
		public float height { get; set; }

		public Rect(float x, float y, float width, float height)
		{
			this.x = x; this.y = y; this.width = width; this.height = height;
		}

		public float xMin
		{
			get { return x; }
			set { float max = xMax; x = value; width = max - x; }
		}

		public float yMin
		{
			get { return y; }
			set { float max = yMax; y = value; height = max - y; }
		}

		public float xMax
		{
			get { return x + width; }
			set { width = value - x; }
		}

		public float yMax
		{
			get { return y + height; }
			set { height = value - y; }
		}
	}
}
