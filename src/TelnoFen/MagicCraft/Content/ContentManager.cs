/*
 * Drives startup content loading as a two-stage task chain on one Unity-thread queue. It loads
 * versions.info and checks every build entry whose pf matches this platform against
 * DataStorage.version. If a check fails it stops behind a splash message; otherwise it loads a
 * content file chosen by content version, language and bundle type. That file's data goes into a
 * new ContentMap, and Report then raises Loaded. Init must run before Load, and deployVersionFile_
 * doubles as the loaded flag: while it is set, Load only re-raises Loaded, and Clear resets it so
 * the next Load fetches everything again.
 */
using System;
using TelnoFen.Infrastructure;
using TelnoFen.Infrastructure.FileSystem;
using TelnoFen.MagicCraft.GameStates;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    public class ContentManager : Singleton
    {

        private QueueManager queueManager_;
        private FilesManager filesManager_;
        /// <summary>
        /// Both load stages add their tasks to this same queue, so each handler sits right behind
        /// the file load whose result it reads.
        /// </summary>
        private TaskQueue queue_;
        /// <summary>
        /// Non-null once a load has started; Load treats it as the marker that content is already
        /// present.
        /// </summary>
        private FileHolder deployVersionFile_;
        private FileHolder settingsVersionFile_;
        private PersistanceUserSettings settings_;

        /// <summary>
        /// Raised by Report when content is ready, including repeat Load calls; with no subscriber
        /// an error is logged instead.
        /// </summary>
        public event EventHandler<EventArgs> Loaded;

        public override bool AllowReinitialization { get { return true; } }

        public override void Init()
        {
            SingletonManager.Get(out queueManager_);
            SingletonManager.Get(out filesManager_);

            PersistanceManager.Get(out settings_);
        }

        public void Clear()
        {
            deployVersionFile_ = null;
        }

        public void Load()
        {
            if (deployVersionFile_ == null)
            {
                queue_ = queueManager_.AddUnityThreadQueue();
                deployVersionFile_ = filesManager_.AddLoadTextTask("versions.info", queue_, true);
                // LoadContent reads deployVersionFile_.loadedText, so it depends on the queue
                // running the load task before it.
                queueManager_.AddTask(LoadContent, queue_);
            }
            else
            {
                // Content is already loaded, so listeners are told at once without reading any
                // file again.
                Report();
            }
        }

        private void LoadContent()
        {
            var deployJson = new JSONObject(deployVersionFile_.loadedText);

            var deployVersion = string.Empty;
            // The deploy value names the content version folder and file used in the path built
            // below.
            deployJson.GetField(ref deployVersion, "deploy");

            foreach (var build in deployJson.GetField("builds").list)
            {
                var pf = string.Empty;
                build.GetField(ref pf, "pf");

                // Build entries for other platforms are skipped; if no entry matches, loading
                // simply goes on.
                if (pf != CompileConstants.PLATFORM)
                    continue;

                var version = string.Empty;
                build.GetField(ref version, "build");

                // A failing check for any matching entry stops here: the splash screen stays up
                // and HandleAmfLoaded is never queued, so Loaded is never raised.
                if (!VersionUtil.Compare(DataStorage.version, version))
                {
                    var splashScreenManager = SingletonManager.Get<SplashScreenManager>();
                    splashScreenManager.ShowSplashScreen();

                    if (CompileConstants.ANDROID)
                    {
                        var message = Localisations.vocabulary["Obsolete_Version_Android"];
                        splashScreenManager.ShowMessage(message, GooglePlay, "ok");
                    }
                    else if (!CompileConstants.MOBILE)
                    {
                        var message = Localisations.vocabulary["Obsolete_Version_Android"];
                        splashScreenManager.ShowMessage(message, Quit, "ok");

                    }
                    return;
                }
            }
            var contentVersion = deployVersion;

            // On first run the language is ru for a Russian system language and en otherwise; it
            // then selects which content file loads.
            if (string.IsNullOrEmpty(settings_.lang))
                settings_.lang = Application.systemLanguage == SystemLanguage.Russian ? "ru" : "en";

            var language = settings_.lang;
            var bundleType = CompileConstants.BUNDLE_TYPE;

            Log.Info("Conent Version: {0}", contentVersion);

            // With content version 12, language en and bundle type B this gives
            // deploy/12/deploy_12_en_B.amf3.
            var mapAmfFileName = string.Format("deploy/{0}/deploy_{0}_{1}_{2}.amf3", contentVersion, language, bundleType);
            settingsVersionFile_ = filesManager_.AddLoadAmfArrayTask(mapAmfFileName, queue_, true);
            queueManager_.AddTask(HandleAmfLoaded, queue_);
        }

        private void Quit()
        {
            Application.Quit();
        }

        private void HandleAmfLoaded()
        {
            var mapLoader = new ContentMap();
            // ContentMap exposes its tables through static fields, so this local instance is not
            // kept after SetValues.
            mapLoader.SetValues(settingsVersionFile_.loadedAmfArray.AssociativeElements);

            Report();
        }

        private void Report()
        {
            if (Loaded == null)
                Log.Error("Content Loaded but nobody cares!");
            else
                Loaded(this, new EventArgs());
        }

        internal void ChangeLanguage()
        {
            // Toggles between the two languages; any value other than ru, including empty, becomes
            // ru.
            settings_.lang = settings_.lang == "ru" ? "en" : "ru";
            // Saved before the prompt appears, so the switched language stays stored even if the
            // player picks cancel.
            PersistanceManager.Save(settings_);

            var splashScreenManager = SingletonManager.Get<SplashScreenManager>();
            splashScreenManager.ShowDialogueMessage(Localisations.Get("UI_InGameMenu_ApplyChangersAndRestart"), Restart, "ok", "cancel");
        }

        private void Restart()
        {
            // Restarts from the Enter game state.
            GameStateSwitcher.LoadGameStateAsync(GameStateType.Enter);
        }

        private void GooglePlay()
        {
            // Opens the app's store page in the platform browser or store app.
            Application.OpenURL(@"https://play.google.com/store/apps/details?id=APP_ID_PLACEHOLDER");
        }
    }
}
