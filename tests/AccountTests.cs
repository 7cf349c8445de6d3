// Accounts and cloud save: name and password checks, create account, log in, the sync prompt (keep local or use
// cloud), sign out, the sign-up prompt. The auth results come back on the thread pool, so a test runs frames until
// the result shows (bounded).
using System;
using System.IO;
using System.Linq;
using Firebase.Auth;
using Firebase.Storage;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Tests.MenuTests;

namespace Tests
{
	/// <summary>
	/// Drives the account menus with the same taps and field edits a player would make, and reads
	/// the results back from the menu's objects. OpenLogIn reaches the log-in menu from a fresh
	/// main menu. Type and Send fill the fields and press Accept. Until runs frames while the auth
	/// results arrive. Feedback, Custom, Highlight and Fades read which message, text, colour and
	/// fade triggers show. AccountInCloud prepares a device folder whose data was cleared after the
	/// account's save reached the cloud. Cloud and Local give the two save files so tests can
	/// compare their bytes, and every test ends by requiring that no error was logged.
	/// </summary>
	public class AccountTests
	{
		/// <summary>
		/// Object names of the two account menus under Settings; helpers join them into Find paths
		/// such as "CreateAccountMenu/Panel/NameField".
		/// </summary>
		const string Create = "CreateAccountMenu", LogIn = "LogInMenu";

		/// <summary>The menu's settings with the log-in menu opened by its button, for a new player on the device.</summary>
		static Settings OpenLogIn(string root = null)
		{
			// The SDK keeps its session from one start to the next.
			FirebaseAuth.DefaultInstance.SignOut();
			// root chooses the device folder, such as the one AccountInCloud made; null leaves
			// that choice to OpenMenu.
			MainMenu mm = OpenMenu(0, root);
			ShowButtons();
			Tap(mm.transform.Find("UI/Buttons/SettingsButton"));
			Settings s = mm.GetComponentInChildren<Settings>();
			Tap(s.transform.Find("SettingsMenu/LogInButton"));
			return s;
		}

		static void Type(Settings s, string menu, string field, string text)
		{
			// The field is activated, changed and deactivated as a player would edit it, and tests
			// read feedback right after, so whatever the menu does on those steps has already run.
			TMP_InputField f = s.transform.Find(menu + "/Panel/" + field).GetComponent<TMP_InputField>();
			f.ActivateInputField();
			f.text = text;
			f.DeactivateInputField();
		}

		static void Send(Settings s, string menu, string name, string password)
		{
			Type(s, menu, "NameField", name);
			Type(s, menu, "PasswordField", password);
			Tap(s.transform.Find(menu + "/Panel/ButtonSet/AcceptButton"));
		}

		/// <summary>Frames until the condition holds (the auth continuation runs on the thread pool), at most 500.</summary>
		static void Until(Func<bool> done)
		{
			// Waits at most 500 frames with a 1 ms sleep before each, giving pool threads time to
			// post their results; the assert after the loop fails the test when the condition
			// never held.
			for (int i = 0; i < 500 && !done(); i++)
			{
				System.Threading.Thread.Sleep(1);
				Engine.Frame();
			}
			Assert.True(done());
		}

		/// <summary>Which feedback message shows (AccountManagementFeedback's index), -1 for none.</summary>
		static int Feedback(Settings s, string menu)
		{
			Transform f = s.transform.Find(menu + "/Panel/FeedbackMessage");
			// Child 0 holds the custom text (see Custom), and children 1 to childCount-1 are the
			// fixed messages. The first active child at index i gives i-1; with none active,
			// DefaultIfEmpty(0) gives 0-1 = -1. For example, an active child 3 gives 2.
			return Enumerable.Range(1, f.childCount - 1).Where(i => f.GetChild(i).gameObject.activeSelf).DefaultIfEmpty(0).First() - 1;
		}

		static TextMeshProUGUI Custom(Settings s, string menu) { return s.transform.Find(menu + "/Panel/FeedbackMessage").GetChild(0).GetComponent<TextMeshProUGUI>(); }
		static Image Highlight(Settings s, string menu, string field) { return s.transform.Find(menu + "/Panel/" + field + "/Highlight").GetComponent<Image>(); }
		/// <summary>
		/// The Animator keeps every trigger ever set, so { "In", "Out" } means the object faded in
		/// and then out.
		/// </summary>
		static string[] Fades(Settings s, string path) { return s.transform.Find(path).GetComponent<Animator>().triggers.ToArray(); }
		/// <summary>
		/// LocalPathOf gives the disk file behind the account's storage object, so tests can
		/// compare it byte for byte with the device save.
		/// </summary>
		static string Cloud(string name) { return FirebaseStorage.LocalPathOf("gs://YOUR_FIREBASE_STORAGE_BUCKET/" + name + "/master.dat"); }
		static string Local() { return Application.persistentDataPath + "/master.dat"; }

		/// <summary>A device whose player made the account "Ann1" with their berries (so the cloud holds that save),
		/// then cleared the device's data.</summary>
		static string AccountInCloud(int berries)
		{
			// A fresh random folder, so each call starts from its own device data.
			string root = Path.Combine(Path.GetTempPath(), "runner-tests", Path.GetRandomFileName());
			Settings s = OpenLogIn(root);
			// Berries are set before the account is made so the uploaded save carries them; later
			// tests expect exactly this count after loading the cloud save.
			GameManager.Master.berries = berries;
			Tap(s.transform.Find("LogInMenu/Panel/ButtonSet/CreateButton"));
			Send(s, Create, "Ann1", "secret1");
			Until(() => File.Exists(Cloud("Ann1")));
			// The device data is cleared once the cloud file exists; the root is returned so the
			// test reopens the menu on that same folder.
			Tap(s.transform.Find("SettingsMenu/ClearCacheButton"));
			return root;
		}

		[Fact]
		public void NameAndPasswordChecksRefuseWithTheirFeedbackAndValidFieldsTurnGreen()
		{
			Settings s = OpenLogIn();
			Tap(s.transform.Find("LogInMenu/Panel/ButtonSet/CreateButton"));
			// The Create tap fades the create menu in once.
			Assert.Equal(new[] { "In" }, Fades(s, Create));
			Type(s, Create, "NameField", "Ann");
			// Each refused name or password shows its own message index, read right after each
			// Type. The highlight turns red for a bad name.
			Assert.Equal(0, Feedback(s, Create));
			Assert.Equal(Color.red, Highlight(s, Create, "NameField").color);
			Type(s, Create, "NameField", "Ann_1");
			Assert.Equal(1, Feedback(s, Create));
			Type(s, Create, "NameField", "Heckler");
			Assert.Equal(6, Feedback(s, Create));
			Assert.False(s.nameValid);
			Type(s, Create, "PasswordField", "12345");
			Assert.Equal(3, Feedback(s, Create));
			Assert.False(s.passwordValid);

			Type(s, Create, "NameField", "Ann1");
			// A valid name clears the message to -1, turns its highlight green and moves the
			// selection on to the password field.
			Assert.Equal(-1, Feedback(s, Create));
			Assert.Equal(Color.green, Highlight(s, Create, "NameField").color);
			Assert.Equal("PasswordField", EventSystem.current.currentSelectedGameObject.name);
			Type(s, Create, "PasswordField", "secret1");
			Assert.Equal(Color.green, Highlight(s, Create, "PasswordField").color);
			Assert.True(s.nameValid && s.passwordValid);
			Assert.Equal(("Ann1", "secret1"), (s.username, s.password));
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void CreatingAnAccountSignsInLocksAndSavesIt()
		{
			Settings s = OpenLogIn();
			GameManager.Master.berries = 40;
			Tap(s.transform.Find("LogInMenu/Panel/ButtonSet/CreateButton"));
			Send(s, Create, "Ann1", "secret1");
			// Waits for message 4, which this test takes as the end of a successful creation,
			// before checking the sign-in state.
			Until(() => Feedback(s, Create) == 4);
			Assert.Equal(new[] { "In" }, Fades(s, Create + "/Panel/ContinueButton"));
			Assert.Equal(new[] { "Out" }, Fades(s, Create + "/Panel/ButtonSet"));
			Assert.True(s.transform.Find("SettingsMenu/SignOutButton").gameObject.activeSelf);
			Assert.False(s.transform.Find("SettingsMenu/LogInButton").gameObject.activeSelf);
			Assert.Equal("Ann1", s.transform.Find("SignOutPrompt/NameText").GetComponent<TextMeshProUGUI>().text);
			Assert.Equal(1, GameManager.Master.isAccountLocked);
			// rawData is read only after a frame, giving the game a frame to write the save.
			Engine.Frame();
			Assert.Equal((1, "Ann1", 40), (GameManager.Master.rawData.isAccountLocked, GameManager.Master.rawData.username, GameManager.Master.rawData.berries));
			Assert.Equal(File.ReadAllBytes(Local()), File.ReadAllBytes(Cloud("Ann1")));
			// The cloud copy matches the device save byte for byte, and the password text appears
			// nowhere in it.
			Assert.DoesNotContain("secret1", System.Text.Encoding.UTF8.GetString(File.ReadAllBytes(Cloud("Ann1"))));
			// Accounts belong to the menu: a level's settings have no account menus, and the signed-in player plays on.
			SceneManager.LoadScene(Example.Scenes.Level);
			Engine.Frames(3);
			// The level's interface has no log-in menu under it.
			Assert.Null(UnityEngine.Object.FindObjectOfType<GlobalInterface>().transform.Find(LogIn));
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void AnAddressInUseIsRefusedAndALockedAccountCannotOpenTheCreateMenu()
		{
			Settings s = OpenLogIn();
			// Another device made the account.
			FirebaseAuth.DefaultInstance.CreateUserWithEmailAndPasswordAsync("ann1@accounts.example", "other12").Wait();
			FirebaseAuth.DefaultInstance.SignOut();
			Tap(s.transform.Find("LogInMenu/Panel/ButtonSet/CreateButton"));
			Send(s, Create, "Ann1", "secret1");
			// Message 2 appears because the address is already taken; the player stays signed out
			// and the log-in button stays shown.
			Until(() => Feedback(s, Create) == 2);
			Assert.False(GameManager.Master.csm.isSignedIn);
			Assert.True(s.transform.Find("SettingsMenu/LogInButton").gameObject.activeSelf);

			Tap(s.transform.Find("CreateAccountMenu/Panel/ButtonSet/BackButton"));
			// With the lock set, the Create tap shows message 7 on the log-in menu. The create
			// menu's triggers stay "In" from the first tap and "Out" from Back, with no second
			// "In".
			GameManager.Master.isAccountLocked = 1;
			Tap(s.transform.Find("LogInMenu/Panel/ButtonSet/CreateButton"));
			Assert.Equal(7, Feedback(s, LogIn));
			Assert.Equal(new[] { "In", "Out" }, Fades(s, Create));
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void LogInShowsAWrongPasswordThenAsksWhichSaveToKeepAndUseCloudLoadsIt()
		{
			string root = AccountInCloud(500);
			Settings s = OpenLogIn(root);
			Send(s, LogIn, "Ann1", "wrong12");
			// The wrong password comes back as the error's name with a colon and is shown in red
			// in the custom text.
			Until(() => Custom(s, LogIn).text != "");
			Assert.Equal("AuthError.WrongPassword: ", Custom(s, LogIn).text);
			Assert.Equal(Color.red, Custom(s, LogIn).color);

			Type(s, LogIn, "PasswordField", "secret1");
			Tap(s.transform.Find("LogInMenu/Panel/ButtonSet/AcceptButton"));
			// Message 5 marks a sign-in on a device that has its own save; the sync prompt fades
			// in to ask which save to keep.
			Until(() => Feedback(s, LogIn) == 5);
			Assert.True(GameManager.Master.csm.isSignedIn);
			Assert.Equal(new[] { "In" }, Fades(s, "SyncSavePrompt"));
			Engine.Frames(3);
			Tap(s.transform.Find("SyncSavePrompt/UseCloudButton"));
			// Using the cloud loads its 500 berries and overwrites the device file with the cloud
			// bytes; the prompt then fades out.
			Until(() => GameManager.Master.berries == 500);
			Assert.Equal(File.ReadAllBytes(Cloud("Ann1")), File.ReadAllBytes(Local()));
			Assert.Equal(new[] { "In", "Out" }, Fades(s, "SyncSavePrompt"));
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void ACloudDownloadCutOffByTheNetworkKeepsTheDeviceSave()
		{
			string root = AccountInCloud(500);
			Settings s = OpenLogIn(root);
			GameManager.Master.berries = 3;
			Send(s, LogIn, "Ann1", "secret1");
			// Waits for the prompt's single "In" trigger, that is, until the log-in has finished.
			Until(() => Fades(s, "SyncSavePrompt").Length == 1);
			byte[] local = File.ReadAllBytes(Local());
			Tap(s.transform.Find("SyncSavePrompt/UseCloudButton"));
			// The network is cut right after the tap, so the download cannot finish; five frames
			// later the device file and the 3 berries are unchanged.
			Application.internetReachability = NetworkReachability.NotReachable;
			Engine.Frames(5);
			Assert.Equal(local, File.ReadAllBytes(Local()));
			Assert.Equal(3, GameManager.Master.berries);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void KeepLocalUploadsTheDeviceSaveToTheAccount()
		{
			string root = AccountInCloud(500);
			Settings s = OpenLogIn(root);
			GameManager.Master.berries = 3;
			Send(s, LogIn, "Ann1", "secret1");
			Until(() => Fades(s, "SyncSavePrompt").Length == 1);
			Tap(s.transform.Find("SyncSavePrompt/KeepLocalButton"));
			Engine.Frame();
			// Keeping the device save stamps it with the account lock and name while keeping its 3
			// berries, and then uploads it.
			Assert.Equal((1, "Ann1", 3), (GameManager.Master.rawData.isAccountLocked, GameManager.Master.rawData.username, GameManager.Master.rawData.berries));
			Assert.Equal(File.ReadAllBytes(Local()), File.ReadAllBytes(Cloud("Ann1")));
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void LogInWithoutADeviceSaveLoadsTheCloudSave()
		{
			string root = AccountInCloud(500);
			Settings s = OpenLogIn(root);
			// With the device data cleared there is nothing to choose between, so the cloud save
			// loads without the sync prompt.
			Tap(s.transform.Find("SettingsMenu/ClearCacheButton"));
			Send(s, LogIn, "Ann1", "secret1");
			Until(() => GameManager.Master.berries == 500);
			Assert.Empty(Fades(s, "SyncSavePrompt"));
			Assert.Equal(File.ReadAllBytes(Cloud("Ann1")), File.ReadAllBytes(Local()));
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void SignOutClearsTheAccountPartsSignsOutAndSaves()
		{
			Settings s = OpenLogIn();
			// Text typed into the log-in menu too, so sign-out must clear the fields of both
			// menus.
			Type(s, LogIn, "NameField", "Ann1");
			Tap(s.transform.Find("LogInMenu/Panel/ButtonSet/CreateButton"));
			Send(s, Create, "Ann1", "secret1");
			Until(() => GameManager.Master.csm.isSignedIn);
			Engine.Frame();
			Tap(s.transform.Find("SettingsMenu/SignOutButton"));
			Tap(s.transform.Find("SignOutPrompt/ConfirmButton"));
			// Both menus lose their typed name, their fixed message and their custom text.
			foreach (string menu in new[] { Create, LogIn })
			{
				Assert.Equal("", s.transform.Find(menu + "/Panel/NameField").GetComponent<TMP_InputField>().text);
				Assert.Equal(-1, Feedback(s, menu));
				Assert.Equal("", Custom(s, menu).text);
			}
			Assert.True(s.transform.Find("SettingsMenu/LogInButton").gameObject.activeSelf);
			Assert.False(s.transform.Find("SettingsMenu/SignOutButton").gameObject.activeSelf);
			Assert.Equal("", s.transform.Find("SignOutPrompt/NameText").GetComponent<TextMeshProUGUI>().text);
			Assert.Null(FirebaseAuth.DefaultInstance.CurrentUser);
			Assert.False(GameManager.Master.csm.isSignedIn);
			// The saved name is blank only after a frame has passed.
			Engine.Frame();
			Assert.Equal("", GameManager.Master.rawData.username);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void SignUpPromptShowsBackFromALevelThenWaitsADay()
		{
			TestGame.Start();
			FirebaseAuth.DefaultInstance.SignOut();
			// Marks the game as due to show the sign-up prompt when the main menu next loads.
			GameManager.Master.attemptSignUpPrompt = true;
			SceneManager.LoadScene("MainMenu");
			Engine.Frames(3);
			Settings s = UnityEngine.Object.FindObjectOfType<Settings>();
			Assert.Equal(new[] { "In" }, Fades(s, "SignUpPrompt"));
			// The next prompt is set about 24 hours ahead; the 0.1 hour margin covers the time the
			// frames take. It is also written into the save.
			Assert.InRange((GameManager.Master.signUpPromptResetTime - DateTime.Now).TotalHours, 23.9, 24);
			Assert.Equal(GameManager.Master.signUpPromptResetTime, GameManager.Master.rawData.signUpPromptResetTime);

			// Reloading the menu right away shows no fade, because the reset time is still ahead.
			SceneManager.LoadScene("MainMenu");
			Engine.Frames(3);
			Assert.Empty(Fades(UnityEngine.Object.FindObjectOfType<Settings>(), "SignUpPrompt"));
			Assert.Empty(Debug.Errors);
		}
	}
}
