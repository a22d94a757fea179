/*
 * Builds a window from an NGUI prefab that shows a message with an OK button, or with both OK and
 * cancel. ShowDialogueMessage calls ShowMessage first and then shows the cancel button and moves
 * the OK button, so each call starts from the one-button layout. Show and Hide check Visible
 * before toggling through the shared WindowsManager, so a repeated call does not flip the window
 * back.
 */
using TelnoFen.Infrastructure;
using UnityEngine;

public class DialogWindow : TelnoFen.MagicCraft.GameWindow
    {
    private UIDialogWindowHierarchy dialogHierarchy;

    TelnoFen.Infrastructure.PrefabsManager prefabsManager_;

    public DialogWindow()
        : base(false, false)
        {
        SingletonManager.Get(out prefabsManager_);

        dialogHierarchy = prefabsManager_.InstantiateNGUI<UIDialogWindowHierarchy>(PrefabNamesNGUI.UIDialogWindow);
        this.SetContent(dialogHierarchy.transform, true, true);

        // Cancel is bound to Hide once, here in the constructor; the show methods only switch the
        // button on or off.
        EventDelegate.Set(dialogHierarchy.cancelButton.onClick, Hide);
        }

    public void ShowDialogueMessage(EventDelegate.Callback okHandler, string message, string confirmation = "ok", string cancel = "cancel")
        {
        ShowMessage(okHandler, message, confirmation);

        // Replaces the 420 offset that ShowMessage has just set, because the cancel button is now
        // visible.
        dialogHierarchy.okButton.GetComponent<UIWidget>().rightAnchor.absolute = 200;
        dialogHierarchy.cancelButton.gameObject.SetActive(true);
        dialogHierarchy.cancelButtonMessage.text = cancel;
        }

    public void ShowMessage(EventDelegate.Callback okHandler, string message, string confirmation = "ok")
        {
        Show();

        dialogHierarchy.cancelButton.gameObject.SetActive(false);

        dialogHierarchy.message.text = message;
        dialogHierarchy.okButtonMessage.text = confirmation;

        dialogHierarchy.gameObject.SetActive(true);

        dialogHierarchy.okButton.GetComponent<UIWidget>().rightAnchor.absolute = 420;

        // A null handler makes OK simply close the window.
        if (okHandler == null)
            {
            okHandler = Hide;
            }

        EventDelegate.Set(dialogHierarchy.okButton.onClick, okHandler);
        }

    void Show()
        {
        if (!Visible)
            {
            Toggle();
            }
        }

    void Hide()
        {
        if (Visible)
            Toggle();
        }

    void Toggle()
        {
        WindowsManager manager;
        SingletonManager.Get(out manager);
        manager.ToggleWindow(this);
        }
    }
