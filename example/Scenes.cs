// The scenes of the build, in build order. Scenes are not written as files: each builder creates the
// objects a scene would hold, with the names and components the scripts look up. Each part of a scene
// is built in its own file through the partial methods below.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
	public static partial class Scenes
	{
		public const string First = "LoadingScene";

		public static void Register()
		{
			SceneManager.Register("LoadingScene", LoadingScene);
			SceneManager.Register("MainMenu", () => MainMenuScene());
			SceneManager.Register(Level, () => GameScene());
			// The first two levels are the level scene with the tutorial's guide.
			SceneManager.Register(Tutorial, () => { GameScene(); TutorialParts(Object.FindObjectOfType<LevelMaster>().transform); });
		}

		// The main menu scene, and the parts of it that the store and the accounts add.
		static partial void MainMenuScene();
		static partial void StoreParts(Transform menuPrefab, Transform settings);
		static partial void StoreArea(Transform level);
		static partial void AccountParts(Transform settings);
		// The Settings object with its menus for a language, under a parent (the menu prefab or the in-game interface).
		static partial void SettingsObject(Transform parent, int language);

		// The level scene, and the in-game interface prefab for a language.
		static partial void GameScene();
		static partial void InterfacePrefab(int language, ref GameObject prefab);
	}
}
