/*
 * Builds the island picker for PvP: one join button per running instance, each showing its name,
 * player count and a countdown. The instance manager raises PVPInstancesReceived, which rebuilds
 * every button from its PVPInstances collection. A repeating timer then rewrites the countdown
 * labels while the window is visible. Hiding the window stops the timer and destroys the buttons,
 * so they exist again only after the next PVPInstancesReceived. A click hands the button's fork id
 * to EnterPVP. Clear detaches the timer and the manager handler before destroying the buttons.
 */
using System.Collections.Generic;
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft;
using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.GameStates;
using TelnoFen.MagicCraft.Infrastructure;
using TelnoFen.MagicCraft.Managers;
using TelnoFen.MagicCraft.Models;
using TelnoFen.Utils;
using UnityEngine;

class SelectIslandWindow : GameWindow
{
    PrefabsManager prefabsManager_;
    NGUIManager nguiManager_;
	PVPInstancesManager pvpInstancesManager_;
    TimeManager timeManager_;
    UnityTimer timer_;

    SelectIslandWindowHierarchy windowHierarchy_;

    /// <summary>
    /// Holds the buttons currently in the table, so the timer can refresh them and ClearInstances
    /// can destroy them.
    /// </summary>
    List<SelectIslandButtonHierarchy> islandButtons;
    
    public SelectIslandWindow() : base(true, true)
    {
        SingletonManager.Get(out prefabsManager_);
        SingletonManager.Get(out nguiManager_);
        SingletonManager.Get(out pvpInstancesManager_);
        SingletonManager.Get(out timeManager_);

        windowHierarchy_ = prefabsManager_.InstantiateNGUIIn<SelectIslandWindowHierarchy>(PrefabNamesNGUI.UISelectIslandWindow, nguiManager_.UiRoot.gameObject);
        SetContent(windowHierarchy_.transform, true, true);
        
        // If a lookup throws, the labels after it are skipped and keep whatever text they already
        // had. The window is still built.
        try
        {
            windowHierarchy_.LabelName.text = Localisations.Get("UI_SelectIslandWindow_Name");
            windowHierarchy_.LabelPlayersCount.text = Localisations.Get("UI_SelectIslandWindow_PlayersCount");
            windowHierarchy_.LabelIslandHealth.text = Localisations.Get("UI_SelectIslandWindow_IslandHealth");
            windowHierarchy_.LabelTimeLeft.text = Localisations.Get("UI_SelectIslandWindow_TimeLeft");
        }
        catch (System.Exception e)
        {
            Log.Warning("Попытка получить локализацию провалилась, видимо что-то с деплоем\n" + e.Message + "\n\n" + e.StackTrace);
        }
        
        islandButtons = new List<SelectIslandButtonHierarchy>();

		pvpInstancesManager_.PVPInstancesReceived += OnPVPInstancesReceived;

        // Built with 1f and repeat set, so HandleTimer keeps firing until Stop is called.
        timer_ = new UnityTimer(1f);
        timer_.repeat = true;
        timer_.Completeted += HandleTimer;

        ViewChanged += SelectIslandWindow_ViewChanged;
    }

    void SelectIslandWindow_ViewChanged(object sender, BoolEventArguments e)
    {
        if (Visible)
        {
            timer_.Start();
        }
        
        // Buttons are dropped on hide rather than kept, so a reopened window never shows stale
        // counts or fork ids.
        if (!Visible)
        {
            timer_.Stop();
            ClearInstances();
            windowHierarchy_.IslandsTable.Reposition();
            windowHierarchy_.IslandsScrollView.ResetPosition();
        }
    }

    public void SetDescription(string description)
    {
        windowHierarchy_.Description.text = description;
    }
    
    void OnPVPInstancesReceived(object sender, System.EventArgs e)
    {
        UpdatePvpInstances();
    }

    void HandleTimer()
    {
        int timeNow = timeManager_.CurrentTimestamp;
        foreach (var islandButton in islandButtons)
        {
            // An endTime of 0 marks an instance without a deadline, and its label is left as it
            // is.
            if (islandButton.endTime == 0)
            {
                continue;
            }

            islandButton.TimeLeftLabel.text = TimeUtils.GetTimeLeft(timeNow, islandButton.endTime);
        }
    }

    void UpdatePvpInstances()
    {
        // Old buttons go first, so repeated notifications never stack duplicate rows.
        ClearInstances();
        
        windowHierarchy_.IslandsTable.Reposition();
        windowHierarchy_.IslandsScrollView.ResetPosition();
        
        foreach (var instance in pvpInstancesManager_.PVPInstances)
        {
            SelectIslandButtonHierarchy islandButton = prefabsManager_.InstantiateNGUIIn<SelectIslandButtonHierarchy>(PrefabNamesNGUI.UISelectIslandButton, windowHierarchy_.IslandsTable.gameObject);
            
            // Example: a known island titled "Tundra" with fork id "3" gives "Tundra 3". An island
            // id missing from CommonIslands shows just "3".
            if (ContentMap.CommonIslands.TryGetValue(instance.Value.islandId, out var island))
            {
                islandButton.NameLabel.text = island.title + " " + instance.Value.forkId;
            }
            else
            {
                islandButton.NameLabel.text = instance.Value.forkId;
            }

            islandButton.PlayersNumberLabel.text = instance.Value.players.ToString();
            islandButton.forkId = instance.Value.forkId;
            islandButton.endTime = instance.Value.endTime;

            islandButton.JoinLabel.text = Localisations.Get("UI_JOIN");
            // The foreach variable is fresh in each iteration, so every lambda joins the fork of
            // its own button.
            EventDelegate.Set(islandButton.JoinButton.onClick, ()=> { JoinClick(islandButton); });

            islandButtons.Add(islandButton);
        }

        windowHierarchy_.IslandsTable.Reposition();
        windowHierarchy_.IslandsScrollView.ResetPosition();
        // Fills the countdowns at once instead of leaving them blank until the first timer tick.
        HandleTimer();
    }

    private void JoinClick(SelectIslandButtonHierarchy button)
    {
        pvpInstancesManager_.EnterPVP(button.forkId);
    }

    private void ClearInstances()
    {
        foreach (var instance in islandButtons)
        {
            // Unity objects that are already destroyed compare equal to null, so buttons removed
            // elsewhere are skipped.
            if (instance != null)
            {
                Object.Destroy(instance.gameObject);
            }
        }
        islandButtons.Clear();
    }

    public override void Clear()
    {
        timer_.Stop();
        timer_.Completeted -= HandleTimer;
        pvpInstancesManager_.PVPInstancesReceived -= OnPVPInstancesReceived;

        ClearInstances();
    }
}
