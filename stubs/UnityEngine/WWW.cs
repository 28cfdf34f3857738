// Stand-in for UnityEngine.WWW and WWWForm: real HTTP through HttpClient in the background; file:// reads the file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	// isDone turns true once the whole answer is in; a coroutine that yields the WWW waits for it.
	// error is set for a failed connection or an HTTP status of 400 and above ("404 Not Found");
	// responseHeaders have upper-case names, with "STATUS" holding the status line.
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient s_client = new HttpClient(new HttpClientHandler { UseCookies = false });

		readonly string m_url;
		readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
		volatile bool m_done;
		float m_progress;
		byte[] m_bytes = new byte[0];
		string m_error;
		Dictionary<string, string> m_headers = new Dictionary<string, string>();
		Texture2D m_texture;
		AssetBundle m_bundle;

		public WWW(string url) : this(url, null, (Hashtable)null)
		{
		}

		public WWW(string url, byte[] postData) : this(url, postData, (Hashtable)null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form.data, new Hashtable(form.headers))
		{
		}

		// A request with a body is a POST; without one, a GET.
		public WWW(string url, byte[] postData, Hashtable headers)
		{
			m_url = url;
			Task.Run(delegate { return Fetch(postData, headers); });
		}

		public string url { get { return m_url; } }
		public bool isDone { get { return m_done; } }
		public float progress { get { return m_done ? 1f : m_progress; } }
		public string error { get { return m_done ? m_error : null; } }
		public byte[] bytes { get { return m_done ? m_bytes : new byte[0]; } }
		public Dictionary<string, string> responseHeaders { get { return m_done ? m_headers : new Dictionary<string, string>(); } }

		public string text
		{
			get
			{
				// This always decodes UTF-8, dropping a leading BOM. Unity's WWW picks the
				// encoding from the charset in the Content-Type header.
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}

		// The size comes from the PNG or JPEG data; other data gives the engine's 8x8 error texture.
		public Texture2D texture
		{
			get
			{
				if (!m_done) return null;
				if ((object)m_texture == null)
				{
					m_texture = new Texture2D(2, 2);
					m_texture.LoadImage(m_bytes);
				}
				return m_texture;
			}
		}

		// No bundle content exists here: a downloaded bundle holds nothing.
		public AssetBundle assetBundle
		{
			get
			{
				if (!m_done || m_error != null) return null;
				if ((object)m_bundle == null) m_bundle = new AssetBundle();
				return m_bundle;
			}
		}

		public void Dispose()
		{
			m_cancel.Cancel();
		}

		async Task Fetch(byte[] postData, Hashtable headers)
		{
			Dictionary<string, string> received = new Dictionary<string, string>();
			try
			{
				if (m_url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
				{
					// The engine takes any number of slashes after "file:" before an absolute path.
					string path = "/" + Uri.UnescapeDataString(m_url.Substring(5).TrimStart('/'));
					m_bytes = await File.ReadAllBytesAsync(path, m_cancel.Token);
					return;
				}
				Uri uri = new Uri(m_url);
				HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri);
				if (postData != null) request.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (DictionaryEntry h in headers)
					{
						string key = h.Key.ToString(), value = h.Value.ToString();
						if (request.Content != null && key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
						{
							request.Content.Headers.Remove(key);
							request.Content.Headers.TryAddWithoutValidation(key, value);
						}
						else
							request.Headers.TryAddWithoutValidation(key, value);
					}
				using (HttpResponseMessage response = await s_client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, m_cancel.Token))
				{
					int code = (int)response.StatusCode;
					received["STATUS"] = "HTTP/" + response.Version.ToString(2) + " " + code + " " + response.ReasonPhrase;
					foreach (KeyValuePair<string, HeaderStringValues> h in response.Headers.NonValidated)
						received[h.Key.ToUpperInvariant()] = h.Value.ToString();
					foreach (KeyValuePair<string, HeaderStringValues> h in response.Content.Headers.NonValidated)
						received[h.Key.ToUpperInvariant()] = h.Value.ToString();
					long total = response.Content.Headers.ContentLength ?? 0;
					MemoryStream body = new MemoryStream();
					using (Stream s = await response.Content.ReadAsStreamAsync(m_cancel.Token))
					{
						byte[] buffer = new byte[16384];
						int n;
						while ((n = await s.ReadAsync(buffer, 0, buffer.Length, m_cancel.Token)) > 0)
						{
							body.Write(buffer, 0, n);
							if (total > 0) m_progress = Math.Min(0.99f, (float)body.Length / total);
						}
					}
					m_bytes = body.ToArray();
					if (code >= 400) m_error = code + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_error = e is OperationCanceledException ? "Request aborted" : e.Message;
			}
			finally
			{
				m_headers = received;
				m_done = true;
			}
		}
	}

	// Fields alone are sent url-encoded; with binary data the form is multipart.
	public sealed class WWWForm
	{
		readonly List<string[]> m_fields = new List<string[]>();
		readonly List<KeyValuePair<string[], byte[]>> m_files = new List<KeyValuePair<string[], byte[]>>();
		readonly string m_boundary = Guid.NewGuid().ToString("N");

		public void AddField(string fieldName, string value)
		{
			m_fields.Add(new string[] { fieldName, value });
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			m_files.Add(new KeyValuePair<string[], byte[]>(new string[] { fieldName, fileName, mimeType }, contents));
		}

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = m_files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=\"" + m_boundary + "\"";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				if (m_files.Count == 0)
				{
					List<string> pairs = new List<string>();
					foreach (string[] f in m_fields)
						pairs.Add(Uri.EscapeDataString(f[0]) + "=" + Uri.EscapeDataString(f[1] ?? ""));
					return Encoding.UTF8.GetBytes(string.Join("&", pairs));
				}
				MemoryStream m = new MemoryStream();
				foreach (string[] f in m_fields)
					Write(m, "--" + m_boundary + "\r\nContent-Disposition: form-data; name=\"" + f[0] + "\"\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n" + f[1] + "\r\n");
				foreach (KeyValuePair<string[], byte[]> f in m_files)
				{
					Write(m, "--" + m_boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key[0] + "\"; filename=\"" + f.Key[1]
						+ "\"\r\nContent-Type: " + (f.Key[2] ?? "application/octet-stream") + "\r\n\r\n");
					m.Write(f.Value, 0, f.Value.Length);
					Write(m, "\r\n");
				}
				Write(m, "--" + m_boundary + "--\r\n");
				return m.ToArray();
			}
		}

		static void Write(MemoryStream m, string s)
		{
			byte[] b = Encoding.UTF8.GetBytes(s);
			m.Write(b, 0, b.Length);
		}
	}
}
