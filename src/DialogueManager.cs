using System.Collections.Generic;
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft.GameStates;

/// <summary>
/// Turns error codes into logged, localised messages, and shows them through the splash screen when
/// one is registered. Codes added in Init count as informational: they are logged as warnings and
/// shown with an "ok" button. Every other code is logged as an error and offers a restart button,
/// which reloads the Enter game state. Without a SplashScreenManager, errors are only logged.
/// </summary>
public class DialogueManager : Singleton
{
    SplashScreenManager splashScreenManager;
    List<int> infoMessages;

    public DialogueManager()
    {

    }

    public override void Init()
    {
        // TryGet allows a missing splash screen manager, which ShowMessage checks before showing
        // any dialog.
        SingletonManager.TryGet(out splashScreenManager);
        infoMessages = new List<int>();
        AddInfo(ErrorCode.DownloadFile);
        AddInfo(ErrorCode.SkinNotSelected);
        AddInfo(ErrorCode.ERR_INPUT_EMAIL_LENGTH);
        AddInfo(ErrorCode.ERR_INPUT_EMAIL_FORMAT);
        AddInfo(ErrorCode.ERR_INPUT_EMAIL_UNIQUE);
        AddInfo(ErrorCode.ERR_INPUT_PASSWD_LENGTH);
        AddInfo(ErrorCode.ERR_INPUT_NAME_LENGTH);
    }

    void AddInfo(ErrorCode code)
    {
        infoMessages.Add((int)code);
    }


    public void HandleError(int errorCode, string errorMessage)
    {
        // A code known to ErrorCode is shown with its localised text, and the server's
        // errorMessage is dropped. An unknown code shows errorMessage unchanged.
        if (System.Enum.IsDefined(typeof(ErrorCode), errorCode))
        {
            ErrorCode code = (ErrorCode)errorCode;
            HandleError(code, string.Empty);
        }
        else
        {
            ShowMessage(errorCode, errorMessage, string.Empty);
        }
        
       
    }

    public void HandleError(ErrorCode code, string info = "")
    {
        string message = GetMessage(code);
        ShowMessage((int)code, message, info);
    }

    void Restart()
    {
        GameStateSwitcher.LoadGameStateAsync(GameStateType.Enter);
    }

    string GetMessage(ErrorCode code)
    {
        // The enum name is used in the key, so ErrorCode.SkinNotSelected looks up
        // "Error_SkinNotSelected".
        return Localisations.Get("Error_" + code);
    }

    internal bool IsInfo(int errorCode)
    {
        return infoMessages.Contains(errorCode);
    }

    void ShowMessage(int code, string message, string info = "")
    {
        // The info is appended with no separator, so callers must include their own spacing.
        message += info;
        if (IsInfo(code))
        {
            Log.Warning(message);
            if (splashScreenManager != null)
            {
                splashScreenManager.ShowMessage(message, null, "ok");
            }
        }
        else
        {
            string restartLabel = Localisations.Get("UI_RestartButton");

            Log.Error(message);
            if (splashScreenManager != null)
            {
                splashScreenManager.ShowMessage(message, Restart, restartLabel);
            }
        }

    }

}
