using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using TMPro;


public class Settings : MonoBehaviour
{
	// declare public variables
	public AudioClip[] associatedAudio;
	public AudioMixer mixer;
	public Transform menu;
	public SettingsValues activeSettings;
	public SettingsValues cachedSettings;
	public SettingsValues defaults;
	public DebugSettingsValues activeDebugSettings;
	public DebugSettingsValues defaultDebugSettings;
	public bool nameValid;
	public bool passwordValid;
	public string username;
	public string password;


	bool isMainMenu;
	int currentSelectedLanguage = 0;


	public Color green;
	public Color red;
	public string[] profanityList;

	public Object textFile;
	[ContextMenu("Parse Text")]
	public void TextParser()
	{
		var text = textFile.ToString();
		string[] separators = {"\r\n", "\n"};
		profanityList = text.Split(separators, System.StringSplitOptions.RemoveEmptyEntries);
	}

	public Transform feedbackTextBox;


	Transform languagePrompt;
	FirebaseManager csm;
	MainMenu mm;


	void Start()
	{
		// frequently used local variables
		menu = transform.Find("SettingsMenu");
		csm = FindObjectOfType<FirebaseManager>();

		// language prompt
		languagePrompt = transform.Find("LanguagePrompt");

		// set up audio
		mixer = GameManager.Master.mixer;

		// get player pref data
		GetPlayerPrefs();
		// GetPlayerPrefs must run first so the interface shows the stored values instead of the
		// serialized defaults.
		ResetSettingsInterface();
		// Prefs are not rewritten here, but the cache is filled, so a later cancel returns to
		// these loaded values.
		ApplyChanges(false, true);

		// if we're in the main menu, get MainMenu ref.
		if (FindObjectOfType<MainMenu>())
		{
			mm = FindObjectOfType<MainMenu>();
			isMainMenu = true;
			// a player back from a level (GlobalInterface.OnQuit) is asked to sign up
			if (GameManager.Master.attemptSignUpPrompt) { AttemptToShowSignUpPrompt(); }
		}

		// Debug builds switch the debug menu on after loading, regardless of the stored debug
		// settings.
		if (Debug.isDebugBuild)
		{
			activeDebugSettings.debugEnabled = 1;
		}
	}


	void Update()
	{
		// Keyboard scrolling runs only when a MainMenu existed at Start.
		if (isMainMenu)
		{
			KeyboardResponsiveness();
		}
	}


	// play a sound from a generic interface (pause menu, main menu, etc.)
	public void PlayGenericInterfaceSound(int i)
	{
		GameManager.Master.soundManager.NewSound(associatedAudio[i], 0, false, false, 1f, 1f);
	}


	// toggle data settings
	// this flips the setting associated with a given toggle - empty toggle = false
	public void OnUseCelluarDataToggle(Toggle t)
	{
		// if it's selected
		if (t.isOn) 
		{
			// set text color to green and flip the associated setting
			t.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = green;
			activeSettings.canUseData = 1;
		}
		// if it's not selected
		else 
		{
			// set text color to red and flip the associated setting
			t.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = red;
			activeSettings.canUseData = 0;
		}
	}


	// audio sliders
	public void OnAudioSlider(Slider s)
	{
		// loop through all 4 audio setting values
		for (int i = 0; i < 4; i++)
		{
			// if the slider matches a certain index
			if (s.transform.parent.GetChild(i) == s.transform)
			{
				// if the slider is above minimum vol, multiply it by 15 to get 0 to 45 units
				// if it's min vol, just set it to -80 which represents silence
				float slider = 0;
				// Slider value times 15 gives the mixer level, and the stored volume is its
				// negation. A slider at -2 gives slider = -30, volume[i] = 30, mixer gets -30.
				// Only the minimum maps to -80 instead of its scaled value.
				if (s.value != s.minValue) { slider = s.value * 15; }
				else { slider = -80; }
				// invert it cause my drawn faders are inverted and write to appropriate vol index
				// if audio is unmuted, set mixer to slider value
				activeSettings.volume[i] = -slider;
				// Volume is saved at once on every slider move, so OnCancelChanges restores the
				// values in memory but the saved pref keeps the moved value until the next apply.
				PlayerPrefs.SetFloat(s.name, -slider);
				// if it's unmuted, set audio
				if (activeSettings.isMuted == 0) { mixer.SetFloat(i.ToString(), slider); }
			}
		}
	}


	// mute switch
	public void OnToggleSound(Toggle t)
	{
		if (t.isOn)
		{
			activeSettings.isMuted = 1;
			// Only mixer group "0" is silenced; the other three groups keep playing at their set
			// levels. Mixer parameters are named by their index as a string.
			mixer.SetFloat(0.ToString(), -80);
		}
		else
		{
			activeSettings.isMuted = 0;
			// Unmuting restores group 0 from the stored volume, negated back to a mixer level.
			mixer.SetFloat(0.ToString(), -activeSettings.volume[0]);
		}
	}


	// mute switch from pause screen
	public void OnPauseScreenToggleSound(Toggle t)
	{
		if (t.isOn)
		{
			activeSettings.isMuted = 1;
			mixer.SetFloat(0.ToString(), -80);
		}
		else
		{
			activeSettings.isMuted = 0;
			mixer.SetFloat(0.ToString(), -activeSettings.volume[0]);
		}

		// apply the mute toggle under settings menu
		// necessary because this is under the settings object so it
		// won't receive call if referenced via prefab and not changed here
		menu.Find("AudioBlock/MuteButton").GetComponent<Toggle>().isOn = GameManager.Master.IntToBool(activeSettings.isMuted);
		// This saves prefs and updates the cache at once, so a pause-screen mute cannot be undone
		// by OnCancelChanges.
		OnApplyChanges();
	}


	// toggle left hand mode
	// this flips the setting associated with a given toggle - empty toggle = false
	public void OnToggleLeftHandMode(Toggle t)
	{
		// if it's selected
		if (t.isOn) 
		{  
			// set text color to green and flip the associated setting
			activeSettings.isLeftHandMode = 1;
			t.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = green;
			t.transform.GetChild(1).GetComponent<TextMeshProUGUI>().color = Color.white;
		}
		// if it's not selected
		else 
		{
			// highlight the other text and flip the associated setting
			activeSettings.isLeftHandMode = 0;
			t.transform.GetChild(1).GetComponent<TextMeshProUGUI>().color = green;
			t.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = Color.white;
		}
	}


	// reverse the interface for left-hand mode
	private void ReverseInterface()
	{
		// first we reverse the parent object
		// for it to work we need to get child positions to reverse with it
		transform.Find("InGame").localScale = new Vector3(-transform.Find("InGame").localScale.x, 1, 1);
		// get the countdown object and reverse it to its og position
		transform.Find("InGame/Countdown").localScale = new Vector3(-transform.Find("InGame/Countdown").localScale.x, 1, 1);
		// same with score text
		transform.Find("InGame/Score").localScale = new Vector3(-transform.Find("InGame/Score").localScale.x, 1, 1);
		// and the score fly up
		transform.Find("InGame/ScoreFlyUp").localScale = new Vector3(-transform.Find("InGame/ScoreFlyUp").localScale.x, 1, 1);

		// berries now
		transform.Find("InGame/BerryCount/Text").localScale = new Vector3(-transform.Find("InGame/BerryCount/Text").localScale.x, 1, 1);
		transform.Find("InGame/BerryFlyUp/Text").localScale = new Vector3(-transform.Find("InGame/BerryFlyUp/Text").localScale.x, 1, 1);

		// shards
		transform.Find("InGame/ShardCount/Text").localScale = new Vector3(-transform.Find("InGame/ShardCount/Text").localScale.x, 1, 1);
		// flower
		transform.Find("InGame/Flower/Text").localScale = new Vector3(-transform.Find("InGame/Flower/Text").localScale.x, 1, 1);
		
		// debug settings
		transform.Find("InGame/Debug/FPS").localScale = new Vector3(-transform.Find("InGame/Debug/FPS").localScale.x, 1, 1);
		transform.Find("InGame/Debug/Timer").localScale = new Vector3(-transform.Find("InGame/Debug/Timer").localScale.x, 1, 1);

		// fix the text in the guide box - it needs to be reversed as well
		transform.Find("InGame/Guide/PromptBox/Plank/GuideText").localScale = new Vector3(-transform.Find("InGame/Guide/PromptBox/Plank/GuideText").localScale.x, transform.Find("InGame/Guide/PromptBox/Plank/GuideText").localScale.y, transform.Find("InGame/Guide/PromptBox/Plank/GuideText").localScale.z);

		// reverse the position of the score text back to og position
		transform.Find("InGame/Score").localPosition = new Vector3(-transform.Find("InGame/Score").localPosition.x, transform.Find("InGame/Score").localPosition.y, transform.Find("InGame/Score").localPosition.z);

		// runes affect the eye reticle and need to stay facing forws
		for (int i = 0; i < GameManager.Master.totalRunes; i++)
		{
			// Assumes the hotbar has at least totalRunes children, each with two nested first
			// children; fewer children throw.
			transform.Find("InGame/HotBar").GetChild(i).GetChild(0).GetChild(0).localScale = new Vector3(-transform.Find("InGame/HotBar").GetChild(i).GetChild(0).GetChild(0).localScale.x, 1, 1);
		}
	}


	// handle changing quality
	public void OnChangeQuality(Slider s)
	{
		activeSettings.qualityIndex = (int)s.value;
	}


	// open the create account menu
	public void OnAttemptCreateNewButton()
	{
		if (GameManager.Master.isAccountLocked == 1)
		{
			AccountManagementFeedback(7);
		}
		else
		{
			mm.FadeIn(transform.Find("CreateAccountMenu").GetComponent<Animator>());
			mm.FadeOut(transform.Find("LogInMenu").GetComponent<Animator>());
		}
	}


	// check the validity of a username
	public void OnCheckNameValidity(TMP_InputField inputField)
	{
		// store the text
		string name = inputField.text;
		// check the name's validity
		bool valid = CheckNameValidity(inputField.text);

		// get the associated highlight
		Image highlight = inputField.transform.Find("Highlight").GetComponent<Image>();

		// if it's valid
		if (valid)
		{
			// store the name for us
			nameValid = true;
			// The name is stored only on success; a failed check leaves the previous valid name
			// and nameValid untouched until ResetInputField clears them.
			username = name;

			// select the next input field
			inputField.transform.parent.Find("PasswordField").GetComponent<TMP_InputField>().Select();

			// set the highlight to green
			highlight.enabled = true;
			highlight.color = Color.green;
		}
		else
		{
			// set the highlight to red
			highlight.enabled = true;
			highlight.color = Color.red;
		}
	}


	// check a username's validity
	private bool CheckNameValidity(string text)
	{
		// check for username length
		if (text.Length < 4)
		{
			AccountManagementFeedback(0);
			return false;
		}
		// check for alphanumeric identity
		char[] charArr = text.ToCharArray();
		// char.IsLetterOrDigit accepts letters and digits from any script, not only ASCII, so
		// non-Latin names pass this check.
		for(int i = 0; i < charArr.Length; i++)
		{
			if (!char.IsLetterOrDigit(charArr[i]))
			{
				AccountManagementFeedback(1);
				return false;
			}
		}
		// check against profanity list
		for (int i = 0; i < profanityList.Length; i++)
		{
			// Matching is a substring test after lower-casing both sides, so a listed word rejects
			// any name that merely contains it.
			if (text.ToLower().Contains(profanityList[i].ToLower()))
			{
				AccountManagementFeedback(6);
				return false;
			}
		}
		return true;
	}


	// handles displaying feedback from account operations
	public void AccountManagementFeedback(int index)
	{
		// if we're on the sign up page
		if (transform.Find("CreateAccountMenu").GetComponent<CanvasGroup>().interactable)
		{
			// set the textbox reference to the create account menu
			feedbackTextBox = transform.Find("CreateAccountMenu/Panel/FeedbackMessage");
		}
		// if we're on the sign in page
		else if (transform.Find("LogInMenu").GetComponent<CanvasGroup>().interactable)
		{
			// set the textbox reference to the log in menu
			feedbackTextBox = transform.Find("LogInMenu/Panel/FeedbackMessage");
		}
		// neither page is active
		else
		{
			// When neither account page is interactable, feedback is dropped silently and
			// feedbackTextBox keeps its last target.
			return;
		}

		// loop through the message set and disable all messages
		for (int i = 0; i < feedbackTextBox.childCount - 1; i++)
		{
			// smol optmimization lol
			feedbackTextBox.GetChild(i + 1).gameObject.SetActive(false);
		}

		// clear custom message
		feedbackTextBox.GetChild(0).GetComponent<TextMeshProUGUI>().text = string.Empty;

		// enable the desired message
		feedbackTextBox.GetChild(index + 1).gameObject.SetActive(true);
	}


	// custom feedback
	public void AccountManagementFeedback(string s, int color)
	{
		// if we're on the create account canvas
		if (transform.Find("CreateAccountMenu").GetComponent<CanvasGroup>().interactable)
		{
			feedbackTextBox = transform.Find("CreateAccountMenu/Panel/FeedbackMessage");
		}
		// if we're on the log in canvas
		else if (transform.Find("LogInMenu").GetComponent<CanvasGroup>().interactable)
		{
			feedbackTextBox = transform.Find("LogInMenu/Panel/FeedbackMessage");
		}
		// neither canvas is active
		else
		{
			return;
		}
		
		// a color of 0 means green, 1 means red
		if (color == 0)
			feedbackTextBox.GetChild(0).GetComponent<TextMeshProUGUI>().color = green;
		else
			feedbackTextBox.GetChild(0).GetComponent<TextMeshProUGUI>().color = red;

		// loop to reset messages
		// smol optmimization lol
		for (int i = 0; i < feedbackTextBox.childCount - 1; i++) { feedbackTextBox.GetChild(i + 1).gameObject.SetActive(false); }

		// only the custom message should show
		feedbackTextBox.GetChild(0).GetComponent<TextMeshProUGUI>().text = s;
	}


	// reset an input field - for when we leave it empty
	public void ResetInputField(TMP_InputField inputField)
	{
		// we check which plank this is on
		if (transform.Find("CreateAccountMenu").GetComponent<CanvasGroup>().interactable)
		{
			// if it's the name field
			if (inputField.name == "NameField")
			{
				nameValid = false;
				username = string.Empty;
			}
			// if it's the password field
			else
			{
				passwordValid = false;
				password = string.Empty;
			}
		}
		else if (transform.Find("LogInMenu").GetComponent<CanvasGroup>().interactable)
		{
			// if it's the name field
			if (inputField.name == "NameField")
			{
				nameValid = false;
				username = string.Empty;
			}
			// if it's the password field
			else
			{
				passwordValid = false;
				password = string.Empty;
			}
		}

		// also clear the feedback message
		Transform feedbackMessage = inputField.transform.parent.Find("FeedbackMessage");
		// clear
		feedbackMessage.GetChild(0).GetComponent<TextMeshProUGUI>().text = string.Empty;
		for (int i = 0; i < feedbackMessage.childCount - 1; i++)
		{
			// smol optmimization lol
			feedbackMessage.GetChild(i + 1).gameObject.SetActive(false);
		}

		// also clear the highlight
		inputField.transform.Find("Highlight").GetComponent<Image>().enabled = false;
	}


	public void AttemptToShowSignUpPrompt()
	{
		if (GameManager.Master.csm.isSignedIn == false && GameManager.Master.CheckForSignUpPromptReset())
		{
			mm = FindObjectOfType<MainMenu>();
			mm.FadeIn(transform.Find("SignUpPrompt").GetComponent<Animator>());
			// The prompt comes back after 24 hours of local time, set from DateTime.Now, so it
			// follows device clock changes.
			GameManager.Master.signUpPromptResetTime = System.DateTime.Now.Add(new System.TimeSpan(24, 0, 0));
			// The flag is set so the new reset time is saved with the game.
			GameManager.Master.saveGame = true;
		}
	}


	// check the mobile keyboard visibility and scroll to match its visibility
	public void KeyboardResponsiveness()
	{
		// we do this for players who arent logged in
		// check canvas state
		if (transform.Find("CreateAccountMenu").GetComponent<CanvasGroup>().interactable)
		{	
			// if the canvas isnt scrolled up
			if (!transform.Find("CreateAccountMenu/Panel").GetComponent<Animator>().GetBool("do"))
			{
				// register the start of keyboard opening
				if (TouchScreenKeyboard.visible)
				{
					// scroll up
					transform.Find("CreateAccountMenu/Panel").GetComponent<Animator>().SetBool("do", true);
				}
			}
			// if it is
			else
			{
				// register the start of keyboard closing
				if (!TouchScreenKeyboard.visible)
				{
					// scroll down on keyboard close
					transform.Find("CreateAccountMenu/Panel").GetComponent<Animator>().SetBool("do", false);
				}
			}
		}
		// LOGIN MENU
		else if (transform.Find("LogInMenu").GetComponent<CanvasGroup>().interactable)
		{
			// if the canvas isnt scrolled up
			if (!transform.Find("LogInMenu/Panel").GetComponent<Animator>().GetBool("do"))
			{
				// register the start of keyboard opening
				if (TouchScreenKeyboard.visible)
				{
					// scroll up
					transform.Find("LogInMenu/Panel").GetComponent<Animator>().SetBool("do", true);
				}
			}
			// if it is
			else
			{
				// register the start of keyboard closing
				if (!TouchScreenKeyboard.visible)
				{
					// scroll down on keyboard close
					transform.Find("LogInMenu/Panel").GetComponent<Animator>().SetBool("do", false);
				}
			}
		}

		// we do this for players who are logged in
		// STORE
		else if (transform.Find("StoreScreen/BuyRunePrompt").GetComponent<CanvasGroup>().interactable)
		{
			// if the canvas isnt scrolled up
			if (!transform.Find("StoreScreen/BuyRunePrompt/Panel").GetComponent<Animator>().GetBool("do"))
			{
				// register the start of keyboard opening
				if (TouchScreenKeyboard.visible)
				{
					// scroll up
					transform.Find("StoreScreen/BuyRunePrompt/Panel").GetComponent<Animator>().SetBool("do", true);
				}
			}
			// if it is
			else
			{
				// register the start of keyboard closing
				if (!TouchScreenKeyboard.visible)
				{
					// scroll down on keyboard close
					transform.Find("StoreScreen/BuyRunePrompt/Panel").GetComponent<Animator>().SetBool("do", false);
				}
			}
		}
	}


	// check the validity of a password
	public void OnCheckPasswordValidity(TMP_InputField inputField)
	{
		// store the result
		bool valid = CheckPasswordValidity(inputField.text);

		// store the highlight
		Image highlight = inputField.transform.Find("Highlight").GetComponent<Image>();

		// if it's valid
		if (valid)
		{
			// store the password for us
			passwordValid = true;
			password = inputField.text;

			// set the highlight to green
			highlight.enabled = true;
			highlight.color = Color.green;
		}
		else
		{
			// set the highlight to red
			highlight.enabled = true;
			highlight.color = Color.red;
		}
	}


	// check a password's validity
	private bool CheckPasswordValidity(string text)
	{
		// check for password length
		if (text.Length < 6)
		{
			AccountManagementFeedback(3);
			return false;
		}

		return true;
	}


	// when we hit create new account accept button, send off firebase command to create a new user
	public void OnCreateNewAcceptButton()
	{
		// Registration runs only when both fields have passed their checks; otherwise the button
		// does nothing.
		if (nameValid && passwordValid)
			csm.RegisterNewUser(username, password);
	}

	// when we hit log in accept button, send off firebase command to log in a user
	public void OnLogInAcceptButton()
	{
		if (nameValid && passwordValid)
		{
			csm.LogInUser(username, password, true);
		}
		else if (!nameValid)
		{
			OnCheckNameValidity(transform.Find("LogInMenu/Panel/NameField").GetComponent<TMP_InputField>());
		}
		else if (!passwordValid)
		{
			OnCheckPasswordValidity(transform.Find("LogInMenu/Panel/PasswordField").GetComponent<TMP_InputField>());
		}
	}


	// deactivate the PANEL after creating a new account and show the continue button
	public void NewAccountCreationSuccessful()
	{
		mm.FadeIn(transform.Find("CreateAccountMenu/Panel/ContinueButton").GetComponent<Animator>());
		mm.FadeOut(transform.Find("CreateAccountMenu/Panel/ButtonSet").GetComponent<Animator>());
		AccountManagementFeedback(4);

		// A new account always locks the account and saves (which uploads the device's save to
		// it), unlike a login, where the caller chooses.
		OnSignIn(true);
		GameManager.Master.saveGame = true;
	}


	// deactivate the PANEL after logging in a user and show the continue button
	public void LogInAttemptSuccessful(bool save)
	{
		mm.FadeIn(transform.Find("LogInMenu/Panel/ContinueButton").GetComponent<Animator>());
		mm.FadeOut(transform.Find("LogInMenu/Panel/ButtonSet").GetComponent<Animator>());
		AccountManagementFeedback(5);

		OnSignIn(save);
	}


	// interface adjustments for when we sign in
	private void OnSignIn(bool save)
	{
		menu = transform.Find("SettingsMenu");
		// turn off the log in button
		menu.Find("LogInButton").gameObject.SetActive(false);
		// turn on the signout button
		menu.Find("SignOutButton").gameObject.SetActive(true);
		// feed user name into prompt
		transform.Find("SignOutPrompt/NameText").GetComponent<TextMeshProUGUI>().text = csm.username;

		// lock down account; a login saves (and uploads) only once the player keeps the local save
		if (save)
		{
			GameManager.Master.isAccountLocked = 1;
		}

		// first we check if this player has saved data on their device
		if (System.IO.File.Exists(Application.persistentDataPath + "/master.dat"))
		{
			if (save)
			{
				// show the prompt and let the user decide where to pull data from
				mm.FadeIn(transform.Find("SyncSavePrompt").GetComponent<Animator>());
			}
		}
		// if no device save was found
		else
		{
			// simply download the save from firebase
			csm.StartCoroutine(csm.DownloadMasterFile());
		}
	}
	// sync data to be local
	public void OnSyncLocal()
	{
		// save the locked account, which uploads the file to firebase
		GameManager.Master.saveGame = true;
	}
	// pull save data from firebase
	public void OnSyncCloud()
	{
		csm.StartCoroutine(csm.DownloadMasterFile());
	}


	// sign out a user
	public void OnSignOut()
	{
		mm.FadeOut(transform.Find("LogInMenu/Panel/ContinueButton").GetComponent<Animator>());
		mm.FadeIn(transform.Find("LogInMenu/Panel/ButtonSet").GetComponent<Animator>());

		// clear
		transform.Find("LogInMenu/Panel/NameField").GetComponent<TMP_InputField>().text = string.Empty;
		transform.Find("LogInMenu/Panel/PasswordField").GetComponent<TMP_InputField>().text = string.Empty;
		transform.Find("LogInMenu/Panel/FeedbackMessage").GetChild(0).GetComponent<TextMeshProUGUI>().text = string.Empty;

		transform.Find("CreateAccountMenu/Panel/NameField").GetComponent<TMP_InputField>().text = string.Empty;
		transform.Find("CreateAccountMenu/Panel/PasswordField").GetComponent<TMP_InputField>().text = string.Empty;
		transform.Find("CreateAccountMenu/Panel/FeedbackMessage").GetChild(0).GetComponent<TextMeshProUGUI>().text = string.Empty;
		username = string.Empty;
		password = string.Empty;

		// turn on the login button
		menu.Find("LogInButton").gameObject.SetActive(true);
		// turn off the signout button
		menu.Find("SignOutButton").gameObject.SetActive(false);
		// reset name into prompt
		transform.Find("SignOutPrompt/NameText").GetComponent<TextMeshProUGUI>().text = string.Empty;

		// sign out
		csm.SignOutUser();
	}


	// change the language for the main menu
	public void OnSelectLanguage(int l)
	{
		// store what we selected
		currentSelectedLanguage = l;

		// cycle through the title to disable all languages
		for (int i = 0; i < languagePrompt.Find("Title").childCount; i++)
        {
			languagePrompt.Find("Title").GetChild(i).gameObject.SetActive(false);
			languagePrompt.Find("ContinueButton").GetChild(i).gameObject.SetActive(false);
        }  

		// then enable the one you selected
		languagePrompt.Find("Title").GetChild(l).gameObject.SetActive(true);
		languagePrompt.Find("ContinueButton").GetChild(l).gameObject.SetActive(true);
	}
	// once you're happy with your selection, this will collapse the language prompt
	public void OnConfirmLanguage()
    {
		// write data to prefs
		PlayerPrefs.SetInt("LanguageIndex", currentSelectedLanguage);
		PlayerPrefs.SetInt("DidPickLanguage", 1);
		// instantiate and destroy
		GameManager.Master.mainMenu = Instantiate(GameObject.Find("Level").GetComponent<MainMenuHelper>().mainMenuPrefabs[currentSelectedLanguage]).GetComponent<MainMenu>();
		// The old menu goes at once, so that the ad setup below finds the new menu's Settings.
		DestroyImmediate(transform.parent.gameObject);

		// now that the language has been selected, initialize ads
		GameManager.Master.adManager.InitMainMenu();
    }


	// apply settings toggles
	public void OnApplyChanges()
	{
		ApplyChanges(true, true);
	}
	// apply settings toggles
	public void ApplyChanges(bool setPrefs, bool setCache)
	{
		// write settings to player prefs, setting default in case the key does not exist
		if (setPrefs)
		{
			SetPlayerPrefs();
		}

		// first go through the cached audio sliders
		for (int i = 0; i < 4; i++)
		{
			// get references
			Slider audioSlider = menu.Find("AudioBlock").GetChild(i).GetComponent<Slider>();
			// then get references
			float newVal = 0;
			// The slider minimum is assumed to be -3 here, while OnAudioSlider compares against
			// s.minValue; the two only agree when every audio slider's minimum is -3. A slider at
			// -3 writes -80 rather than -45, so the bottom notch means silence.
			if (audioSlider.value != -3) { newVal = audioSlider.value * 15; }
			else { newVal = -80; }
			// write to active settings, if audio is unmuted then set to mixer
			activeSettings.volume[i] = -newVal;
			PlayerPrefs.SetFloat(audioSlider.name, -newVal);
			if (activeSettings.isMuted == 0) { mixer.SetFloat(i.ToString(), newVal); }
		}

		// update pause screen if mute was toggled
		if (transform.Find("PauseMenu"))
			transform.Find("PauseMenu/MuteButton").GetComponent<Toggle>().isOn = GameManager.Master.IntToBool(activeSettings.isMuted);
		// if theres a change in gameplay hand settings, we need to reverse the interface; the cache
		// keeps the hand of the interface, so it is reversed only when the cache takes the change
		if (setCache && transform.Find("InGame") && activeSettings.isLeftHandMode != cachedSettings.isLeftHandMode) { ReverseInterface(); }

		// apply applied settings to cache
		if (setCache)
		{
			for (int i = 0; i < 4; i++)
			{
				cachedSettings.volume[i] = activeSettings.volume[i];
			}
			cachedSettings.isLeftHandMode = activeSettings.isLeftHandMode;
			cachedSettings.isMuted = activeSettings.isMuted;
			cachedSettings.canUseData = activeSettings.canUseData;
		}
	}


	// reset settings menu interface
	private void ResetSettingsInterface()
	{
		// go through all sliders and input the volumes we stored
		for (int i = 0; i < 4; i++)
		{
			// get references
			Slider audioSlider = menu.Find("AudioBlock").GetChild(i).GetComponent<Slider>();
			// Stored volumes are the negated mixer level, so negating back and dividing by 15
			// recovers the slider position. A stored 30 gives mixerLevel = -30 and a slider of -2; a
			// stored 80 gives -5.33, which the slider clamps to its own range.
			float mixerLevel = -activeSettings.volume[i];
			audioSlider.value = mixerLevel / 15.0f;
			// workaround because the slider doesnt update correctly unless we iterate multiple times
			StartCoroutine(WaitFrame(i, mixerLevel));
		}

		// left hand mode
		// if true
		if (activeSettings.isLeftHandMode == 1)
		{
			// set toggle
			menu.Find("FlipInterfaceToggle").GetChild(0).GetComponent<TextMeshProUGUI>().color = green;
			menu.Find("FlipInterfaceToggle").GetChild(1).GetComponent<TextMeshProUGUI>().color = Color.white;
			menu.Find("FlipInterfaceToggle").GetComponent<Toggle>().isOn = true;
		}
		// if false
		else
		{
			// set toggle
			menu.Find("FlipInterfaceToggle").GetChild(1).GetComponent<TextMeshProUGUI>().color = green;
			menu.Find("FlipInterfaceToggle").GetChild(0).GetComponent<TextMeshProUGUI>().color = Color.white;
			menu.Find("FlipInterfaceToggle").GetComponent<Toggle>().isOn = false;
		}

		// mute
		menu.Find("AudioBlock/MuteButton").GetComponent<Toggle>().isOn = GameManager.Master.IntToBool(activeSettings.isMuted);

		// data
		if (activeSettings.canUseData == 1)
		{
			// set toggle
			menu.Find("UseDataToggle").GetComponent<Toggle>().isOn = true;
			menu.Find("UseDataToggle").GetChild(0).GetComponent<TextMeshProUGUI>().color = green;
		}
		else
		{
			// set toggle
			menu.Find("UseDataToggle").GetComponent<Toggle>().isOn = false;
			menu.Find("UseDataToggle").GetChild(0).GetComponent<TextMeshProUGUI>().color = red;
		}

		// account stuff
		if (csm.isSignedIn)
		{
			menu.Find("LogInButton").gameObject.SetActive(false);
			menu.Find("SignOutButton").gameObject.SetActive(true);
			username = csm.username;
			transform.Find("SignOutPrompt/NameText").GetComponent<TextMeshProUGUI>().text = username;
		}
	}


	// get prefs from playerprefs class for local gameplay settings
	private void GetPlayerPrefs()
	{
		// get the volume levels for all audio faders
		for (int i = 0; i < 4; i++)
		{
			// get references
			Slider audioSlider = menu.Find("AudioBlock").GetChild(i).GetComponent<Slider>();
			// Each volume is read under its slider's object name, so renaming a slider loses its
			// saved volume.
			activeSettings.volume[i] = PlayerPrefs.GetFloat(audioSlider.name, defaults.volume[i]);
		}
		// get cached values from PlayerPrefs class
		activeSettings.isLeftHandMode = PlayerPrefs.GetInt("Gameplay_leftHandMode", defaults.isLeftHandMode);
		activeSettings.isMuted = PlayerPrefs.GetInt("Audio_muted", defaults.isMuted);
		activeSettings.canUseData = PlayerPrefs.GetInt("CanUseCellularData", defaults.canUseData);
		// The language index is read here but only used when a language is confirmed.
		currentSelectedLanguage = PlayerPrefs.GetInt("LanguageIndex", 0);
	}


	// overwrite playerprefs with active settings
	private void SetPlayerPrefs()
	{
		PlayerPrefs.SetInt("Gameplay_leftHandMode", activeSettings.isLeftHandMode);
		PlayerPrefs.SetInt("Audio_muted", activeSettings.isMuted);
		PlayerPrefs.SetInt("CanUseCellularData", activeSettings.canUseData);
	}


	// reset to cached values, should just be whatever you used to start a game
	public void OnCancelChanges()
	{
		// overwrite active settings with cached settings
		for (int i = 0; i < 4; i++) { activeSettings.volume[i] = cachedSettings.volume[i]; }
		activeSettings.isLeftHandMode = cachedSettings.isLeftHandMode;
		activeSettings.isMuted = cachedSettings.isMuted;
		activeSettings.canUseData = cachedSettings.canUseData;

		// overwite interface
		ResetSettingsInterface();
		// apply settings toggle
		ApplyChanges(true, false);
	}


	// restore default settings
	public void OnRestoreDefaults()
	{
		// overwrite active settings with default settings
		for (int i = 0; i < 4; i++) { activeSettings.volume[i] = defaults.volume[i]; }
		activeSettings.isLeftHandMode = defaults.isLeftHandMode;
		activeSettings.isMuted = defaults.isMuted;
		activeSettings.canUseData = defaults.canUseData;

		// reset interface
		ResetSettingsInterface();
		// apply settings toggle
		ApplyChanges(true, false);
	}


	// coroutine for settings initialization workaround
	IEnumerator WaitFrame(int i, float value)
	{
		// The mixer write waits until the end of the frame so it lands after the slider has
		// settled. A mute keeps group 0 silent.
		yield return new WaitForEndOfFrame();
		mixer.SetFloat(i.ToString(), i == 0 && activeSettings.isMuted == 1 ? -80 : value);
	}

	// check for any changes in the audio settings before we apply them
	public void CheckForChanges()
	{
		bool doWeHaveChanges = false;

		// we only need to check audio here because the other prompts handle themselves
		// check differences in the volume levels
		for (int i = 0; i < cachedSettings.volume.Length; i++)
		{
			// if theres a difference, set to try
			if (activeSettings.volume[i] != cachedSettings.volume[i]) { doWeHaveChanges = true; }
		}
		//  check difference in bool options
		if ((activeSettings.isLeftHandMode != cachedSettings.isLeftHandMode) 
		|| (activeSettings.isMuted != cachedSettings.isMuted) 
		|| (activeSettings.canUseData != cachedSettings.canUseData)) { doWeHaveChanges = true; }
		
		// check which scene we're in to pick the right prompt
		if (SceneManager.GetActiveScene().name == "MainMenu")
		{
			// set active menu
			mm = FindObjectOfType<MainMenu>();

			// if we have changes
			if (doWeHaveChanges) 
			{ 
				// yes we have changes
				mm.FadeIn(transform.Find("ApplyChangesPrompt").GetComponent<Animator>()); 
			}
			else 
			{ 
				// no changes, deactivate overlying gameobjects
				mm.FadeOut(transform.Find("SettingsMenu").GetComponent<Animator>()); 
				// display main menu
				mm.OnCloseSettingsMenu();
			}
		}
		// if we're in the game scene, we need to activate another prompt
		else
		{
			// set active menu
			GlobalInterface gi = GetComponent<GlobalInterface>();

			// if we have changes
			if (doWeHaveChanges) 
			{ 
				// yes we have changes
				gi.FadeIn(transform.Find("ApplyChangesPrompt").GetComponent<Animator>()); 
			}
			else 
			{ 
				// no changes, deactivate overlying gameobjects
				gi.FadeOut(transform.Find("SettingsMenu").GetComponent<Animator>()); 
				// display pause menu
				gi.FadeIn(transform.Find("PauseMenu").GetComponent<Animator>()); 
			}
		}
	}


	// clear cached data
	public void OnClearCacheButton()
	{
		// set a flag so that our language settings dont reset
		PlayerPrefs.SetInt("ClearCache", 1);
		// delete master file if it exists
		if (System.IO.File.Exists(Application.persistentDataPath + "/master.dat"))
		{ System.IO.File.Delete(Application.persistentDataPath + "/master.dat"); }
	}


	// enable/disable graphical toggles
	public void OnTogglePostProcessing(Toggle t)
	{	
		if (t.isOn) { activeDebugSettings.postProcessingEnabled = 1; }
		else { activeDebugSettings.postProcessingEnabled = 0; }
	}
	public void OnToggleEdgeDetection(Toggle t)
	{	
		if (t.isOn) { activeDebugSettings.edgeDetectionEnabled = 1; }
		else { activeDebugSettings.edgeDetectionEnabled = 0; }
	}
	public void OnToggleTrees(Toggle t)
	{	
		if (t.isOn) { activeDebugSettings.treesEnabled = 1; }
		else { activeDebugSettings.treesEnabled = 0; }
	}
	public void OnTogglePlants(Toggle t)
	{	
		if (t.isOn) { activeDebugSettings.plantsEnabled = 1; }
		else { activeDebugSettings.plantsEnabled = 0; }
	}
	public void OnToggleRocks(Toggle t)
	{	
		if (t.isOn) { activeDebugSettings.rocksEnabled = 1; }
		else { activeDebugSettings.rocksEnabled = 0; }
	}
	public void OnToggleTerrain(Toggle t)
	{	
		if (t.isOn) { activeDebugSettings.terrainEnabled = 1; }
		else { activeDebugSettings.terrainEnabled = 0; }
	}
	public void OnToggleStructures(Toggle t)
	{	
		if (t.isOn) { activeDebugSettings.structuresEnabled = 1; }
		else { activeDebugSettings.structuresEnabled = 0; }
	}
	public void OnToggleSunspots(Toggle t)
	{	
		if (t.isOn) { activeDebugSettings.sunspotsEnabled = 1; }
		else { activeDebugSettings.sunspotsEnabled = 0; }
	}
	public void OnToggleObstacles(Toggle t)
	{	
		if (t.isOn) { activeDebugSettings.obstaclesEnabled = 1; }
		else { activeDebugSettings.obstaclesEnabled = 0; }
	}
	public void OnToggleSSAO(Toggle t)
	{	
		if (t.isOn) { activeDebugSettings.ssaoEnabled = 1; }
		else { activeDebugSettings.ssaoEnabled = 0; }
	}
	public void OnToggleAntialiasing(Toggle t)
	{	
		if (t.isOn) { activeDebugSettings.antialiasingEnabled = 1; }
		else { activeDebugSettings.antialiasingEnabled = 0; }
	}
	public void OnToggleBloom(Toggle t)
	{	
		if (t.isOn) { activeDebugSettings.bloomEnabled = 1; }
		else { activeDebugSettings.bloomEnabled = 0; }
	}
	public void OnToggleColorGrading(Toggle t)
	{	
		if (t.isOn) { activeDebugSettings.colorGradingEnabled = 1; }
		else { activeDebugSettings.colorGradingEnabled = 0; }
	}
	public void OnToggleCollision(Toggle t)
	{	
		if (t.isOn) { activeDebugSettings.collisionEnabled = 1; }
		else { activeDebugSettings.collisionEnabled = 0; }
	}
	public void OnToggleTimeSlider(Toggle t)
	{	
		if (t.isOn) { activeDebugSettings.timeSliderEnabled = 1; }
		else { activeDebugSettings.timeSliderEnabled = 0; }
	}
	public void OnTogglePickupAnimations(Toggle t)
	{	
		if (t.isOn) { activeDebugSettings.pickupAnimsEnabled = 1; }
		else { activeDebugSettings.pickupAnimsEnabled = 0; }
	}
	public void OnToggleTimer(Toggle t)
	{	
		if (t.isOn) { activeDebugSettings.timerEnabled = 1; }
		else { activeDebugSettings.timerEnabled = 0; }
	}
	public void OnToggleFPS(Toggle t)
	{	
		if (t.isOn) { activeDebugSettings.fpsEnabled = 1; }
		else { activeDebugSettings.fpsEnabled = 0; }
	}


	// enable/disable graphical stuff from the debug toggles
	public void OnApplyDebugChanges()
	{
		// get level obj
		Transform level = GameObject.Find("Level").transform;

		// check scene tree
		if (level.Find("Trees")) { level.Find("Trees").gameObject.SetActive(GameManager.Master.IntToBool(activeDebugSettings.treesEnabled)); }
		if (level.Find("Plants")) { level.Find("Plants").gameObject.SetActive(GameManager.Master.IntToBool(activeDebugSettings.plantsEnabled)); }
		if (level.Find("Rocks")) { level.Find("Rocks").gameObject.SetActive(GameManager.Master.IntToBool(activeDebugSettings.rocksEnabled)); }
		if (level.Find("TerrainMesh")) { level.Find("TerrainMesh").gameObject.SetActive(GameManager.Master.IntToBool(activeDebugSettings.terrainEnabled)); }
		if (level.Find("Structures")) { level.Find("Structures").gameObject.SetActive(GameManager.Master.IntToBool(activeDebugSettings.structuresEnabled)); }
		if (level.Find("Obstacles")) 
		{ 
			// Sunspots are set before their parent; when obstacles are off, the sunspot state is
			// kept but hidden.
			if (level.Find("Obstacles/L3/Sunspots")) { level.Find("Obstacles/L3/Sunspots").gameObject.SetActive(GameManager.Master.IntToBool(activeDebugSettings.sunspotsEnabled)); }
			level.Find("Obstacles").gameObject.SetActive(GameManager.Master.IntToBool(activeDebugSettings.obstaclesEnabled)); 
		}

		// check collision
		GameObject.Find("Player").GetComponent<PlayerController>().ignoreHazards = !GameManager.Master.IntToBool(activeDebugSettings.collisionEnabled);

		// enable/disable gameplay time slider
		transform.Find("InGame/Debug/TimeSlider").gameObject.SetActive(GameManager.Master.IntToBool(activeDebugSettings.timeSliderEnabled));

		// enable pickup animations
		if (GameManager.Master.IntToBool(activeDebugSettings.pickupAnimsEnabled))
		{
			InteractableObject[] interactables = FindObjectsOfType<InteractableObject>();
			for (int i = 0; i < interactables.Length; i++) { interactables[i].StartAnim(); }
		}

		// switch the debug prop states
		transform.Find("InGame/Debug/Timer").gameObject.SetActive(GameManager.Master.IntToBool(activeDebugSettings.timerEnabled));
		transform.Find("InGame/Debug/FPS").gameObject.SetActive(GameManager.Master.IntToBool(activeDebugSettings.fpsEnabled));

	}
}
