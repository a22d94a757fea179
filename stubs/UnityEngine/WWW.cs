// Stand-in for Unity's WWW and WWWForm: a GET (or a POST when there is post data) run on a worker
// task over HttpClient, or a file read for file:// URLs; isDone turns true when it has finished
// (poll it, or yield it from a coroutine). The results are read on the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient http_ = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

		volatile bool isDone_;
		byte[] bytes_ = new byte[0];
		string error_;
		Dictionary<string, string> responseHeaders_ = new Dictionary<string, string>();
		Texture2D texture_;
		AssetBundle assetBundle_;

		public WWW(string url) : this(url, (byte[])null, null) { }

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

		public WWW(string url, byte[] postData) : this(url, postData, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Task.Run(() => Run(url, postData, headers));
		}

		public string url { get; private set; }
		public bool isDone { get { return isDone_; } }
		public float progress { get { return isDone_ ? 1f : 0f; } }
		public float uploadProgress { get { return isDone_ ? 1f : 0f; } }
		public int bytesDownloaded { get { return isDone_ ? bytes_.Length : 0; } }
		public string error { get { return isDone_ ? error_ : null; } }
		public byte[] bytes { get { return isDone_ ? bytes_ : new byte[0]; } }
		public string text { get { return isDone_ ? Encoding.UTF8.GetString(bytes_) : ""; } }
		public Dictionary<string, string> responseHeaders { get { return responseHeaders_; } }
		public override bool keepWaiting { get { return !isDone_; } }

		public Texture2D texture
		{
			get
			{
				if (texture_ == null)
				{
					texture_ = new Texture2D(2, 2);
					texture_.LoadImage(bytes);
				}
				return texture_;
			}
		}

		public AssetBundle assetBundle
		{
			get { return assetBundle_ ?? (assetBundle_ = isDone_ && error_ == null ? AssetBundle.LoadFromMemory(bytes_) : null); }
		}

		public AudioClip GetAudioClip() { return GetAudioClip(true, false); }
		public AudioClip GetAudioClip(bool threeD) { return GetAudioClip(threeD, false); }
		public AudioClip GetAudioClip(bool threeD, bool stream) { return AudioClip.FromBytes(Path.GetFileNameWithoutExtension(url), bytes); }
		public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) { return GetAudioClip(threeD, stream); }

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s); }

		public void Dispose() { }

		async Task Run(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
				{
					string path = url.Substring(5);
					while (path.StartsWith("//"))
					{
						path = path.Substring(1);
					}
					path = Uri.UnescapeDataString(path);
					if (File.Exists(path))
					{
						bytes_ = File.ReadAllBytes(path);
					}
					else
					{
						error_ = "Couldn't open file " + path;
					}
					return;
				}
				using (HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url))
				{
					string contentType = "application/x-www-form-urlencoded";
					if (headers != null)
					{
						foreach (KeyValuePair<string, string> h in headers)
						{
							if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
							{
								contentType = h.Value;
							}
							else
							{
								request.Headers.TryAddWithoutValidation(h.Key, h.Value);
							}
						}
					}
					if (postData != null)
					{
						request.Content = new ByteArrayContent(postData);
						request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
					}
					using (HttpResponseMessage response = await http_.SendAsync(request).ConfigureAwait(false))
					{
						bytes_ = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						Dictionary<string, string> rh = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						rh["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
						foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
						{
							rh[h.Key] = string.Join(",", h.Value);
						}
						foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
						{
							rh[h.Key] = string.Join(",", h.Value);
						}
						responseHeaders_ = rh;
						if (!response.IsSuccessStatusCode)
						{
							error_ = (int)response.StatusCode + " " + response.ReasonPhrase;
						}
					}
				}
			}
			catch (Exception e)
			{
				error_ = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			finally
			{
				isDone_ = true;
			}
		}
	}

	/// Form fields for WWW: url-encoded, or multipart when binary data is added.
	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields_ = new List<KeyValuePair<string, string>>();
		readonly List<Tuple<string, byte[], string, string>> files_ = new List<Tuple<string, byte[], string, string>>();
		readonly string boundary_ = "----UnityFormBoundary" + Guid.NewGuid().ToString("N");

		public void AddField(string fieldName, string value) { fields_.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			files_.Add(Tuple.Create(fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
		}

		public Dictionary<string, string> headers
		{
			get
			{
				return new Dictionary<string, string>
				{
					{ "Content-Type", files_.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=\"" + boundary_ + "\"" }
				};
			}
		}

		public byte[] data
		{
			get
			{
				if (files_.Count == 0)
				{
					List<string> parts = fields_.ConvertAll(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value));
					return Encoding.UTF8.GetBytes(string.Join("&", parts));
				}
				MemoryStream ms = new MemoryStream();
				Action<string> write = s => { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); };
				foreach (KeyValuePair<string, string> f in fields_)
				{
					write("--" + boundary_ + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
				}
				foreach (Tuple<string, byte[], string, string> f in files_)
				{
					write("--" + boundary_ + "\r\nContent-Disposition: form-data; name=\"" + f.Item1 + "\"; filename=\"" + f.Item3 + "\"\r\nContent-Type: " + f.Item4 + "\r\n\r\n");
					ms.Write(f.Item2, 0, f.Item2.Length);
					write("\r\n");
				}
				write("--" + boundary_ + "--\r\n");
				return ms.ToArray();
			}
		}
	}
}
