// The account parts of a Settings object: the log-in and sign-out buttons of its settings menu, the create-account
// and log-in menus with their fields and feedback messages, and the sync, sign-up and sign-out prompts, wired as
// the editor wires them.
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Example.MenuParts;

namespace Example
{
	public static partial class Scenes
	{
		/// <summary>The feedback messages in Settings' order (AccountManagementFeedback(i) shows child i + 1).</summary>
		static readonly string[] AccountMessages =
		{
			"Names need four characters or more.",
			"Names hold only letters and digits.",
			"That name is taken.",
			"Passwords need six characters or more.",
			"Account created!",
			"Logged in!",
			"Please pick another name.",
			"This device already has an account.",
		};

		static partial void AccountParts(Transform settings)
		{
			Settings s = settings.GetComponent<Settings>();
			// What fades the parts in and out: the menu above.
			Component fader = settings.GetComponentInParent<MainMenu>();
			Transform menu = settings.Find("SettingsMenu");
			Button logIn = SoundControl<Button>(menu, "LogInButton");
			Button signOut = SoundControl<Button>(menu, "SignOutButton");
			signOut.gameObject.SetActive(false);
			Animator signOutPrompt = FadePanel(settings, "SignOutPrompt");
			TextLabel(signOutPrompt.transform, "NameText", "");
			// Accounts belong to the main menu, through which Settings' account calls go: a level's settings hold only
			// what Settings switches on a sign-in, and its buttons open nothing there.
			if (fader == null)
			{
				logIn.interactable = signOut.interactable = false;
				return;
			}

			Animator create = AccountMenu(settings, "CreateAccountMenu", s.OnCreateNewAcceptButton, s, fader);
			Animator login = AccountMenu(settings, "LogInMenu", s.OnLogInAcceptButton, s, fader);
			Animator sync = FadePanel(settings, "SyncSavePrompt");
			Animator signUp = FadePanel(settings, "SignUpPrompt");

			logIn.onClick.AddListener(FixedArg(logIn, fader, "FadeIn", login).Run);
			signOut.onClick.AddListener(FixedArg(signOut, fader, "FadeIn", signOutPrompt).Run);
			Button toCreate = SoundControl<Button>(login.transform.Find("Panel/ButtonSet"), "CreateButton");
			toCreate.onClick.AddListener(s.OnAttemptCreateNewButton);
			Button back = SoundControl<Button>(create.transform.Find("Panel/ButtonSet"), "BackButton");
			back.onClick.AddListener(FixedArg(back, fader, "FadeOut", create).Run);
			back.onClick.AddListener(FixedArg(back, fader, "FadeIn", login).Run);

			PromptButton(sync, "KeepLocalButton", s.OnSyncLocal, fader);
			PromptButton(sync, "UseCloudButton", s.OnSyncCloud, fader);
			PromptButton(signUp, "SignUpButton", s.OnAttemptCreateNewButton, fader);
			PromptButton(signUp, "LaterButton", null, fader);
			PromptButton(signOutPrompt, "ConfirmButton", s.OnSignOut, fader);
			PromptButton(signOutPrompt, "BackButton", null, fader);
		}

		/// <summary>A closed menu: Panel with the name and password fields, the feedback messages, the button set with
		/// its accept button, and the hidden continue button that closes the menu.</summary>
		static Animator AccountMenu(Transform settings, string name, UnityAction accept, Settings s, Component fader)
		{
			Animator menu = FadePanel(settings, name);
			Transform panel = UiNode(menu.transform, "Panel", typeof(Animator)).transform;
			foreach (string field in new[] { "NameField", "PasswordField" })
			{
				TMP_InputField input = UiNode(panel, field, typeof(TMP_InputField)).GetComponent<TMP_InputField>();
				UiNode(input.transform, "Highlight", typeof(Image)).GetComponent<Image>().enabled = false;
				OnText(input.onValueChanged, input, s, nameof(Settings.ResetInputField));
				OnText(input.onEndEdit, input, s, field == "NameField" ? nameof(Settings.OnCheckNameValidity) : nameof(Settings.OnCheckPasswordValidity));
			}
			Transform feedback = UiNode(panel, "FeedbackMessage").transform;
			TextLabel(feedback, "Custom", "");
			foreach (string message in AccountMessages)
				TextLabel(feedback, "Message", message).gameObject.SetActive(false);
			Animator buttons = FadePanel(panel, "ButtonSet");
			CanvasGroup shown = buttons.GetComponent<CanvasGroup>();
			shown.alpha = 1;
			shown.interactable = shown.blocksRaycasts = true;
			SoundControl<Button>(buttons.transform, "AcceptButton").onClick.AddListener(accept);
			Button next = SoundControl<Button>(FadePanel(panel, "ContinueButton").transform, "Button");
			next.onClick.AddListener(FixedArg(next, fader, "FadeOut", menu).Run);
			return menu;
		}

		/// <summary>A prompt's button: its Settings handler (if any), then the prompt closes.</summary>
		static void PromptButton(Animator prompt, string name, UnityAction handler, Component fader)
		{
			Button b = SoundControl<Button>(prompt.transform, name);
			if (handler != null)
				b.onClick.AddListener(handler);
			b.onClick.AddListener(FixedArg(b, fader, "FadeOut", prompt).Run);
		}

		/// <summary>A field's event wired to a Settings handler that takes the field.</summary>
		static void OnText(UnityEvent<string> e, TMP_InputField field, Settings s, string method)
		{
			TextCall call = field.gameObject.AddComponent<TextCall>();
			call.target = s;
			call.method = method;
			call.argument = field;
			e.AddListener(call.Run);
		}
	}

	/// <summary>A fixed-argument call on an input field's text events (the text itself is not passed on).</summary>
	public class TextCall : FixedCall
	{
		public void Run(string text) { Run(); }
	}
}
