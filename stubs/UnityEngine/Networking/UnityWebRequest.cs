// Stand-in for the engine's web request (UnityEngine.Networking.UnityWebRequest and its async
// operation) against a local content server: never the network. An https:// address is served
// from the file at <LocalServerRoot>/<path after the host>; a file:// address from that file (as
// the storage stand-in's download URLs are). The body arrives BytesPerFrame bytes per
// frame after the frame it was sent in, and a request ends one frame after sending at the
// earliest. With Application.internetReachability NotReachable a request fails with a network
// error; a missing file answers HTTP 404. GetAssetBundle keeps each downloaded pack in Caching and
// loads a cached (address, version) from there without the network.
using System;
using System.IO;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		static string localServerRoot;

		/// <summary>The folder the content server serves; unset, "server" beside
		/// Application.persistentDataPath (persistentDataPath/../server), worked out on each use.</summary>
		public static string LocalServerRoot
		{
			get { return localServerRoot ?? Path.GetFullPath(Path.Combine(Application.persistentDataPath, "..", "server")); }
			set { localServerRoot = value; }
		}

		/// <summary>How many bytes of a body arrive per frame.</summary>
		public static int BytesPerFrame = 16 * 1024;

		readonly string url;
		readonly bool bundle;
		readonly uint version;
		int sentFrame = -1;
		bool fromCache;
		byte[] body;
		long received;
		bool done;
		string failure;
		bool networkFailure;
		UnityWebRequestAsyncOperation operation;

		UnityWebRequest(string url, bool bundle, uint version)
		{
			this.url = url;
			this.bundle = bundle;
			this.version = version;
			downloadHandler = bundle ? new DownloadHandlerAssetBundle() : new DownloadHandler();
		}

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest(uri, false, 0);
		}

		/// <summary>The crc is not checked (the game passes 0, which asks for no check).</summary>
		public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc)
		{
			return new UnityWebRequest(uri, true, version);
		}

		public DownloadHandler downloadHandler { get; }

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (sentFrame >= 0)
				throw new InvalidOperationException("UnityWebRequest has already been sent; create a new one");
			sentFrame = Time.frameCount;
			if (bundle && Caching.IsVersionCached(url, (int)version))
			{
				fromCache = true;
				body = Caching.Load(url, version);
			}
			else if (Application.internetReachability == NetworkReachability.NotReachable)
				Fail("Cannot resolve destination host", true);
			else
			{
				string file = LocalFileOf(url);
				if (File.Exists(file))
					body = File.ReadAllBytes(file);
				else
				{
					Fail("HTTP/1.1 404 Not Found", false);
					body = new byte[0];
				}
			}
			operation = new UnityWebRequestAsyncOperation(this);
			return operation;
		}

		/// <summary>The older name of SendWebRequest.</summary>
		public AsyncOperation Send()
		{
			return SendWebRequest();
		}

		/// <summary>Lets go of the body; the request is not to be used after this.</summary>
		public void Dispose()
		{
			body = null;
		}

		public bool isDone { get { Advance(); return done; } }
		public bool isNetworkError { get { Advance(); return done && networkFailure; } }
		/// <summary>The older name of isNetworkError.</summary>
		public bool isError { get { return isNetworkError; } }
		public string error { get { Advance(); return done ? failure : null; } }
		public ulong downloadedBytes { get { Advance(); return (ulong)received; } }

		void Fail(string message, bool network)
		{
			failure = message;
			networkFailure = network;
		}

		/// <summary>Brings the request up to the current frame: bytes that have arrived, the end.</summary>
		void Advance()
		{
			if (sentFrame < 0 || done)
				return;
			long frames = Time.frameCount - sentFrame;
			if (frames < 1)
				return;
			if (failure == null && !fromCache)
			{
				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					Fail("Cannot connect to destination host", true);
				}
				else
				{
					received = Math.Min(body.Length, frames * BytesPerFrame);
					if (received < body.Length)
						return;
					if (bundle)
						Caching.Store(url, version, body);
				}
			}
			done = true;
			if (!networkFailure)
				downloadHandler.Complete(url, body, failure == null);
		}

		static string LocalFileOf(string address)
		{
			if (address.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				return new Uri(address).LocalPath;
			string[] parts = Uri.UnescapeDataString(new Uri(address).AbsolutePath).Split('/', StringSplitOptions.RemoveEmptyEntries);
			return Path.Combine(LocalServerRoot, Path.Combine(parts));
		}
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		readonly UnityWebRequest request;

		internal UnityWebRequestAsyncOperation(UnityWebRequest request)
		{
			this.request = request;
		}

		public override bool isDone { get { return request.isDone; } }
	}
}
