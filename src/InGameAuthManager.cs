/*
 * Runs the in-game authorization as a chain of windows: login, then realm selection, then
 * character selection, with character creation when the selection window asks for it. Each window
 * is created on first use, and its Completed event is wired to the next step only then, so later
 * runs reuse the same window and handlers. Completed is raised when character selection or
 * creation finishes. EmailConfirm and SelectRealm enter the chain part way, and SetNameAndSkin
 * opens creation directly.
 */
using TelnoFen.MagicCraft;
using TelnoFen.MagicCraft.Authorization;
using TelnoFen.MagicCraft.GameStates;
using System;
using UnityEngine;

public class InGameAuthManager
    {
    AuthWindowController authWindow_;
    CreateCharacterWindow createCharacterWindow_;
    SelectCharacterWindow selectCharacterWindow_;
    SelectRealmWindow selectRealmWindow_;

    public event Action Completed;

    public InGameAuthManager()
        {
        }

    public void SetNameAndSkin()
        {
        Step3_CreateNewCharacter(CreateCharacterWindow.Mode.SetNameAndSkin);
        }


    public void StartAuthorize()
        {
        Step0_Authorize();
        }

    /// <summary>
    /// Needs authWindow_ to exist already, created by StartAuthorize or EmailConfirm.
    /// </summary>
    public void SwitchToRegistration()
        {
        authWindow_.SwitchToRegistration();
        }

    void ReportComplete(object sender, EventArgs e)
        {
        // Completed is invoked without a null check, so a subscriber must be attached before any
        // window finishes.
        Completed();
        }

    void Step0_Authorize()
        {
        if (authWindow_ == null)
            {
            authWindow_ = new AuthWindowController();
            authWindow_.Completed += Step1_SelectRealm;
            }

        authWindow_.Start();
        }

    void Step1_SelectRealm(object sender, EventArgs e)
        {
        Step1_SelectRealm();
        }

    void Step1_SelectRealm()
        {
        if (selectRealmWindow_ == null)
            {
            selectRealmWindow_ = new SelectRealmWindow();
            selectRealmWindow_.Completed += Step2_SelectPers;
            }

        selectRealmWindow_.Start();
        }

    void Step2_SelectPers(object sender, EventArgs e)
        {
        if (selectCharacterWindow_ == null)
            {
            selectCharacterWindow_ = new SelectCharacterWindow();
            selectCharacterWindow_.Completed += ReportComplete;
            selectCharacterWindow_.CreateNewCharacterAuto += CreateNewCharacterAuto;
            selectCharacterWindow_.CreateNewCharacterByUser += CreateNewCharacterByUser;
            }

        selectCharacterWindow_.Start();
        }

    void Step3_CreateNewCharacter(CreateCharacterWindow.Mode mode)
        {
        if (createCharacterWindow_ == null)
            {
            createCharacterWindow_ = new CreateCharacterWindow();
            createCharacterWindow_.Completed += ReportComplete;
            }

        // The mode is set on every call, so a reused window takes the mode of the latest request.
        createCharacterWindow_.mode = mode;
        createCharacterWindow_.Start();
        }

    void CreateNewCharacterAuto()
        {
        Step3_CreateNewCharacter(CreateCharacterWindow.Mode.CreateCharaterWithBlankName);
        }

    void CreateNewCharacterByUser()
        {
        Step3_CreateNewCharacter(CreateCharacterWindow.Mode.CreateNormalCharacter);
        }

    /// <summary>
    /// If StartAuthorize has already created authWindow_, its Completed stays wired to realm
    /// selection and CloseAuth is not attached.
    /// </summary>
    internal void EmailConfirm()
        {
        if (authWindow_ == null)
            {
            authWindow_ = new AuthWindowController();
            authWindow_.Completed += CloseAuth;
            }
        authWindow_.emailConfirm = true;
        authWindow_.Start();
        }

    void CloseAuth(object sender, System.EventArgs e)
        {
        // Closes the auth window through the shared WindowsManager before reporting completion.
        WindowsManager manager;
        SingletonManager.Get(out manager);
        manager.ToggleWindow(authWindow_);
        ReportComplete(this, null);
        }

    internal void SelectRealm()
        {
        Step1_SelectRealm();
        }
    }
