// Stand-in for the engine's TextAsset: a text file brought into the project; ToString gives its text.
namespace UnityEngine
{
	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
		public override string ToString() { return text; }
	}
}
