/*
 * Restores a saved session without user input through a chain of asynchronous steps, each
 * continuing from the previous task's Completed event. First it checks reachability on a
 * Unity-thread queue. Then, if a stored session id, realm id and character id all exist, it pings
 * with the saved session, fetches servers, enters the saved realm and enters or creates a
 * character. A failure falls back once to login with stored credentials, which rejoins the chain
 * at server fetching. SessionCheckingCompleted ends every path that has a connection, and
 * hasSession gives the outcome. Without internet only InternetConnectionCheckingCompleted is
 * raised.
 */
using System;
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft.Authorization;
using UnityEngine;

namespace TelnoFen.MagicCraft
    {
    public class AutoSessionManager : SessionManager
        {
        PingTask pingServerTask_;

        public bool hasInternetConnection { get; private set; }

        public bool hasSession { get; private set; }

        /// <summary>
        /// One-shot flag for the login fallback. It starts false and only ClearSesstion sets it, so
        /// until then a failed step ends the chain without trying login.
        /// </summary>
        bool tryRestoreSessionByLogin_;

        QueueManager queueManager_;

        public event Action InternetConnectionCheckingCompleted;

        public event Action SessionCheckingCompleted;

        public AutoSessionManager() : base()
            {
            }

        public override void ClearSesstion()
            {
            base.ClearSesstion();

            // Re-arms the login fallback for the next restore attempt.
            this.tryRestoreSessionByLogin_ = true;
            this.hasSession = false;
            }

        public void TryResoreSession()
            {
            EnterStep0_CheckInternetConnection();
            }

        private void CreateSessionFromLogin()
            {
            // The flag is cleared before logging in, so a second failure in the same chain raises
            // SessionCheckingCompleted instead of trying login again.
            if (tryRestoreSessionByLogin_)
                {
                tryRestoreSessionByLogin_ = false;
                LoginStep0_CreateSessionFromLogin();
                }
            else
                {
                SessionCheckingCompleted();
                }
            }

        private void EnterStep0_CheckInternetConnection()
            {
            Log.Info("Checking Internet Connection");

            SingletonManager.Get(out queueManager_);
            // Both tasks go onto the same new Unity-thread queue, in this order, so the report
            // comes after the reachability read.
            TaskQueue customThreadQueue = queueManager_.AddUnityThreadQueue();
            customThreadQueue.allowSync = false;
            queueManager_.AddTask(this.CheckInternetUnity, customThreadQueue);
            queueManager_.AddTask(this.ReportInternetConnection, customThreadQueue);
            }

        private void CheckInternetUnity()
            {
            NetworkReachability reachability = Application.internetReachability;

            // Any reachability other than NotReachable counts as connected, whether carrier data
            // or local network; no request is sent.
            hasInternetConnection = reachability != NetworkReachability.NotReachable;
            }

        private void EnterStep1_CheckSession()
            {
            // Resuming needs all three saved ids; if any one is missing, the chain goes to the
            // login fallback.
            if (string.IsNullOrEmpty(this.persistanceUserSettings_.sesstionId) || string.IsNullOrEmpty(this.persistanceUserSettings_.realmId) || string.IsNullOrEmpty(this.persistanceUserSettings_.persId))
                {
                this.hasSession = false;
                CreateSessionFromLogin();
                return;
                }

            int userId;
            // The session is reused only when remember is set and the saved user id parses as an
            // int; for example, a userId of "abc" fails TryParse and leads to the fallback.
            if (this.persistanceUserSettings_.remember && int.TryParse(this.persistanceUserSettings_.userId, out userId))
                {
                this.SetSesstionUser(userId, this.persistanceUserSettings_.sesstionId, false);
                var task = this.HttpService.Send("ping");
                task.Completed += this.EnterStep2_HandlePingCompleted;
                }
            else
                {
                this.hasSession = false;
                CreateSessionFromLogin();
                }
            }

        private void EnterStep2_HandlePingCompleted(object sender, EventArgs e)
            {
            HttpCommandTask ping = (HttpCommandTask)sender;
            ping.Completed -= this.EnterStep2_HandlePingCompleted;
            if (ping.success)
                {
                this.EnterStep3_GetServers();
                }
            else
                {
                CreateSessionFromLogin();
                }
            }

        private void EnterStep3_GetServers()
            {
            var task = this.GetServers();
            task.Completed += this.EnterStep4_HandleServers;
            }

        private void EnterStep4_HandleServers(object sender, EventArgs e)
            {
            HttpCommandTask task = (HttpCommandTask)sender;
            // The realm is reused only if the server list was read, remember is set and realmId is
            // non-empty. It is matched by id, and no match falls through to login. After a
            // fallback login with no saved realm this check fails, and the chain then ends with
            // SessionCheckingCompleted because the flag is already cleared.
            if (this.ReadServers(task) && this.persistanceUserSettings_.remember && !string.IsNullOrEmpty(this.persistanceUserSettings_.realmId))
                {
                foreach (RealmData realm in ServersInfo.realms.Values)
                    {
                    if (realm.id == this.persistanceUserSettings_.realmId)
                        {
                        EnterStep5_ServerEnter(realm);
                        return;
                        }
                    }
                }
            CreateSessionFromLogin();
            }

        private void EnterStep5_ServerEnter(RealmData realm)
            {
            var task = this.ServerEnter(realm);
            task.Completed += this.EnterStep6_HandleServerEnderResponce;
            }

        private void EnterStep6_HandleServerEnderResponce(object sender, EventArgs e)
            {
            HttpCommandTask task = (HttpCommandTask)sender;

            if (this.ReadServerEnter(task))
                {
                CharacterData character;
                // A saved character that exists on the entered realm is entered; otherwise
                // PersCreate is sent with string.Empty and the created character is entered.
                if (!string.IsNullOrEmpty(this.persistanceUserSettings_.persId) && ServersInfo.characters.TryGetValue(this.persistanceUserSettings_.persId, out character))
                    {
                    var taskPersEnter = this.PersEnter(character);
                    taskPersEnter.Completed += this.HandlePersEnter;
                    }
                else
                    {
                    var taskCreate = this.PersCreate(string.Empty);
                    taskCreate.Completed += this.EnterStep7_HandlePersCreate;
                    }
                }
            else
                {
                CreateSessionFromLogin();
                }
            }

        private void EnterStep7_HandlePersCreate(object sender, EventArgs e)
            {
            HttpCommandTask task = (HttpCommandTask)sender;
            // A failure falls back to login like the other steps.
            if (task.success)
                {
                CharacterData pers = this.ReadPres(task, string.Empty);
                var taskPersEnter = this.PersEnter(pers);
                taskPersEnter.Completed += this.HandlePersEnter;
                }
            else
                {
                CreateSessionFromLogin();
                }
            }

        private void HandlePersEnter(object sender, EventArgs e)
            {
            HttpCommandTask task = (HttpCommandTask)sender;
            if (task.success)
                {
                // hasSession becomes true only here, after a character has been entered.
                this.hasSession = true;
                SessionCheckingCompleted();
                }
            else
                {
                CreateSessionFromLogin();
                }
            }

        private void LoginStep0_CreateSessionFromLogin()
            {
            // Login needs a stored login, a stored password and remember. Otherwise the chain ends
            // here without changing hasSession.
            if (!string.IsNullOrEmpty(this.persistanceUserSettings_.login) && !string.IsNullOrEmpty(this.persistanceUserSettings_.password) && this.persistanceUserSettings_.remember)
                {
                HttpCommandTask task = this.SendLogin(this.persistanceUserSettings_.login, this.persistanceUserSettings_.password, "login", false);
                task.Completed += this.LoginStep1_HandleLoginTaskCompleted;
                }
            else
                {
                SessionCheckingCompleted();
                }
            }

        private void LoginStep1_HandleLoginTaskCompleted(object sender, EventArgs e)
            {
            HttpCommandTask task = (HttpCommandTask)sender;
            task.Completed -= this.LoginStep1_HandleLoginTaskCompleted;
            if (this.ReadLogin(task))
                {
                // A successful login skips the ping and rejoins the restore chain at server
                // fetching.
                this.EnterStep3_GetServers();
                }
            else
                {
                SessionCheckingCompleted();
                }
            }

        private void ReportInternetConnection()
            {
            if (InternetConnectionCheckingCompleted != null)
                InternetConnectionCheckingCompleted();

            // Without a connection the chain stops here and SessionCheckingCompleted is never
            // raised, so listeners must act on InternetConnectionCheckingCompleted.
            if (hasInternetConnection)
                {
                this.EnterStep1_CheckSession();
                }
            }
        }
    }
