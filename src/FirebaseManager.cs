/*
 * Handles account sign-in through Firebase Authentication and copies the local save file
 * master.dat to and from Firebase Storage, in a folder named after username. Start sets up storage
 * and auth once; it is guarded by ranStart, so LogInUser can also call it. Auth task continuations
 * only store a closure in authResult, and Update swaps that closure out atomically and runs it on
 * the frame loop after looking up Settings again. Upload and download run only on Android or iOS,
 * while signed in, and on Wi-Fi, or on carrier data when the CanUseCellularData pref is 1. A
 * successful download overwrites the local file and then has masterLoader load it.
 */
using Firebase;
using Firebase.Auth;
using Firebase.Unity.Editor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Firebase.Storage;

public class FirebaseManager : MonoBehaviour
{
    // Firebase storage
    private FirebaseStorage storage;
    /// <summary>
    /// Root of the storage bucket; each user's files sit under a child named after username.
    /// </summary>
    private StorageReference storage_ref;
    private StorageReference user_ref;

    // Firebase user
    private FirebaseAuth auth;

    /// <summary>
    /// The last user seen by AuthStateChanged, compared with auth.CurrentUser to detect sign-in and
    /// sign-out.
    /// </summary>
    private FirebaseUser user;

    // Professional objects
    private Settings settings;

    // Strings
    public string username;
    public string password;
    /// <summary>
    /// Download URL of the last successful upload, written from the upload task's continuation.
    /// </summary>
    public string masterURL;

    /// <summary>
    /// Set to true only by a successful register or log-in, and to false by SignOutUser; upload and
    /// download do nothing while it is false.
    /// </summary>
    public bool isSignedIn;

    private Uri photoUrl;

    /// <summary>
    /// Makes Start's setup run once, although both Unity and LogInUser call Start.
    /// </summary>
    private bool ranStart;
    private UnityWebRequest request;
    // An auth task's result, handed from its continuation (on the thread pool) to Update.
    private Action authResult;

    /// <summary>
    /// Gets the storage root and the auth instance and subscribes to auth changes. It then calls
    /// AuthStateChanged once directly, so a user who is already signed in is picked up without
    /// waiting for an event.
    /// </summary>
    public void Start()
    {
        if(!ranStart)
        {
            FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, "gs://YOUR_FIREBASE_STORAGE_BUCKET");

            storage = FirebaseStorage.DefaultInstance;
            storage_ref = storage.GetReferenceFromUrl("gs://YOUR_FIREBASE_STORAGE_BUCKET");

            auth = FirebaseAuth.DefaultInstance;
            auth.StateChanged += AuthStateChanged;
            AuthStateChanged(this, null);

            ranStart = true;
        }
    }

    /// <summary>
    /// Runs an auth result on the frame loop, with the Settings of the scene on screen.
    /// </summary>
    void Update()
    {
        // Exchange reads and clears authResult in one step, so a closure stored by another thread
        // between the read and the clear is neither lost nor run twice.
        Action result = System.Threading.Interlocked.Exchange(ref authResult, null);
        if (result != null)
        {
            // Settings is looked up again each time because the scene on screen may have changed
            // since the task began.
            settings = FindObjectOfType<Settings>();
            result();
        }
    }

    void AuthStateChanged(object sender, System.EventArgs eventArgs)
    {
        // Only a change of user does anything: a non-null new user counts as a sign-in and a null
        // one as a sign-out. For example, going from user A to null logs "Signed out" with A's id.
        // isSignedIn is not changed here.
        if (auth.CurrentUser != user)
        {
            bool signedIn = user != auth.CurrentUser && auth.CurrentUser != null;
            if (!signedIn && user != null)
            {
                Debug.Log("Signed out " + user.UserId);
            }
            user = auth.CurrentUser;
            if (signedIn)
            {
                Debug.Log("Signed in " + user.UserId);
                // username becomes the account's display name, or empty when it has none; it also
                // names the storage folder.
                username = user.DisplayName ?? "";
                photoUrl = user.PhotoUrl;
            }
        }
    }

    /// <summary>
    /// Starts an upload of persistentDataPath/master.dat to username/master.dat without waiting for
    /// it to finish. For example, on carrier data with the pref never set, GetInt returns 0 and
    /// nothing is sent.
    /// </summary>
    public void UploadMasterFile()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (isSignedIn)
            {
                bool wifiAccessible = Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork;
                bool carrierDataAccessible = Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;

                if ((PlayerPrefs.GetInt("CanUseCellularData") == 1 && carrierDataAccessible) || wifiAccessible)
                {
                    string uri = Application.persistentDataPath + "/master.dat";
                    StorageReference newfile_ref = storage_ref.Child(username + "/master.dat");

                    // Runs when the upload ends: success stores the download URL, and a failure or
                    // cancel is only logged.
                    newfile_ref.PutFileAsync(uri).ContinueWith((Task<StorageMetadata> task) =>
                    {
                        if (task.IsFaulted || task.IsCanceled)
                        {
                            Debug.Log(task.IsCanceled ? "Upload canceled." : task.Exception.ToString());
                            // Uh-oh, an error occurred!
                        }
                        else
                        {
                            // Metadata contains file metadata such as size, content-type, and download URL.
                            StorageMetadata metadata = task.Result;
                            masterURL = metadata.DownloadUrl.ToString();
                        }
                    });
                }
            }
        }
        
    }

    /// <summary>
    /// Same platform, sign-in and network checks as the upload; when all pass and the download
    /// succeeds, the local master.dat is replaced by the downloaded copy and handed to masterLoader.
    /// </summary>
    public IEnumerator DownloadMasterFile()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (isSignedIn)
            {
                bool wifiAccessible = Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork;
                bool carrierDataAccessible = Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;

                if ((PlayerPrefs.GetInt("CanUseCellularData") == 1 && carrierDataAccessible) || wifiAccessible)
                {
                    // user_ref is kept in the field and points at the signed-in user's folder.
                    user_ref = storage_ref.Child(username);
                    StorageReference master_ref = user_ref.Child("master.dat");
                    // The storage path is no web address; the service gives the file's download URL.
                    Task<Uri> urlTask = master_ref.GetDownloadUrlAsync();
                    yield return new WaitUntil(() => urlTask.IsCompleted);
                    if (urlTask.IsFaulted || urlTask.IsCanceled)
                        yield break;
                    string uri = urlTask.Result.ToString();

                    request = UnityWebRequest.Get(uri);
                    yield return request.SendWebRequest();

                    bool failed = request.error != null;
                    // The bytes are read before Dispose, which releases the download handler that
                    // holds them.
                    byte[] rawBytes = request.downloadHandler.data;
                    request.Dispose();
                    // A failed download (no network, an error page) leaves the local save as it is.
                    if (failed)
                        yield break;

                    // The downloaded copy overwrites the local save before the loader reads it.
                    File.WriteAllBytes(Application.persistentDataPath + "/master.dat", rawBytes);

                    GameManager.Master.masterLoader.LoadMasterFile(SceneManager.GetActiveScene(), LoadSceneMode.Single);
                }
            }
        }
        
    }

    /// <summary>
    /// Creates an account whose email is the username plus a fixed domain suffix, and hands the
    /// result to Update through authResult. Failures are logged first; then each Firebase error
    /// shows feedback, code 2 for an address already in use and otherwise code 1 with the error
    /// name. Other exception types show nothing. Success records the credentials, sets isSignedIn
    /// and tells Settings.
    /// </summary>
    public void RegisterNewUser(string attemptedUsername, string attemptedPassword)
    {
        auth.CreateUserWithEmailAndPasswordAsync(attemptedUsername + "@accounts.example", attemptedPassword).ContinueWith(task => authResult = () =>
        {
            LogTaskCompletion(task, "User Creation");

            if (task.IsCanceled)
            {
                // Do nothing lmao
            }
            else if (task.IsFaulted)
            {
                foreach (Exception exception in task.Exception.Flatten().InnerExceptions)
                {
                    string authErrorCode = "";
                    Firebase.FirebaseException firebaseEx = exception as Firebase.FirebaseException;
                    if (firebaseEx != null)
                    {
                        // For example, a weak-password failure gives "AuthError.WeakPassword: ".
                        authErrorCode = String.Format("AuthError.{0}: ", ((AuthError)firebaseEx.ErrorCode).ToString());

                        AuthError errorCode = (AuthError)firebaseEx.ErrorCode;

                        // An already-used address gets its own feedback; other errors show their name.
                        if (errorCode == AuthError.EmailAlreadyInUse)
                        {
                            settings.AccountManagementFeedback(2);
                        }
                        else
                            settings.AccountManagementFeedback(authErrorCode, 1);
                    }

                }

            }
            else if (task.IsCompleted)
            {
                // Reaching this branch means the task was neither canceled nor faulted, so
                // task.Result holds the new user.
                isSignedIn = true;

                username = attemptedUsername;
                password = attemptedPassword;

                FindObjectOfType<Settings>().NewAccountCreationSuccessful();

                FirebaseUser newUser = task.Result;
                Debug.LogFormat("Firebase user created successfully: {0} ({1})", newUser.DisplayName, newUser.UserId);
            }
        });
    }

    /// <summary>
    /// Signs in with the same username-to-email mapping and the same hand-off through authResult as
    /// RegisterNewUser. Every Firebase failure shows feedback code 1 with the error name. Success
    /// records the credentials, sets isSignedIn and passes save on to
    /// Settings.LogInAttemptSuccessful.
    /// </summary>
    public void LogInUser(string attemptedUsername, string attemptedPassword, bool save)
    {
        // Ensures auth exists even if this runs before Unity called Start.
        Start();

        auth.SignInWithEmailAndPasswordAsync(attemptedUsername + "@accounts.example", attemptedPassword).ContinueWith(task => authResult = () =>
        {
            if (task.IsCanceled)
            {
                // Do nothing lmao
            }
            else if (task.IsFaulted)
            {
                foreach (Exception exception in task.Exception.Flatten().InnerExceptions)
                {
                    string authErrorCode = "";
                    Firebase.FirebaseException firebaseEx = exception as Firebase.FirebaseException;
                    if (firebaseEx != null)
                    {
                        authErrorCode = String.Format("AuthError.{0}: ", ((AuthError)firebaseEx.ErrorCode).ToString());

                        settings.AccountManagementFeedback(authErrorCode, 1);
                    }

                }
            }
            else if (task.IsCompleted)
            {
                isSignedIn = true;

                username = attemptedUsername;
                password = attemptedPassword;

                FindObjectOfType<Settings>().LogInAttemptSuccessful(save);

                FirebaseUser newUser = task.Result;
                Debug.LogFormat("User signed in successfully: {0} ({1})", newUser.DisplayName, newUser.UserId);
            }
        });
    }

    /// <summary>
    /// Signs out of Firebase and clears the stored credentials and isSignedIn, which blocks later
    /// uploads and downloads, then raises the save flag.
    /// </summary>
    public void SignOutUser()
    {
        auth.SignOut();

        username = "";
        password = "";
        isSignedIn = false;

        GameManager.Master.saveGame = true;
    }

    /// <summary>
    /// Logs how a task ended and returns true only when it finished successfully. For a fault it
    /// logs every inner exception, flattened out of nested aggregates, and prefixes each one with
    /// its AuthError name when it is a FirebaseException.
    /// </summary>
    bool LogTaskCompletion(Task task, string operation)
    {
        bool complete = false;
        if (task.IsCanceled)
        {
            Debug.Log(operation + " canceled.");
        }
        else if (task.IsFaulted)
        {
            Debug.Log(operation + " encounted an error.");
            foreach (Exception exception in task.Exception.Flatten().InnerExceptions)
            {
                string authErrorCode = "";
                Firebase.FirebaseException firebaseEx = exception as Firebase.FirebaseException;
                if (firebaseEx != null)
                {
                    authErrorCode = String.Format("AuthError.{0}: ", ((AuthError)firebaseEx.ErrorCode).ToString());
                }
                Debug.Log(authErrorCode + exception.ToString());
            }
        }
        else if (task.IsCompleted)
        {
            Debug.Log(operation + " completed");
            complete = true;
        }
        return complete;
    }

    void CheckIfUserExists(string name)
    {

    }
}
