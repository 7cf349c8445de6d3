// Stand-in for the engine's content-pack cache (UnityEngine.Caching): each pack is kept by address and
// version as a file under <Application.persistentDataPath>/BundleCache/<escaped address>/<version>,
// so a second start remembers it; CleanCache empties the folder.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Caching
	{
		/// <summary>The cache is a folder, usable at once.</summary>
		public static bool ready { get { return true; } }

		public static bool IsVersionCached(string url, int version)
		{
			return File.Exists(PathOf(url, (uint)version));
		}

		/// <summary>Deletes every cached pack; false if the folder could not be removed.</summary>
		public static bool CleanCache()
		{
			try
			{
				if (Directory.Exists(Folder))
					Directory.Delete(Folder, true);
				return true;
			}
			catch (IOException)
			{
				return false;
			}
		}

		static string Folder { get { return Path.Combine(Application.persistentDataPath, "BundleCache"); } }

		static string PathOf(string url, uint version)
		{
			return Path.Combine(Folder, Uri.EscapeDataString(url), version.ToString());
		}

		internal static byte[] Load(string url, uint version)
		{
			return File.ReadAllBytes(PathOf(url, version));
		}

		internal static void Store(string url, uint version, byte[] bytes)
		{
			string file = PathOf(url, version);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllBytes(file, bytes);
		}
	}
}
