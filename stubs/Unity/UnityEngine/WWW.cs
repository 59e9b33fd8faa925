// Stand-in for UnityEngine.WWW: a real HTTP GET on a background thread, to LG_SERVER (else it fails "offline").
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// Only the GET constructor exists; Unity's WWW can also post a form or raw bytes.
	/// </summary>
	public class WWW
	{
		static readonly HttpClient s_client = new HttpClient();
		volatile bool m_done;
		byte[] m_bytes = new byte[0];
		string m_error;

		public WWW(string url)
		{
			this.url = url;
			string target = Engine.rewriteUrl(url);
			if (target == null)
			{
				m_error = "offline";
				m_done = true;
				return;
			}
			Task.Run(async () =>
			{
				try
				{
					HttpResponseMessage r = await s_client.GetAsync(target);
					m_bytes = await r.Content.ReadAsByteArrayAsync();
					if (!r.IsSuccessStatusCode)
						m_error = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
				catch (Exception e)
				{
					m_error = e.Message;
				}
				m_done = true;
			});
		}

		public string url { get; }
		public bool isDone => m_done;
		public string error => m_error;
		public byte[] bytes => m_bytes;
		public string text => Encoding.UTF8.GetString(m_bytes);
	}
}
