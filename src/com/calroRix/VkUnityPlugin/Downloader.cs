/*
 * Fetches a URL on a coroutine and, once the request finishes, passes the WWW and caller
 * parameters to an optional callback.
 */
using UnityEngine;
using System;
using System.Collections;

using System.Collections.Generic;


namespace com.calroRix.VkUnityPlugin
{
	public class Downloader : MonoBehaviour
	{
		public void download(string murl, Action<WWW, object[]> doWhenFinished, object[] parameters)
		{
			StartCoroutine (_download (murl,doWhenFinished, parameters));
		}

		private IEnumerator _download(string url,Action<WWW, object[]> doWhenFinished, object[] parameters)
		{

			// Characters not allowed in a URI are percent-escaped first.
			WWW www = new WWW(Uri.EscapeUriString(url)); 
			yield return www;

			if (doWhenFinished != null)
				doWhenFinished(www, parameters);
		}
	}
}
