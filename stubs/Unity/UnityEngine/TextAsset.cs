// Stand-in for UnityEngine.TextAsset (the project ships none, so Resources never returns one).
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; } = new byte[0];
		public string text => Encoding.UTF8.GetString(bytes);
	}
}
