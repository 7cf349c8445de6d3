// Stand-in for the Firebase app core (Firebase.App): the default app and the SDK's base exception.
namespace Firebase
{
	public class FirebaseApp
	{
		public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();

		/// <summary>Kept as set by FirebaseEditorExtensions.SetEditorDatabaseUrl.</summary>
		internal string DatabaseUrl;
	}

	/// <summary>The error a failed Firebase task carries; ErrorCode is the service's code (for
	/// Auth, the int of an AuthError).</summary>
	public class FirebaseException : System.Exception
	{
		public int ErrorCode { get; }

		public FirebaseException(int errorCode, string message) : base(message)
		{
			ErrorCode = errorCode;
		}
	}
}
