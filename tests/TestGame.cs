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
	}
}
