// Stand-in for Firebase Authentication (Firebase.Auth): email and password accounts.
// Accounts are kept in memory and in the file accounts.txt in FirebaseStorage.LocalRoot (one
// account a line: address, password, user id, tab-separated), so a second start knows them;
// the file is read again when LocalRoot changes. Addresses compare without case, as the service
// does. Calls finish at once and return completed or faulted Tasks; a failure carries a
// FirebaseException whose ErrorCode is the int of an AuthError. Sign-in and sign-out raise
// StateChanged on the caller's thread before the call returns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Firebase.Storage;

namespace Firebase.Auth
{
	public enum AuthError
	{
		None,
		EmailAlreadyInUse,
		WrongPassword,
		UserNotFound,
	}

	public class FirebaseUser
	{
		public string UserId { get; }
		public string DisplayName { get; }
		public Uri PhotoUrl { get; }

		internal FirebaseUser(string userId)
		{
			UserId = userId;
		}
	}

	public class FirebaseAuth
	{
		class Account
		{
			public string Password;
			public string UserId;
		}

		readonly object gate = new object();
		Dictionary<string, Account> accounts;
		string loadedFrom;

		public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();

		public event EventHandler StateChanged;

		public FirebaseUser CurrentUser { get; private set; }

		public Task<FirebaseUser> CreateUserWithEmailAndPasswordAsync(string email, string password)
		{
			Account account;
			lock (gate)
			{
				Load();
				if (accounts.ContainsKey(email))
					return Fail(AuthError.EmailAlreadyInUse, "The address " + email + " is already used by another account.");
				account = new Account { Password = password, UserId = Guid.NewGuid().ToString("N") };
				accounts[email] = account;
				File.AppendAllText(AccountsFile(), email + "\t" + password + "\t" + account.UserId + "\n");
			}
			return SignInAs(account);
		}

		public Task<FirebaseUser> SignInWithEmailAndPasswordAsync(string email, string password)
		{
			Account account;
			lock (gate)
			{
				Load();
				if (!accounts.TryGetValue(email, out account))
					return Fail(AuthError.UserNotFound, "There is no account with the address " + email + ".");
				if (account.Password != password)
					return Fail(AuthError.WrongPassword, "The password is wrong.");
			}
			return SignInAs(account);
		}

		public void SignOut()
		{
			if (CurrentUser == null)
				return;
			CurrentUser = null;
			StateChanged?.Invoke(this, EventArgs.Empty);
		}

		Task<FirebaseUser> SignInAs(Account account)
		{
			if (CurrentUser == null || CurrentUser.UserId != account.UserId)
			{
				CurrentUser = new FirebaseUser(account.UserId);
				StateChanged?.Invoke(this, EventArgs.Empty);
			}
			return Task.FromResult(CurrentUser);
		}

		static Task<FirebaseUser> Fail(AuthError error, string message)
		{
			return Task.FromException<FirebaseUser>(new FirebaseException((int)error, message));
		}

		static string AccountsFile()
		{
			return Path.Combine(FirebaseStorage.LocalRoot, "accounts.txt");
		}

		/// <summary>Reads the accounts file the first time, and again when LocalRoot has changed.</summary>
		void Load()
		{
			string file = AccountsFile();
			if (file == loadedFrom)
				return;
			accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			if (File.Exists(file))
			{
				foreach (string line in File.ReadAllLines(file))
				{
					string[] fields = line.Split('\t');
					if (fields.Length == 3)
						accounts[fields[0]] = new Account { Password = fields[1], UserId = fields[2] };
				}
			}
			loadedFrom = file;
		}
	}
}
