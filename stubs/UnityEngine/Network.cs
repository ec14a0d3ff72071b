// Stand-in for the Unity engine's WWW, WWWForm and AssetBundle (UnityEngine), written for this build: WWW does a real HTTP request with a short timeout.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
		public byte[] data
		{
			get
			{
				var sb = new StringBuilder();
				foreach (var kv in m_Fields)
				{
					if (sb.Length > 0) sb.Append('&');
					sb.Append(WWW.EscapeURL(kv.Key)).Append('=').Append(WWW.EscapeURL(kv.Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}

	public sealed class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(3) };
		readonly object m_Lock = new object();
		volatile bool m_bDone;
		string m_sError;
		byte[] m_Bytes = new byte[0];

		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, WWWForm form) : this(url, form?.data, form?.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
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
		public float uploadProgress { get { return m_bDone ? 1f : 0f; } }
		public string error { get { lock (m_Lock) return m_bDone ? m_sError : null; } }
		public byte[] bytes { get { lock (m_Lock) return m_bDone ? m_Bytes : new byte[0]; } }
		public string text { get { byte[] b = bytes; return Encoding.UTF8.GetString(b); } }
		public Texture2D texture { get { return new Texture2D(2, 2); } }
		public AudioClip audioClip { get { return null; } }
		public AssetBundle assetBundle { get { return null; } }
		public Dictionary<string, string> responseHeaders { get { return new Dictionary<string, string>(); } }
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
		public static string UnEscapeURL(string s) { return s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' ')); }
	}

	public sealed class AssetBundle : Object
	{
		public static AssetBundle CreateFromFile(string path) { return null; }
		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary) { return new AssetBundleCreateRequest { m_bDone = true }; }
		public Object mainAsset { get { return null; } }
		public Object Load(string name) { return null; }
		public Object Load(string name, Type type) { return null; }
		public Object[] LoadAll() { return new Object[0]; }
		public Object[] LoadAll(Type type) { return new Object[0]; }
		public bool Contains(string name) { return false; }
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public sealed class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get { return null; } }
	}
}
