// Stand-in for UnityEngine.TextAsset: a file the project ships under a Resources folder.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; } = new byte[0];
		public string text => Encoding.UTF8.GetString(bytes);
	}
}
