// Stand-in for the engine's content pack (UnityEngine.AssetBundle): a loaded pack named after the
// last part of its address, holding the pack file's bytes.
namespace UnityEngine
{
	public class AssetBundle : Object
	{
		internal readonly byte[] bytes;

		internal AssetBundle(string url, byte[] bytes)
		{
			string path = url.Split('?')[0].TrimEnd('/');
			name = path.Substring(path.LastIndexOf('/') + 1);
			this.bytes = bytes;
		}
	}
}
