// Stand-in for Firebase Cloud Storage (Firebase.Storage). Files are kept in a local folder:
// gs://<bucket>/<path> lives at <FirebaseStorage.LocalRoot>/<bucket>/<path>.
// LocalRoot is a setting for the host; unset, it is the folder "cloud" beside
// Application.persistentDataPath (persistentDataPath/../cloud), worked out on each use.
// A stored file's download URL is its file:// address, which UnityWebRequest reads.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Firebase.Storage
{
	public class FirebaseStorage
	{
		static string localRoot;

		public static FirebaseStorage DefaultInstance { get; } = new FirebaseStorage();

		/// <summary>The folder that holds every bucket (and the Auth stand-in's accounts file).</summary>
		public static string LocalRoot
		{
			get { return localRoot ?? Path.GetFullPath(Path.Combine(UnityEngine.Application.persistentDataPath, "..", "cloud")); }
			set { localRoot = value; }
		}

		/// <summary>The local file that holds gs://bucket/path.</summary>
		public static string LocalPathOf(string gsUrl)
		{
			const string scheme = "gs://";
			if (gsUrl == null || !gsUrl.StartsWith(scheme, StringComparison.OrdinalIgnoreCase))
				throw new ArgumentException("Not a gs:// address: " + gsUrl, nameof(gsUrl));
			string[] parts = gsUrl.Substring(scheme.Length).Split('/', StringSplitOptions.RemoveEmptyEntries);
			return Path.Combine(LocalRoot, Path.Combine(parts));
		}

		public StorageReference GetReferenceFromUrl(string url)
		{
			LocalPathOf(url);
			return new StorageReference(url.TrimEnd('/'));
		}
	}

	public class StorageReference
	{
		readonly string url;

		internal StorageReference(string url)
		{
			this.url = url;
		}

		/// <summary>The reference at a path below this one ("a/b" goes two levels down).</summary>
		public StorageReference Child(string pathString)
		{
			return new StorageReference(url + "/" + pathString.Trim('/'));
		}

		/// <summary>Copies the local file into the store; the task fails if it cannot be read.</summary>
		public Task<StorageMetadata> PutFileAsync(string filePath)
		{
			try
			{
				string target = FirebaseStorage.LocalPathOf(url);
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(filePath, target, true);
				return Task.FromResult(new StorageMetadata(new Uri(target)));
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
			{
				return Task.FromException<StorageMetadata>(new FirebaseException(-1, "Upload of " + filePath + " to " + url + " failed: " + e.Message));
			}
		}

		/// <summary>Where the stored file can be fetched (a file:// address of the local store); the task
		/// fails when nothing is stored here.</summary>
		public Task<Uri> GetDownloadUrlAsync()
		{
			string target = FirebaseStorage.LocalPathOf(url);
			if (!File.Exists(target))
				return Task.FromException<Uri>(new FirebaseException(-13010, "Object does not exist at location " + url));
			return Task.FromResult(new Uri(target));
		}
	}

	public class StorageMetadata
	{
		/// <summary>Where the stored copy can be fetched: here a file:// address of the local store.</summary>
		public Uri DownloadUrl { get; }

		internal StorageMetadata(Uri downloadUrl)
		{
			DownloadUrl = downloadUrl;
		}
	}
}
