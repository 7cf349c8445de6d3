// Starts the game for a test as the example does: a fresh engine, its own data folder, the example's scenes.
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public static class TestGame
	{
		/// <summary>A new device (empty folders) unless a folder from an earlier start is given.</summary>
		public static string Start(string scene = Example.Scenes.First, string root = null)
		{
			Engine.Reset();
			Debug.Errors.Clear();
			Random.InitState(1);
			root = root ?? Path.Combine(Path.GetTempPath(), "runner-tests", Path.GetRandomFileName());
			Example.Device.Setup(root);
			Example.Scenes.Register();
			SceneManager.Boot(scene);
			return root;
		}

		public static T Find<T>(string path) where T : Component { return GameObject.Find(path).GetComponent<T>(); }

		/// <summary>Frames of dt until done, for at most the given seconds of game time.</summary>
		public static void Until(System.Func<bool> done, float dt = 1f / 30f, float seconds = 60f)
		{
			for (float t = 0; t < seconds && !done(); t += dt)
				Engine.Frame(dt);
			Assert.True(done());
		}
	}
}
