/*
 * Sends Lua commands over HTTP. A request is a StringDic holding the command name under "cmd" and
 * the session's fields (user_id, sid, pers_id); it goes as one AMF3 object in a POST body to the
 * session's current Lua url unless another is given. Replies are raised on the main thread from
 * the Update event, so a caller always subscribes to the task before it completes.
 */
using System;
using System.Collections.Concurrent;
using Interlace.Amf;
using TelnoFen.Infrastructure;

namespace TelnoFen.MagicCraft
{
	public class HttpService : Singleton
	{
		public const string COMMAND_KEY = "cmd";

		readonly ConcurrentQueue<Action> finished_ = new ConcurrentQueue<Action>();
		PermanentUnityEvent unityEvent_;

		public event EventHandler<ErrorEventArguments> UnhandledError;

		public StringDic BuildRequest(string command)
		{
			var request = new StringDic();
			request[COMMAND_KEY] = command;
			SessionManager sessionManager;
			if (SingletonManager.TryGet(out sessionManager))
			{
				foreach (var field in sessionManager.Data)
				{
					request[field.Key] = field.Value;
				}
			}
			return request;
		}

		public HttpCommandTask Send(string command)
		{
			return Send(BuildRequest(command));
		}

		public HttpCommandTask Send(StringDic request)
		{
			SessionManager sessionManager;
			string url = SingletonManager.TryGet(out sessionManager) ? sessionManager.luaServer : ServerConfig.AUTH_URL;
			return Send(request, url);
		}

		public HttpCommandTask Send(StringDic request, string url)
		{
			// Replies are delivered from the permanent Update, which outlives the game states
			// (each state's own UnityEvent is disposed with it). The handler is attached on the
			// first send, when that service is surely initialised.
			if (unityEvent_ == null)
			{
				unityEvent_ = SingletonManager.Get<PermanentUnityEvent>();
				unityEvent_.Subscribe(UnityEventType.Update, DeliverReplies);
			}

			Log.Info("Lua command {0} to {1}", request[COMMAND_KEY], url);
			var task = new HttpCommandTask(this, url, AmfWriter.Write(request));
			task.Start();
			return task;
		}

		public override void Dispose()
		{
			if (unityEvent_ != null)
			{
				unityEvent_.Unsubscribe(UnityEventType.Update, DeliverReplies);
				unityEvent_ = null;
			}
			base.Dispose();
		}

		internal void RunOnMainThread(Action action)
		{
			finished_.Enqueue(action);
		}

		internal void ReportUnhandledError(HttpCommandTask task, ErrorEventArguments e)
		{
			if (UnhandledError != null)
			{
				UnhandledError(task, e);
			}
		}

		void DeliverReplies()
		{
			Action action;
			while (finished_.TryDequeue(out action))
			{
				action();
			}
		}
	}
}
