// Stand-in for BestHTTP's HTTPResponse: the status and the body of a finished request.
using System.Text;
using UnityEngine;

namespace BestHTTP
{
	public class HTTPResponse
	{
		public HTTPResponse(int statusCode, byte[] data)
		{
			StatusCode = statusCode;
			Data = data;
		}

		public int StatusCode { get; }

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
