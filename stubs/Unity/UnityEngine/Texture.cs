// Stand-in for UnityEngine.Texture and TextureWrapMode.
namespace UnityEngine
{
	/// <summary>
	/// The base width and height are always 0 unless a subclass overrides them.
	/// </summary>
	public class Texture : Object
	{
		public virtual int width => 0;
		public virtual int height => 0;
		public TextureWrapMode wrapMode { get; set; }
	}

	public enum TextureWrapMode
	{
		Repeat,
		Clamp,
	}
}
