// Stand-in for BestHTTP's HTTPRequest: real HTTP (System.Net.Http) to the LG_SERVER host, answered on the main thread.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
	/// <summary>
	/// Unlike BestHTTP, every request is sent to the LG_SERVER host, and with LG_SERVER unset no
	/// request is made and the callback gets a null response; DisableCache is ignored.
	/// </summary>
	public class HTTPRequest
	{
		static HttpClient s_client = new HttpClient();

		List<KeyValuePair<string, string>> m_headers = new List<KeyValuePair<string, string>>();
		HTTPMethods m_method;
		OnRequestFinishedDelegate m_callback;

		public Uri Uri { get; }
		public byte[] RawData { get; set; }
		public bool DisableCache { get; set; }

		public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
		{
			Uri = uri;
			m_method = methodType;
			m_callback = callback;
		}

		public void AddHeader(string name, string value)
		{
			m_headers.Add(new KeyValuePair<string, string>(name, value));
		}

		public HTTPRequest Send()
		{
			string url = Engine.rewriteUrl(Uri.AbsoluteUri);
			if (url == null)
			{
				Engine.post(() => m_callback?.Invoke(this, null));
				return this;
			}
			HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(m_method.ToString().ToUpperInvariant()), url);
			if (RawData != null)
				message.Content = new ByteArrayContent(RawData);
			foreach (KeyValuePair<string, string> h in m_headers)
				if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
					message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
			Task.Run(() =>
			{
				HTTPResponse response = null;
				try
				{
					using (HttpResponseMessage reply = s_client.Send(message))
						response = new HTTPResponse((int)reply.StatusCode, reply.Content.ReadAsByteArrayAsync().Result);
				}
				catch (Exception)
				{
				}
				Engine.post(() => m_callback?.Invoke(this, response));
			});
			return this;
		}
	}
}
