/*
 * The sign-in form, built from the blocks of AuthBlockType. The Authorization state asks for an
 * e-mail and a password and signs in with "login"; it also offers a new account and a password
 * reset for the typed e-mail. The RegisterNewAccount state asks for the e-mail, a password twice
 * and the agreement, and registers with "registration". With emailConfirm set, the form opens on
 * registration and binds the e-mail and password to the current guest with "email_confirm".
 * Typed values live in AuthBlockController's store, so switching states keeps them. A sign-in
 * that the server accepts stores the session and reports completion.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TelnoFen.Infrastructure;

namespace TelnoFen.MagicCraft.Authorization
{
	public class AuthWindowController : AuthGameWindow
	{
		private static readonly AuthBlockType[] AuthorizationBlocks =
		{
			AuthBlockType.LoginField, AuthBlockType.PasswordField, AuthBlockType.RemeberToggle,
			AuthBlockType.SubmitButton, AuthBlockType.Forgot, AuthBlockType.NewAccount
		};

		private static readonly AuthBlockType[] RegistrationBlocks =
		{
			AuthBlockType.LoginField, AuthBlockType.NewPasswordField, AuthBlockType.NewPasswordRepeatField,
			AuthBlockType.AgreeToggle, AuthBlockType.SubmitButton, AuthBlockType.BackButton
		};

		public bool emailConfirm;

		private AuthConstructorHierarchy hierarchy_;
		private AuthStateType state_;
		private readonly List<AuthBlockController> blocks_ = new List<AuthBlockController>();
		private UIButton submitButton_;

		public AuthWindowController()
		{
			AuthBlockController.SetValue(AuthBlockType.RemeberToggle, true);
		}

		public override void Start()
		{
			if (hierarchy_ == null)
			{
				hierarchy_ = prefabsManager.InstantiateNGUIIn<AuthConstructorHierarchy>(PrefabNamesNGUI.UIAuthConstructorPanel, conteiner);
				// The panels are templates, copied once per block.
				hierarchy_.buttonPanel.SetActive(false);
				hierarchy_.inputPanel.SetActive(false);
				hierarchy_.labelPanel.SetActive(false);
				hierarchy_.togglePanel.SetActive(false);
				SetContent(hierarchy_.transform, true, true);
			}

			Build(emailConfirm ? AuthStateType.RegisterNewAccount : AuthStateType.Authorization);
			Open();
		}

		public void SwitchToRegistration()
		{
			Build(AuthStateType.RegisterNewAccount);
		}

		private void Build(AuthStateType state)
		{
			state_ = state;
			foreach (var block in blocks_)
			{
				UnityEngine.Object.Destroy(block.instance);
			}
			blocks_.Clear();

			hierarchy_.title.text = Localisations.Get("UI_Auth_" + state);
			foreach (var type in state == AuthStateType.Authorization ? AuthorizationBlocks : RegistrationBlocks)
			{
				blocks_.Add(AddBlock(type));
			}
			UpdateSubmit();
			hierarchy_.grid.Reposition();
		}

		private AuthBlockController AddBlock(AuthBlockType type)
		{
			var block = new AuthBlockController(type);
			block.labelText = Localisations.Get("UI_Auth_" + type);

			GameObject template;
			if ((type & AuthBlockType.IsInput) != 0)
			{
				template = hierarchy_.inputPanel;
			}
			else if ((type & AuthBlockType.IsToggle) != 0)
			{
				template = hierarchy_.togglePanel;
			}
			else if ((type & AuthBlockType.IsInfo) != 0)
			{
				template = hierarchy_.labelPanel;
			}
			else
			{
				template = hierarchy_.buttonPanel;
			}

			block.instance = (GameObject)UnityEngine.Object.Instantiate(template);
			block.instance.name = type.ToString();
			block.instance.transform.SetParent(hierarchy_.grid.transform, false);
			block.instance.SetActive(true);
			block.instance.GetComponentInChildren<UILabel>(true).text = block.labelText;

			if ((type & AuthBlockType.IsInput) != 0)
			{
				var input = block.instance.GetComponentInChildren<UIInput>(true);
				input.value = AuthBlockController.GetStringValue(type);
				EventDelegate.Callback store = () => AuthBlockController.SetValue(type, input.value);
				EventDelegate.Set(input.onChange, store);
				EventDelegate.Set(input.onSubmit, store);
				block.inputObject = input.gameObject;
			}
			else if ((type & AuthBlockType.IsToggle) != 0)
			{
				var toggle = block.instance.GetComponentInChildren<UIToggle>(true);
				toggle.value = AuthBlockController.GetBoolValue(type);
				EventDelegate.Set(toggle.onChange, () =>
				{
					AuthBlockController.SetValue(type, toggle.value);
					UpdateSubmit();
				});
				block.inputObject = toggle.gameObject;
			}
			else if ((type & AuthBlockType.IsInfo) == 0)
			{
				var button = block.instance.GetComponentInChildren<UIButton>(true);
				EventDelegate.Set(button.onClick, () => HandleButton(type));
				block.inputObject = button.gameObject;
				if (type == AuthBlockType.SubmitButton)
				{
					submitButton_ = button;
				}
			}
			return block;
		}

		/// <summary>
		/// A new account can be sent only with the agreement checked.
		/// </summary>
		private void UpdateSubmit()
		{
			if (submitButton_ != null)
			{
				submitButton_.isEnabled = state_ != AuthStateType.RegisterNewAccount
					|| AuthBlockController.GetBoolValue(AuthBlockType.AgreeToggle);
			}
		}

		private void HandleButton(AuthBlockType type)
		{
			switch (type)
			{
			case AuthBlockType.SubmitButton:
				if (state_ == AuthStateType.Authorization)
				{
					Login();
				}
				else
				{
					Register();
				}
				break;
			case AuthBlockType.NewAccount:
				SwitchToRegistration();
				break;
			case AuthBlockType.BackButton:
				Build(AuthStateType.Authorization);
				break;
			case AuthBlockType.Forgot:
				ResetPassword();
				break;
			}
		}

		private void Login()
		{
			string email = AuthBlockController.GetStringValue(AuthBlockType.LoginField);
			string password = AuthBlockController.GetStringValue(AuthBlockType.PasswordField);
			var task = sessionManager.SendLogin(email, password, "login", false);
			task.Completed += (sender, e) => HandleSignIn(task, email, password);
		}

		private void Register()
		{
			string email = AuthBlockController.GetStringValue(AuthBlockType.LoginField);
			string password = AuthBlockController.GetStringValue(AuthBlockType.NewPasswordField);
			if (password != AuthBlockController.GetStringValue(AuthBlockType.NewPasswordRepeatField))
			{
				SingletonManager.Get<SplashScreenManager>().ShowMessage(Localisations.Get("UI_Auth_PasswordsMismatch"));
				return;
			}

			var task = sessionManager.SendLogin(email, password, emailConfirm ? "email_confirm" : "registration", true);
			task.Completed += (sender, e) => HandleSignIn(task, email, password);
		}

		private void ResetPassword()
		{
			var httpService = SingletonManager.Get<HttpService>();
			StringDic request = httpService.BuildRequest("password_reset");
			request["email"] = AuthBlockController.GetStringValue(AuthBlockType.LoginField);
			var task = httpService.Send(request, ServerConfig.AUTH_URL);
			task.Completed += (sender, e) =>
			{
				if (task.success)
				{
					SingletonManager.Get<SplashScreenManager>().ShowMessage(Localisations.Get("UI_Auth_" + AuthBlockType.ResetPasswordHelp));
				}
			};
		}

		/// <summary>
		/// The account is a registered one from now on; its credentials are kept for the next
		/// start when the player asked to be remembered.
		/// </summary>
		private void HandleSignIn(HttpCommandTask task, string email, string password)
		{
			if (!task.success)
			{
				return;
			}

			PersistanceUserSettings settings;
			PersistanceManager.Get(out settings);
			settings.guestUser = false;
			settings.login = email;
			settings.password = password;
			settings.remember = emailConfirm || AuthBlockController.GetBoolValue(AuthBlockType.RemeberToggle);

			if (sessionManager.ReadLogin(task))
			{
				AuthBlockController.Clear();
				AuthBlockController.SetValue(AuthBlockType.RemeberToggle, true);
				ReportCompleted();
			}
		}
	}
}
