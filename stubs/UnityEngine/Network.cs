// Stand-in for the Unity engine's WWW and AssetBundle (UnityEngine), written for this build: WWW does a real HTTP request with a short timeout.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(3) };
		readonly object m_Lock = new object();
		volatile bool m_bDone;
		string m_sError;
		byte[] m_Bytes = new byte[0];

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Task.Run(() => Fetch(url, postData, headers));
		}

		async Task Fetch(string address, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				using (var req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, address))
				{
					if (postData != null)
					{
						req.Content = new ByteArrayContent(postData);
						req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
					}
					if (headers != null)
						foreach (var kv in headers)
							if (!kv.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) req.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
					using (HttpResponseMessage resp = await s_Client.SendAsync(req).ConfigureAwait(false))
					{
						byte[] body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						lock (m_Lock)
						{
							m_Bytes = body;
							if (!resp.IsSuccessStatusCode) m_sError = (int)resp.StatusCode + " " + resp.ReasonPhrase;
						}
					}
				}
			}
			catch (Exception e)
			{
				lock (m_Lock) m_sError = e is TaskCanceledException ? "Request timeout" : e.GetBaseException().Message;
			}
			m_bDone = true;
		}

		public string url { get; private set; }
		public bool isDone { get { return m_bDone; } }
		public float progress { get { return m_bDone ? 1f : 0f; } }
		public string error { get { lock (m_Lock) return m_bDone ? m_sError : null; } }
		public byte[] bytes { get { lock (m_Lock) return m_bDone ? m_Bytes : new byte[0]; } }
		public string text { get { byte[] b = bytes; return Encoding.UTF8.GetString(b); } }
		/// <summary>
		/// This does nothing here, so a running request carries on. Unity's Dispose aborts the
		/// request and frees its data.
		/// </summary>
		public void Dispose() { }

		public static string EscapeURL(string s)
		{
			if (s == null) return null;
			var sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
				else if (c == ' ') sb.Append('+');
				else sb.Append('%').Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}

	public sealed class AssetBundle : Object
	{
		/// <summary>
		/// This always returns null without reading the file, unlike Unity, which loads the bundle
		/// from the given path.
		/// </summary>
		public static AssetBundle CreateFromFile(string path) { return null; }
	}
}
