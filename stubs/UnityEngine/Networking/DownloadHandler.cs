// Stand-in for the engine's download handlers (UnityEngine.Networking.DownloadHandler and
// DownloadHandlerAssetBundle): what a finished UnityWebRequest received.

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		byte[] bytes;

		internal DownloadHandler()
		{
		}

		/// <summary>The body received; null until the request ends, and after a network error.</summary>
		public byte[] data { get { return bytes; } }

		internal virtual void Complete(string url, byte[] body, bool succeeded)
		{
			bytes = body;
		}
	}

	public class DownloadHandlerAssetBundle : DownloadHandler
	{
		internal DownloadHandlerAssetBundle()
		{
		}

		/// <summary>The pack loaded from a successful request; null otherwise.</summary>
		public AssetBundle assetBundle { get; private set; }

		internal override void Complete(string url, byte[] body, bool succeeded)
		{
			base.Complete(url, body, succeeded);
			if (succeeded)
				assetBundle = new AssetBundle(url, body);
		}

		public static AssetBundle GetContent(UnityWebRequest www)
		{
			DownloadHandlerAssetBundle handler = www.downloadHandler as DownloadHandlerAssetBundle;
			if (handler == null)
				throw new System.ArgumentException("The request was not made by UnityWebRequest.GetAssetBundle");
			return www.isDone ? handler.assetBundle : null;
		}
	}
}
