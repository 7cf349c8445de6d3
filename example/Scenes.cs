// The scenes of the build, in build order. Scenes are not written as files: each builder creates the
// objects a scene would hold, with the names and components the scripts look up.
using UnityEngine.SceneManagement;

namespace Example
{
	public static partial class Scenes
	{
		public const string First = "LoadingScene";

		public static void Register()
		{
			SceneManager.Register("LoadingScene", LoadingScene);
		}
	}
}
