/*
 * Thin wrapper over the shared HttpService. It builds and sends command requests, passes the
 * service's unhandled errors on through OnError, and can start a repeating ping.
 */
using System;
using TelnoFen.Infrastructure;
using TelnoFen.Utils;
using TelnoFen.MagicCraft;

namespace TelnoFen.Network.Client
{
    public class LuaClientService
    {
        HttpService httpService;
        UnityTimer timer_;

        /// <summary>
        /// Starts with an empty delegate, so HandleServerError can raise it without a null check.
        /// </summary>
        public event EventHandler<ErrorEventArguments> OnError = delegate { };

        public LuaClientService()
        {
            SingletonManager.Get(out httpService);
            httpService.UnhandledError += HandleServerError;
        }

        public StringDic BuildRequest(string cmd)
        {
            return httpService.BuildRequest(cmd);
        }

        public HttpCommandTask Send(StringDic request)
        {
            return httpService.Send(request);
        }

        public void InitPingTimer(int pingTimeInterval)
        {
            timer_ = new UnityTimer(pingTimeInterval, true);
            timer_.repeat = true;
            timer_.Completeted += SendPing;

            // Pings once right away, then again on every tick of the repeating timer.
            SendPing();
        }

        void SendPing()
        {
            httpService.Send("ping");
        }

        void HandleServerError(object sender, ErrorEventArguments e)
        {
            OnError(this, e);
        }
    }
}
