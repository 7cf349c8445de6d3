// Stand-in for the engine's older download class (UnityEngine.WWW), only LoadFromCacheOrDownload:
// it runs a UnityWebRequest.GetAssetBundle, so it is served, cached and paced the same way.
using System;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly UnityWebRequest request;

		WWW(UnityWebRequest request)
		{
			this.request = request;
			request.SendWebRequest();
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(UnityWebRequest.GetAssetBundle(url, (uint)version, 0));
		}

		public override bool keepWaiting { get { return !request.isDone; } }

		/// <summary>Null while running and after success.</summary>
		public string error { get { return request.error; } }

		public AssetBundle assetBundle { get { return DownloadHandlerAssetBundle.GetContent(request); } }

		/// <summary>Nothing is held open: the files are read whole when the request is sent.</summary>
		public void Dispose()
		{
		}
	}
}
