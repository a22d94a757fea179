// Stand-in for Unity's WWW: a GET (or a POST when there is post data) run on a worker task over
// HttpClient, or a file read for file:// URLs; bytes are empty until it has finished.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient http_ = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

		volatile bool isDone_;
		byte[] bytes_ = new byte[0];

		public WWW(string url) : this(url, (byte[])null, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Task.Run(() => Run(url, postData, headers));
		}

		public string url { get; private set; }
		public byte[] bytes { get { return isDone_ ? bytes_ : new byte[0]; } }
		/// <summary>
		/// threeD and stream are ignored, unlike Unity, which uses them for the clip.
		/// </summary>
		public AudioClip GetAudioClip(bool threeD, bool stream) { return AudioClip.FromBytes(Path.GetFileNameWithoutExtension(url), bytes); }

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
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				isDone_ = true;
			}
		}
	}
}
