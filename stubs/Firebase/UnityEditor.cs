// Stand-in for the Firebase Unity editor extensions (Firebase.Unity.Editor): the database address
// an app uses while running in the editor. Nothing here talks to a database; the address is kept.
namespace Firebase.Unity.Editor
{
	public static class FirebaseEditorExtensions
	{
		public static void SetEditorDatabaseUrl(this FirebaseApp app, string databaseUrl)
		{
			app.DatabaseUrl = databaseUrl;
		}
	}
}
