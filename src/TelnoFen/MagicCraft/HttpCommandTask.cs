/*
 * One Lua command in flight: posts its AMF3 body, retrying a failed connection up to
 * DataStorage.RETRY_COUNT times, and finishes on the main thread (through HttpService) with the
 * decoded reply. A reply whose status is not 0 is an error: Error is raised, or HttpService's
 * UnhandledError when nobody listens to Error, and then Completed with success false.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Interlace.Amf;
using TelnoFen.Infrastructure;

namespace TelnoFen.MagicCraft
{
	public class HttpCommandTask : ProgressableTask
	{
		static readonly HttpClient client_ = new HttpClient();

		readonly HttpService service_;
		readonly string url_;
		readonly byte[] body_;

		internal HttpCommandTask(HttpService service, string url, byte[] body)
		{
			service_ = service;
			url_ = url;
			body_ = body;
		}

		/// <summary>
		/// Hides ProgressableTask.Error, so this task can tell whether anyone handles an error
		/// before passing it on to HttpService.UnhandledError.
		/// </summary>
		public new event EventHandler<ErrorEventArguments> Error;

		public bool success { get; private set; }

		/// <summary>
		/// 0 when the server accepted the command; otherwise the server's error code, or
		/// ErrorCode.ConnectionTimeMaxedOut when no reply came.
		/// </summary>
		public int status { get; private set; }

		public AmfObject responseAmf { get; private set; }

		public override void Start()
		{
			Task.Run(Post);
		}

		async Task Post()
		{
			AmfObject reply = null;
			int code = 0;
			string message = null;
			for (int attempt = 1; ; attempt++)
			{
				try
				{
					using (var response = await client_.PostAsync(url_, new ByteArrayContent(body_)))
					{
						response.EnsureSuccessStatusCode();
						reply = (AmfObject)AmfReader.Read(await response.Content.ReadAsByteArrayAsync());
					}
					AmfHelper.TryGet(reply, "status", out code);
					AmfHelper.TryGet(reply, "error", out message);
					break;
				}
				catch (Exception e)
				{
					if (attempt >= DataStorage.RETRY_COUNT)
					{
						reply = null;
						code = (int)ErrorCode.ConnectionTimeMaxedOut;
						message = e.Message;
						break;
					}
					await Task.Delay(500);
				}
			}
			service_.RunOnMainThread(() => Finish(reply, code, message));
		}

		void Finish(AmfObject reply, int code, string message)
		{
			responseAmf = reply;
			status = code;
			success = code == 0;
			if (!success)
			{
				Log.Warning("Lua command to {0} failed: {1} {2}", url_, code, message);
				var args = new ErrorEventArguments(message ?? string.Empty, code);
				if (Error != null)
				{
					Error(this, args);
				}
				else
				{
					service_.ReportUnhandledError(this, args);
				}
			}
			ReportProgress(1f);
			Complete();
		}
	}
}
