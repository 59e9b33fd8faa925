// Stand-in for BestHTTP's HTTPResponse: the body of a finished request.
using System.Text;
using UnityEngine;

namespace BestHTTP
{
	public class HTTPResponse
	{
		public HTTPResponse(byte[] data)
		{
			Data = data;
		}

		public byte[] Data { get; }

		public string DataAsText
		{
			get { return Encoding.UTF8.GetString(Data); }
		}

		public Texture2D DataAsTexture2D
		{
			get
			{
				Texture2D texture = new Texture2D(0, 0);
				texture.LoadImage(Data);
				return texture;
			}
		}
	}
}
