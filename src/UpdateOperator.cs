/*
 * Checks the local install against a server file list on a worker thread, updates the patcher's
 * own files and executable directly, and hands any game-file update to the external patcher
 * executable. Start applies platform settings and optional config overrides, caches Unity values,
 * derives the patcher and root paths, and then starts CheckForUpdates on a new thread. That thread
 * downloads the list, compares MD5 hashes entry by entry, and fetches launcher files through a
 * blocking wrapper around WebClient's async download. Status text, debug text and the upToDate and
 * restart flags are written as plain fields; Update copies them to the UI and acts on them each
 * frame. A checksum of the last fully handled file list is stored, so an unchanged list skips the
 * scan on the next run.
 */
#pragma warning disable
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Security.Cryptography;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Diagnostics;
using UnityEngine.UI;
using System.Threading;
using System;
using System.ComponentModel;
using Application = UnityEngine.Application;
using Debug = UnityEngine.Debug;
using Ping = System.Net.NetworkInformation.Ping;

#pragma warning restore
public class UpdateOperator : MonoBehaviour
{
    #region Editor Variables
    public bool checkForUpdates = true;
	/// <summary>
	/// Holds only a relative name until Start, which joins it to the process's current directory
	/// and converts backslashes to forward slashes.
	/// </summary>
	private string serverVersionFile = "fileList.txt";
	[HideInInspector]
	[Tooltip("Full URL for the dead.json for this platform build")]
	public string serverDeadVersionListURL = "";
	public bool allowExternalConfigFile = true;
	public string externalConfigFileName = "pconfig.txt";
	private string appVersion = "";
	public string nextSceneAfterUpdate = "";
	[HideInInspector]
	public string tempFolder = "";
	/// <summary>
	/// Cleared only when a WebException stops CheckFiles, so the finally block keeps any downloaded
	/// temp files for a retry. A new component instance starts with true again.
	/// </summary>
	private bool deleteTempFolderOnUpdateEnd = true;
    /// <summary>
    /// Seconds without download progress before DetectConnectionLostDuringUpdate cancels the
    /// transfer. DownloadFileWC and every progress event reset downloadTimeOutTimer to this value.
    /// </summary>
    public float downloadTimeOutTime = 5.0f;
    /// <summary>
    /// Counts down in Update only while downloadWebClient is busy. DownloadFileWC overwrites the
    /// initial value before any countdown can start.
    /// </summary>
    private float downloadTimeOutTimer = 999f;
	private string temporaryCachePath;
	/// <summary>
	/// Base for every relative path in the file list, for the checksum file and for the patcher
	/// path. SetRootDirectory sets it during Start, before the worker thread begins.
	/// </summary>
	private string rootDirectory = "";

	[HideInInspector]
	public string serverFileListURL = "";
    [Tooltip("Full application name for your Game including the .exe i.e. Game.exe")]
	[HideInInspector]
	public string gameFullExe = "";
    [Tooltip("Full relative path to the patcher.exe.  Should be example PatcherFolder/Patcher.exe if on Unity 2017+, otherwise just Patcher.exe")]
	[HideInInspector]
	public string patcherFullExe = "";
    /// <summary>
    /// patcherFullExe with its extension removed; for example, PatcherFolder/Patcher.exe gives
    /// PatcherFolder/Patcher. GetPatcherFolderAndExeNames splits this value into the two fields
    /// below.
    /// </summary>
    private string patcherNoExe = "";
	private string patcherNameNoExe = "";
	private string patcherFolderName = "";

	public UpdateOperatorSettings windowsUpdateOperatorSettings;
	public UpdateOperatorSettings macUpdateOperatorSettings;

	public bool stopUpdateIfGameUpdateDetected;
	public float spinnerRotationSpeed = 30f;

	/// <summary>
	/// Overwrite writes downloads straight into rootDirectory. TempFolderAndMove writes them under
	/// the temporary cache folder and copies them into place once every launcher file has been
	/// fetched.
	/// </summary>
	public enum FileDownloadMode {Overwrite, TempFolderAndMove};
	public FileDownloadMode fileDownloadMode;

	public enum OperatingSystem {Windows, Mac, Linux};

	/// <summary>
	/// Base URL for every file download, taken from serverFileListURL with the list's file name
	/// removed.
	/// </summary>
	private string serverDirectory = "";
	private const string TEMPORARY_DOWNLOAD_FOLDER = "UpdateDownloads";
	private string launcher = "";
	private string launcherMD5 = "";
	/// <summary>
	/// Set when any entry that is not a patcher file is missing or has a different hash. Game files
	/// are never downloaded here; the patcher is requested instead.
	/// </summary>
	private bool gameNeedsToUpdate;
	private string currentStatusMessage = "Downloading file list...";
	private enum WebClientDownloadErrorCode { OK, TimedOut };
	private WebClientDownloadErrorCode downloadError;
	/// <summary>
	/// updatingLauncher marks the patcher executable for download, and updatingLauncherFiles marks
	/// the entries in missingLauncherFiles. Each flag is cleared once its downloads finish.
	/// </summary>
	private bool updatingLauncher;
	private bool updatingLauncherFiles;

    /// <summary>
    /// Counts consecutive hash mismatches for the file currently being fetched. It is reset to zero
    /// when that file's verification ends.
    /// </summary>
    private int downloadFailures;
    private const int DOWNLOAD_FAILURE_LIMIT = 3;

	private int TotalFilesCount = 0;
	private int FileCount = 0;
	private string CurrentFileName = "";
	private WebClient downloadWebClient;
	/// <summary>
	/// Written by the worker thread and read by Update, which loads the next scene once and then
	/// resets the flag.
	/// </summary>
	private bool upToDate = false;
	/// <summary>
	/// needsToCloseAndOpenLauncher blocks the scene change for the rest of the run.
	/// needsRestartModalShown is a one-shot request that Update turns into a single modal.
	/// </summary>
	private bool needsToCloseAndOpenLauncher = false;
	private bool needsRestartModalShown = false;
	/// <summary>
	/// Maps a relative path to its expected MD5 for each launcher file to fetch. Add throws on a
	/// repeated path, and CheckFiles reports that as a generic failure.
	/// </summary>
	private Dictionary<string, string> missingLauncherFiles = new Dictionary<string, string>();
    [HideInInspector]
    public OperatingSystem buildOperatingSystem;

    public bool showDebugText = false;
    public RectTransform ActivitySpinner;
    public Text debugText;
    public ScrollRect debugScrollRect;

    public TMPro.TextMeshProUGUI updateStatusText;

	/// <summary>
	/// Starts true, so AllowedToUpdate passes unless CheckInternetUnity has already run and failed.
	/// </summary>
	private bool hasInternetConnection = true;
	/// <summary>
	/// Appended by AddMessage from either thread and copied into debugText by Update.
	/// </summary>
	private string debugTextValue = "";

	/// <summary>
	/// Kept so OnDestroy can abort a check that is still running.
	/// </summary>
	private System.Threading.Thread updatingThread = null;

	// Use this for initialization
	void Start()
	{
		// The platform's settings object receives this component before any URL or executable
		// field is read.
		SetPlatformSpecificUpdateSettings();
		// Runs after the platform settings so a config file value overrides them, and before
		// AllowedToUpdate, which needs serverFileListURL.
		CheckExternalDebugConfigData();

        serverVersionFile = Path.Combine(Environment.CurrentDirectory, serverVersionFile).Replace("\\", "/");

        if (AllowedToUpdate())
		{
			// Application properties are read here on the main thread because the worker thread
			// needs temporaryCachePath and the version later.
			CacheFieldsFromUnityMainThread();
            // The order matters. The inferred OS feeds GetExecutableFilePathsForMac and
            // SetRootDirectory, and the extension-free path from GetPatcherFilePathWithNoExtension
            // feeds GetPatcherFolderAndExeNames.
            SelectBuildOperatingSystem();
            GetPatcherFilePathWithNoExtension();
			GetPatcherFolderAndExeNames();
			GetExecutableFilePathsForMac();
			SetRootDirectory();

            StartUpdateInNewThread();
		}
		else
		{
			// With updates off, no connection, or a missing URL or executable name, the next scene
			// loads at once and no thread starts.
			GoToPostUpdateScene();
		}

		SetDebugTextVisibility();
	}

	/// <summary>
	/// Must be called from the Unity Main Thread
	/// </summary>
	private void CacheFieldsFromUnityMainThread()
	{
        temporaryCachePath = Application.temporaryCachePath;
        appVersion = Application.version;
	}

	private void SetDebugTextVisibility()
	{
		// The scroll view is shown by scaling it to one and hidden by scaling it to zero. It is
		// shown only when debug text is enabled and both UI references are assigned.
		if (showDebugText && debugText && debugScrollRect)
		{
			debugScrollRect.transform.localScale = Vector3.one;
			return;
		}

		if (debugScrollRect)
		{
			debugScrollRect.transform.localScale = Vector3.zero;
		}
	}

	//you should use this to call CheckForUpdates.
	private void StartUpdateInNewThread()
	{
		// CheckForUpdates blocks on network and disk I/O, so it runs off the main thread while
		// Update polls the fields it writes.
		ThreadStart updatesThreadStart = () => CheckForUpdates();
		updatingThread = new Thread(updatesThreadStart);
		updatingThread.Start();
	}

	private bool AllowedToUpdate()
	{
		// Every condition must hold: the update switch is on, the connection flag is set, the list
		// URL and both executable names are non-empty, and the process string is not the editor's.
		return checkForUpdates &&
			hasInternetConnection &&  //internet connection - do not attempt to update if no connection
			serverFileListURL != "" &&
			gameFullExe != "" &&
			patcherFullExe != "" &&
			System.Diagnostics.Process.GetCurrentProcess().ToString() != "System.Diagnostics.Process (Unity)";                               //Avoids attempting to update while playing in the editor.
	}

	private void GetPatcherFolderAndExeNames()
	{
		// Only the first two segments are used: PatcherFolder/Patcher gives folder PatcherFolder
		// and name Patcher. A path with no slash leaves the folder empty.
		if (patcherNoExe.Contains("/"))
		{
            string[] patcherSplit = patcherNoExe.Split('/');
			patcherFolderName = patcherSplit[0];
			patcherNameNoExe = patcherSplit[1];
		}
		else
		{
			patcherNameNoExe = patcherNoExe;
		}
	}

	private bool IsPatcherFile(string pathFromFileList)
	{
		// With a patcher folder, an entry counts as a patcher file when its first path segment is
		// exactly that folder; for example, PatcherFolder/Data/x.dll matches.
		if (patcherFolderName != "")
		{
			string[] root = pathFromFileList.Split(new[] { '/' }, 2);
			return root.Length > 0 && root[0] == patcherFolderName;
		}

		// Without a folder, any entry whose path contains the patcher path or name as a substring
		// counts as a patcher file.
		return (pathFromFileList.Contains(patcherNoExe) || pathFromFileList.Contains(patcherNameNoExe));
	}

	private void GetPatcherFilePathWithNoExtension()
	{
        patcherFullExe = patcherFullExe.Replace("\\", "/");

        // The first extension found decides, and Replace strips every occurrence of it. Anything
        // that is neither .exe nor .x86 has .app removed.
        if (patcherFullExe.Contains(".exe"))
        {
            patcherNoExe = patcherFullExe.Replace(".exe", "");
        }
        else if (patcherFullExe.Contains(".x86"))
        {
            patcherNoExe = patcherFullExe.Replace(".x86", "");
        }
        else
        {
            patcherNoExe = patcherFullExe.Replace(".app", "");
        }
	}

	private void SelectBuildOperatingSystem()
	{
        // The OS is inferred from the patcher file extension, not from the running platform: .exe
        // means Windows, .x86 means Linux, and anything else means Mac.
        patcherFullExe = patcherFullExe.Replace("\\", "/");

        if (patcherFullExe.Contains(".exe"))
        {
            buildOperatingSystem = OperatingSystem.Windows;
        }
        else if (patcherFullExe.Contains(".x86"))
        {
            buildOperatingSystem = OperatingSystem.Linux;
        }
        else
        {
            buildOperatingSystem = OperatingSystem.Mac;
        }
    }

	private void SetRootDirectory()
	{
		// On Windows and Linux, if gameFullExe is not found in the current directory, its parent
		// is used as the root; for example, running from Install/Sub without Sub/Game.exe gives
		// Install.
		if (buildOperatingSystem == OperatingSystem.Mac)
		{
			rootDirectory = Environment.CurrentDirectory;
		}
		else if (File.Exists(gameFullExe))
		{
			rootDirectory = Environment.CurrentDirectory;
		}
		else
		{
			rootDirectory = Directory.GetParent(Directory.GetCurrentDirectory()).ToString();
		}
	}

	private void CheckExternalDebugConfigData()
	{
		bool requestedExternalConfigFile = false;
		// The config file is read only when this exact command-line flag is present and
		// allowExternalConfigFile is also true.
		foreach (string args in Environment.GetCommandLineArgs())
		{
			if (args == "--enable-external-config")
			{
				requestedExternalConfigFile = true;
				break;
			}
		}

		if (!requestedExternalConfigFile)
		{
			return;
		}

		if (allowExternalConfigFile)
		{
			string configPath = Path.Combine(Environment.CurrentDirectory, externalConfigFileName);
			if (File.Exists(configPath))
			{
				foreach (string line in File.ReadAllLines(configPath))
				{
					// Blank lines and lines beginning with # are ignored.
					if (!string.IsNullOrWhiteSpace(line) && line != string.Empty && !line.StartsWith("#", StringComparison.InvariantCultureIgnoreCase))
					{
						// The line splits at the first := only, so a value may contain := itself.
						// A line with an empty side, such as :=x, leaves one piece and is skipped.
						string[] split = line.Split(new [] { ":=" }, 2, StringSplitOptions.RemoveEmptyEntries);
						if (split.Length == 2)
						{
							string key = split[0].Trim();
							string value = split[1].Trim();

							// Only fileListURL and deadVersionListURL are recognised; other keys
							// are ignored, and a later line overrides an earlier one.
							switch(key)
							{
								case "fileListURL":
									serverFileListURL = value;
									break;

								case "deadVersionListURL":
									serverDeadVersionListURL = value;
									break;
							}
						}
					}
				}
			}
		}
	}

	private void SetPlatformSpecificUpdateSettings()
	{
		// Every player other than macOS, including Linux and the editor, uses the Windows
		// settings.
		if (Application.platform == RuntimePlatform.OSXPlayer)
		{
			macUpdateOperatorSettings.updateOperatorSettings(this);
		}
		else
		{
			windowsUpdateOperatorSettings.updateOperatorSettings(this);
		}
	}

	public bool CheckInternetConnection()
	{
		try
		{
			// Sends one 32-byte ping with a one-second timeout. Any non-success status or any
			// exception gives false.
			Ping myPing = new Ping();
			String host = "google.com";
			byte[] buffer = new byte[32];
			int timeout = 1000;
			PingOptions pingOptions = new PingOptions();
			PingReply reply = myPing.Send(host, timeout, buffer, pingOptions);

			if (reply.Status == IPStatus.Success)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		catch
		{
			return false;
		}
	}

	public IEnumerator CheckInternetUnity()
	{
		// Coroutine that sets hasInternetConnection from whether the request finished without an
		// error string.
		WWW www = new WWW("http://www.google.com");
		yield return www;

		if (string.IsNullOrEmpty(www.error))
		{
			hasInternetConnection = true;
		}
		else
		{
			hasInternetConnection = false;
		}
	}

	// Update is called once per frame
	void Update()
	{
		// Runs every frame so the download timeout counts down on the main thread while the worker
		// thread waits.
		DetectConnectionLostDuringUpdate();

		if (ActivitySpinner)
        {
            if (ActivitySpinner.gameObject.activeSelf) {
                // Rotates the spinner about Z at spinnerRotationSpeed degrees per second; at 30
                // and 60 fps that is 0.5 degrees per frame.
                Vector3 rotationAdjust = new Vector3(0, 0, spinnerRotationSpeed) * Time.deltaTime;
                ActivitySpinner.transform.rotation *= Quaternion.Euler(rotationAdjust);
            }

            // Because it is nested inside the spinner check, debug text reaches the UI only when
            // ActivitySpinner is assigned.
            if (showDebugText && debugText)
            {
            	debugText.text = debugTextValue;
            }
        }

		// upToDate is reset before the load so the scene change happens once. A pending patcher
		// request suppresses it.
		if (upToDate && !needsToCloseAndOpenLauncher)
		{
			upToDate = false;
			GoToPostUpdateScene();
        }

		// The worker thread only sets currentStatusMessage, and the label is updated here on the
		// main thread.
		updateStatusText.text = currentStatusMessage;

		// The flag is cleared after opening so the modal is not rebuilt every frame.
		if (needsToCloseAndOpenLauncher && needsRestartModalShown)
		{
			OpenRestartModalWindow();
			needsRestartModalShown = false;
		}
	}

	public void LateUpdate()
	{
		// Runs every callback queued so far this frame on the main thread, skipping null entries.
		while (GlobalPopupMessageQueue.messageQueue.Count > 0)
		{
			var callback = GlobalPopupMessageQueue.messageQueue.Dequeue();
			callback?.Invoke();
		}
	}

	private void OnDestroy()
	{
		// Aborts a check still in progress when this object is destroyed, for example on scene
		// change or quit.
		if (updatingThread != null && updatingThread.IsAlive)
		{
			updatingThread.Abort();
			AddMessage("[Game Exit] Aborted Patching Thread!");
		}
	}

	private void DetectConnectionLostDuringUpdate()
	{
		// The timer runs only while a download is active. On expiry the client is cancelled,
		// TimedOut is recorded, and the reference is dropped so the check stops; with a value of
		// 5, five seconds without progress cancels the download.
		if (downloadWebClient != null)
		{
            if (downloadWebClient.IsBusy)
            {
				downloadTimeOutTimer -= Time.unscaledDeltaTime;
				if (downloadTimeOutTimer <= 0f)
				{
					downloadWebClient.CancelAsync();
					downloadError = WebClientDownloadErrorCode.TimedOut;
		            downloadWebClient = null;
				}
            }
		}
	}

	void OpenRestartModalWindow()
	{
		// Combines the root with patcherFullExe, which GetExecutableFilePathsForMac may have
		// changed to the bundle's inner executable on Mac.
		string fullPatcherPath = Path.Combine(rootDirectory, patcherFullExe).Replace("\\", "/");

		// Update starts the patcher and quits; Close only quits.
		GlobalPopUpWindows.instance.modalTwoOptionPopup
			.Reset()
			.SetRightButtonText("Update")
			.SetRightButtonAction(() => StartPatcherAndClose(fullPatcherPath))
			.SetLeftButtonText("Close")
			.SetLeftButtonAction(CloseGame)
			.SetMessage("There's an update available\nwith new features!")
			.Open();
	}

	private void GoToPostUpdateScene()
	{
		AddMessage("Going to Post Update Scene");
			// Without a configured scene name, the scene at build index 1 is loaded.
			if (!string.IsNullOrEmpty(nextSceneAfterUpdate))
            {
				SceneManager.LoadScene(nextSceneAfterUpdate);
			}
			else
            {
				SceneManager.LoadScene(1);
			}
	}

	private void AddMessage(string message)
	{
		// Messages are kept only when a debugText component exists, so the log does not grow
		// without one.
		if (debugText)
		{
			debugTextValue += message + "\r\n";
		}
	}

	void CheckForUpdates()
	{
		// For example, a list URL ending in patch/fileList.txt gives a base ending in patch/,
		// which AttemptToDownloadFile prefixes to each relative path.
		serverDirectory = serverFileListURL.Replace("fileList.txt", "");

		upToDate = false;

		// upToDate becomes true only when CheckFiles succeeds. A patcher request, a dead version
		// or any exception leaves it false.
		upToDate = CheckFiles();

		if (!upToDate)
		{
			AddMessage("Failed to check for updates and patch successfully.");
		}
	}

	public bool CheckFiles()
	{
		// Runs in order: the dead-version check, the write permission check, the list download,
		// and then a full scan only when the list's hash differs from the stored one. Launcher
		// files are refreshed before any game update is handed to the patcher.
		bool success = false;

        try
        {
	        bool gameIsDead;
			// A dead version stops the check before any file is touched; the reinstall popup is
			// queued inside the call.
			CheckIfGameVersionIsDead(out gameIsDead);
			if (gameIsDead)
			{
				return success;
			}

			// Throws before any download when the root is not writable, so the access-denied catch
			// below can show its message.
			FileWriteDeletePermissionCheck();

	        string rawFilelistText;
	        DownloadFileList(out rawFilelistText);

	        // The hash of the raw list text is compared with the stored checksum and written back
	        // only on success.
	        string md5OfFileListString = GetStringMD5Hash(rawFilelistText);

	        // A matching stored checksum means this exact list was already handled, so the scan
	        // and downloads are skipped and success follows.
	        if (!CheckIfApplicationAlreadyUpdatedToThisFilelist(md5OfFileListString))
	        {
				string[] analyzedFileListData;
		        AnalyzeDownloadedFileList(rawFilelistText, out analyzedFileListData);

		        ScanFilelistForFilesToUpdate(analyzedFileListData);

		        // With stopUpdateIfGameUpdateDetected set, the scan has already stopped at the
		        // first outdated game file. The patcher is requested without refreshing launcher
		        // files.
		        if (gameNeedsToUpdate && stopUpdateIfGameUpdateDetected)
		        {
		            RequestPatcher();
		            return success;
		        }

		        HashSet<string> markedPaths;
		        // Conflicts are resolved before downloading so a directory or file that is in the
		        // way of a launcher file path does not block the write.
		        DetectFileConflicts(out markedPaths);

		        ResolveFileConflicts(markedPaths);
		        DownloadMissingPatcherFiles();
		        DownloadPatcherExecutableIfNeeded();

		        // Both launcher flags have been cleared by the two download steps above, so here
		        // only gameNeedsToUpdate decides whether to request the patcher. The checksum is
		        // then not written, and the next run scans again.
		        if (gameNeedsToUpdate && !updatingLauncher && !updatingLauncherFiles)
		        {
		            RequestPatcher();
		            return success;
		        }
	        }

	        FileWriteFilelistMD5(md5OfFileListString);

	        DisplayStatusText("Update Complete!");
	        success = true;
        }
		catch (WebException wex)
        {
			// Keeping the temp folder after a network failure lets Retry reuse files already
			// downloaded.
			deleteTempFolderOnUpdateEnd = false;
			displayWebException(wex);
        }
        catch (UnauthorizedAccessException accessDeniedException)
        {
	        displayUnauthorizedAccessException(accessDeniedException);
        }
        catch (Exception exception)
        {
	        displayGenericException(exception);
        }
        finally
        {
	        // Runs on every exit path, including the early returns, and does nothing when
	        // deleteTempFolderOnUpdateEnd is false.
	        DeleteTempDownloadFolder();
        }

		return success;
    }

	private void CheckIfGameVersionIsDead(out bool gameIsDead)
	{
		// An empty dead-list URL, or a failed download that yields empty text, is treated as not
		// dead.
		gameIsDead = false;
		if (string.IsNullOrWhiteSpace(serverDeadVersionListURL))
        {
			return;
        }

		string deadText;
		DownloadDeadVersionFile(out deadText);

		DeadVersionData deadData;
		gameIsDead = InterpretDeadVersionData(deadText, out deadData);

		if (gameIsDead)
		{
			AddMessage($"This game version {appVersion} is dead. Reinstall it please.");
			// The popup's button opens downloadLink from the dead-version data when one is given,
			// then quits.
			GlobalPopupMessageQueue.ModalPopUpMessage($"To get further updates, please re-install the application using the new installer that is found on cardmaker.example", "Reinstall", () =>
			{
				if (!String.IsNullOrWhiteSpace(deadData.downloadLink))
				{
					Application.OpenURL(deadData.downloadLink);
				}
				CloseGame();
			});
		}
	}

	private bool CheckIfApplicationAlreadyUpdatedToThisFilelist(string md5FileListText)
	{
		// The checksum file sits in the root and is written by FileWriteFilelistMD5 only after a
		// successful check.
		string currentFileListPath = Path.Combine(rootDirectory, "filelistChecksum");
		if (File.Exists(currentFileListPath))
		{
			if( File.ReadAllText(currentFileListPath) == md5FileListText )
			{
				return true;
			}
		}

		return false;
	}

	private void DownloadDeadVersionFile(out string deadText)
	{
		AddMessage("Downloading dead.json from " + serverDeadVersionListURL);

		using (WebClient webClient = new WebClient())
		{
			webClient.Credentials = new NetworkCredential("anonymous", "janeDoe@contoso.com");
			try
			{
				deadText = webClient.DownloadString(serverDeadVersionListURL);
			}
			catch(Exception ex)
			{
				AddMessage("Failed to download dead.json due to " + ex);
				// A failed download gives empty text, which InterpretDeadVersionData treats as not
				// dead, so the update continues.
				deadText = "";
			}
		}
	}

	private bool InterpretDeadVersionData(string deadText, out DeadVersionData deadData)
    {
	    try
	    {
		    if (string.IsNullOrWhiteSpace(deadText))
		    {
			    deadData = null;
			    return false;
		    }

		    // Parsing errors and a missing version array both end in the catch below, which
		    // returns false.
		    deadData = JsonUtility.FromJson<DeadVersionData>(deadText);
		    if (deadData == null)
		    {
			    return false;
		    }

		    // Uses an exact string match of Application.version against each listed entry.
		    foreach (var versionString in deadData.windowsGameDeadVersions)
		    {
			    if (appVersion == versionString)
			    {
				    return true;
			    }
		    }
	    }
	    catch (Exception ex)
	    {
		    AddMessage($"Failed to interpret dead.json data: {ex}");
		    deadData = null;
	    }

	    return false;
    }

	private void FileWriteDeletePermissionCheck()
	{
		// A GUID file name avoids colliding with an existing file. The file is written and then
		// deleted to prove both operations are allowed.
		string permissionCheckFilePath = Path.Combine (rootDirectory, Guid.NewGuid().ToString());
		try
		{
			AddMessage("[PERMISSION CHECK] Checking for permission to write and delete files!");
			File.WriteAllText(permissionCheckFilePath, "Sample Text");
			File.Delete(permissionCheckFilePath);
			AddMessage ("[PERMISSION CHECK] Authorized to write and delete files!");
		}
		catch (System.UnauthorizedAccessException accessDeniedException)
		{
			AddMessage("[PERMISSION CHECK] Not authorized to write or delete files!");
			// Rethrown so CheckFiles can show its specific message for the exception type.
			throw accessDeniedException;
		}
        catch (Exception ex)
        {
            AddMessage("[PERMISSION CHECK] Error detected!");
            throw ex;
        }
    }

	private void FileWriteFilelistMD5(string hash)
	{
		// The stored hash is what CheckIfApplicationAlreadyUpdatedToThisFilelist compares against
		// on the next run.
		string filelistChecksumPath = Path.Combine(rootDirectory, "filelistChecksum");

		try
		{
			AddMessage("Writing the filelist checksum to disk.");
			File.WriteAllText(filelistChecksumPath, hash);
		}
		catch (UnauthorizedAccessException accessDeniedException)
		{
			AddMessage("[PERMISSION CHECK] Not authorized to write or delete files!");
			throw accessDeniedException;
		}
		catch (Exception exception)
		{
			AddMessage("[PERMISSION CHECK] Error detected!");
			throw exception;
		}
	}

	private void DetectFileConflicts(out HashSet<string> markedPaths)
	{
		// Only launcher files queued for download are checked for conflicts; game files are never
		// written here.
		markedPaths = new HashSet<string>();

		foreach (var missingFilePath in missingLauncherFiles.Keys)
		{
			ScanPathForFileConflicts(missingFilePath, markedPaths);
		}
	}

	private void ScanPathForFileConflicts(string missingFilePath, HashSet<string> markedPaths)
	{
		if (string.IsNullOrEmpty(missingFilePath))
		{
			return;
		}

		// This relative check resolves against the process's current directory. When that equals
		// rootDirectory, an existing outdated file returns here and is not removed.
		if (File.Exists(missingFilePath))
		{
			return;
		}

		// A directory sitting where the file must go is marked for recursive deletion.
		string actualPath = Path.Combine(rootDirectory, missingFilePath);
		if (Directory.Exists(actualPath))
		{
			markedPaths.Add(actualPath);
			return;
		}

		missingFilePath = missingFilePath.Replace("\\", "/");
		string[] split = missingFilePath.Split('/');
		string filePath = rootDirectory;
		// Walks the path from the root one segment at a time. The first segment that exists as a
		// file is marked; for example, for Patcher/Data/a.dll, a file named Patcher blocks
		// creating the folder.
		foreach (var pathName in split)
		{
			filePath = Path.Combine(filePath, pathName);
			if (File.Exists(filePath))
			{
				markedPaths.Add(filePath);
				return;
			}
		}
	}

	private void ResolveFileConflicts(HashSet<string> markedPaths)
	{
		try
		{
			// The first failing deletion stops the loop and propagates to CheckFiles.
			foreach (var bad in markedPaths)
			{
				ResolveFileConflict(bad);
			}
		}
		catch (Exception exception)
		{
			AddMessage("Encountered an error while resolving file conflict");
			throw exception;
		}
	}

	private static void ResolveFileConflict(string badPath)
	{
		// A path can be a file or a directory, so both checks run; directories are removed with
		// all their contents.
		if (File.Exists(badPath))
		{
			Debug.LogWarning("Conflicting file detected at " + badPath + ". Resolving...");
			File.Delete(badPath);
		}

		if (Directory.Exists(badPath))
		{
			Debug.LogWarning("Conflicting directory detected at " + badPath + ". Resolving...");
			Directory.Delete(badPath, true);
		}
	}

	private void RetryUpdate()
	{
		// Reloading the active scene creates a new component, and its Start begins a new check.
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}

	private void displayWebException(Exception e)
	{
		AddMessage($"WEB EXEPTION: {e}");
		// Offers Quit or Retry; Retry reloads the scene for a new attempt.
		GlobalPopupMessageQueue.ModalTwoOptionPopUpMessage("Please check your internet connection and try again.", "Quit", "Retry", CloseGame, RetryUpdate);
	}
	private void displayUnauthorizedAccessException(Exception e)
	{
		AddMessage($"UnauthorizedAccessException: {e}");
		GlobalPopupMessageQueue.ModalPopUpMessage("Cottage ran into an issue and does not have permission to update files in the application's current directory.\nPlease run as an administrator.", "Quit", CloseGame);
	}
	private void displayGenericException(Exception e)
	{
		AddMessage($"EXCEPTION STOP!!!! {e}");
		GlobalPopupMessageQueue.ModalPopUpMessage("Something went wrong during the update.\nPlease restart Cottage as an administrator. If that does not resolve the issue, please re-install the Cottage.", "Quit", CloseGame);
	}

	private void DownloadMissingPatcherFiles()
	{
		// Launcher files are fetched with the temp-folder cache check enabled, then moved into
		// place together, and the temp folder is removed.
		if (updatingLauncherFiles)
		{
			AddMessage("Attempting to update launcher files now.");

			// Counter for the status text; with three queued files it shows Downloading file 1 of
			// 3 up to 3 of 3.
			int fileCount = 1;
			CreateTempDownloadFolder();
			foreach (KeyValuePair<string, string> kvp in missingLauncherFiles)
			{
				AddMessage("Attempting to update " + kvp.Key + " " + kvp.Value);
				DisplayStatusText(string.Format("Downloading file {0} of {1}...", fileCount++, missingLauncherFiles.Count));
				DownloadFile(kvp.Key, kvp.Value, fileDownloadMode, true);
			}
			MoveTemporaryFolderFiles();
			DeleteTempDownloadFolder();

			updatingLauncherFiles = false;
		}
	}

    private void DeleteTempDownloadFolder()
    {
        if (deleteTempFolderOnUpdateEnd && tempFolder != "" && tempFolder.Contains(TEMPORARY_DOWNLOAD_FOLDER))
        {
            if (Directory.Exists(tempFolder))
            {
                Directory.Delete(tempFolder, true);
            }
        }
    }

	private void CreateTempDownloadFolder()
	{
		// If the folder cannot be created, the mode falls back to Overwrite for the rest of this
		// run.
		if (fileDownloadMode == FileDownloadMode.TempFolderAndMove)
		{
            try
			{
	            tempFolder = Path.Combine(temporaryCachePath, TEMPORARY_DOWNLOAD_FOLDER);

				DirectoryInfo dirInfo = Directory.CreateDirectory(tempFolder);
				dirInfo.Attributes |= FileAttributes.Hidden;
			}
			catch
			{
                fileDownloadMode = FileDownloadMode.Overwrite;
			}
		}
	}

	private void MoveTemporaryFolderFiles()
	{
		if (fileDownloadMode == FileDownloadMode.TempFolderAndMove)
		{
			DisplayStatusText("Installing files...");

			// Each file is copied over its destination and then deleted from the temp folder.
			// Files missing from the temp folder are skipped.
			foreach (string fileName in missingLauncherFiles.Keys)
			{
                string tempFilePath = Path.Combine(tempFolder, fileName);
				string actualFilePath = Path.Combine(rootDirectory, fileName);

				if (File.Exists(tempFilePath))
				{
					File.Copy(tempFilePath, actualFilePath, true);
					File.Delete(tempFilePath);
				}
			}
		}
	}

	private void DownloadPatcherExecutableIfNeeded()
	{
		if (updatingLauncher)
		{
			AddMessage("Downloading Launcher executable");
			// The executable is always downloaded in Overwrite mode, straight into rootDirectory.
			DownloadFile(launcher, launcherMD5);
			updatingLauncher = false;
		}
	}

	private void ScanFilelistForFilesToUpdate(string[] _files)
	{
		AddMessage("Looking through " + _files.Length + " files for updates.");

		DisplayStatusText("Checking for outdated files...");

		// Starts at index 1, so the first line of the list is not treated as a file entry,
		// matching TotalFilesCount being Length minus 1.
		for (int i = 1; i < _files.Length; i++)
		{
            if (string.IsNullOrWhiteSpace(_files[i]))
            {
                continue;
            }

			// Each entry is a relative path and an MD5 separated by a tab. An entry with no tab
			// yields one element, and reading the hash later throws IndexOutOfRangeException,
			// which CheckFiles reports as a failure.
			string[] _md5split = _files[i].Split('\t');
            _md5split[0] = _md5split[0].Replace("\\", "/");
			// Entries that resolve outside the root, such as ../x, are skipped before any file
			// access.
			if (!IsInsideRootDirectory(_md5split[0]))
			{
				AddMessage("Skipping file list entry outside the application directory: " + _md5split[0]);
				continue;
			}
			FileCount = i;
			string filePath = Path.Combine(rootDirectory, _md5split[0]);
			// A missing patcher executable is queued for download. A missing game file sets
			// gameNeedsToUpdate.
			CheckIfPatcherExecutableMissing(filePath, _md5split);
			CheckIfGameFileMissing(filePath, _md5split);

			if (File.Exists(filePath))
			{
				CheckIfFileOutdated(_md5split);
			}
			else if (!File.Exists(filePath) && IsPatcherFile(_md5split[0]))
			{
				MarkPatcherFileForUpdating("due to them being missing", _md5split);
			}

			if (gameNeedsToUpdate && stopUpdateIfGameUpdateDetected)
			{
				break;
			}
		}
	}


	private bool IsInsideRootDirectory(string relativePath)
	{
		// A trailing separator is added so a sibling such as App2 does not pass as inside App. For
		// example, a root of /app and an entry of ../x resolves to /x, which fails the prefix
		// test.
		string rootFull = Path.GetFullPath(rootDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
		string full = Path.GetFullPath(Path.Combine(rootDirectory, relativePath));
		return full.StartsWith(rootFull, StringComparison.Ordinal);
	}

	private void CheckIfFileOutdated(string[] _md5split)
	{
		// Only existing files reach here. Comparison is exact, so the list's hashes must be the
		// same lowercase hex that GetFileMD5Hash produces.
		if (GetFileMD5Hash(_md5split[0]) != _md5split[1])
		{
			// Substring match against the patcher path, so a longer entry containing it is also
			// treated as the patcher executable.
			if (_md5split[0].Contains(patcherFullExe))
			{
				MarkPatcherExecutableForUpdating(_md5split);
			}
			else if (IsPatcherFile(_md5split[0]))
			{
				MarkPatcherFileForUpdating("due to mismatched md5", _md5split);
			}
			else
			{
				DetectedOutdatedGameFile(_md5split);
			}
		}
	}

	private void MarkPatcherExecutableForUpdating(string[] _md5split)
	{
		AddMessage("Updating Launcher Executable");
		updatingLauncher = true;
		launcher = _md5split[0];
		launcherMD5 = _md5split[1];
		AddMessage("Updating Launcher is " + updatingLauncher.ToString());
	}

	private void MarkPatcherFileForUpdating( string why, string[] _md5split)
	{
		AddMessage("Updating Launcher Files " + why);
		updatingLauncherFiles = true;
		AddMessage("Updating " + _md5split[0] + " " + _md5split[1]);
		missingLauncherFiles.Add(_md5split[0], _md5split[1]);
		AddMessage("Missing Launcher File count is " + missingLauncherFiles.Count + " updatingLauncherFiles is " + updatingLauncherFiles.ToString());
	}

	private void CheckIfGameFileMissing(string filePath, string[] _md5split)
	{
		if (!File.Exists(filePath) && !IsPatcherFile(_md5split[0]))
		{
			DetectedOutdatedGameFile(_md5split);
		}
	}

	private void DetectedOutdatedGameFile(string[] _md5split)
	{
		AddMessage("Updating due to not finding " + _md5split[0]);
		gameNeedsToUpdate = true;
	}

	private void CheckIfPatcherExecutableMissing(string filePath, string[] _md5split)
	{
		// Unlike CheckIfFileOutdated, this runs only when the file is absent.
		if (!File.Exists (filePath) && _md5split [0].Contains (patcherFullExe)) {
			AddMessage ("Downloading Launcher");
			updatingLauncher = true;
			launcher = _md5split [0];
			launcherMD5 = _md5split [1];
		}
	}

	string GetFileMD5Hash(string filePath)
	{
		return _getFileMD5HashFromFilePath(filePath, rootDirectory);
	}

	string GetTempFileMD5Hash(string filePath)
	{
		return _getFileMD5HashFromFilePath(filePath, tempFolder);
	}

	string GetStringMD5Hash(string input)
	{
		return _getFileMD5HashFromString(input);
	}

	string _getFileMD5HashFromFilePath(string filePath, string root)
	{
		using (MD5 md5 = MD5.Create())
		{
			// FileShare.ReadWrite lets the hash be taken while another process holds the file open
			// for writing.
			using (System.IO.FileStream stream = new System.IO.FileStream(System.IO.Path.Combine(root, filePath), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				// Produces 32 lowercase hex characters with the dashes from BitConverter removed.
				return System.BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLower();
			}
		}
	}

	string _getFileMD5HashFromString(string input)
	{
        using (MD5 md5 = MD5.Create())
        {
            // ASCII encoding turns any non-ASCII character into a question mark before hashing, so
            // the stored checksum covers that form of the list text.
            var buffer = Encoding.ASCII.GetBytes(input);
            return System.BitConverter.ToString(md5.ComputeHash(buffer)).Replace("-", "").ToLower();
        }
	}

	private void GetExecutableFilePathsForMac()
	{
		string filePath = gameFullExe;
		if (buildOperatingSystem == OperatingSystem.Mac)
		{
			// On Mac, .app is stripped, and the inner bundle executable
			// Name.app/Contents/MacOS/Name is used for the game and patcher when it exists on
			// disk.
			filePath = filePath.Replace (".app", "");
			patcherFullExe = patcherFullExe.Replace (".app", "");
            string macFilePath = filePath + ".app/Contents/MacOS/" + filePath;

            if (File.Exists(macFilePath))
			{
				filePath = macFilePath;
			}

            string patcherMacPath = patcherFullExe + ".app/Contents/MacOS/" + patcherFullExe;

            if (File.Exists(patcherMacPath))
            {
				patcherFullExe = patcherMacPath;
			}
		}

		// Used only for the debug message.
		string fullGamePath = Path.Combine(rootDirectory, filePath).Replace("\\", "/");

		AddMessage("Full game path is " + fullGamePath + " patcherNoExe is " + patcherNoExe);
	}

	private void AnalyzeDownloadedFileList(string fileListText, out string[] _files)
	{
		// Splits on any line-ending style and drops empty lines, so a trailing newline adds no
		// entry.
		_files = fileListText.Split(new [] {"\r\n", "\n", "\r"}, StringSplitOptions.RemoveEmptyEntries);
		TotalFilesCount = _files.Length - 1;
	}

	private void DownloadFileList(out string fileListText)
	{
		AddMessage("Downloading server file md5 list " + serverFileListURL);

		DisplayStatusText("Downloading file list...");

		using (WebClient webClient = new WebClient())
		{
			webClient.Credentials = new NetworkCredential("anonymous", "janeDoe@contoso.com");
			try
			{
				fileListText = webClient.DownloadString(serverFileListURL);
			}
			catch (Exception ex)
			{
				AddMessage("failed to download server file list due to " + ex);
				// Rethrown so a WebException reaches CheckFiles and triggers the Retry popup.
				throw ex;
			}
		}
	}

	public void DisplayStatusText(string message)
	{
		// Only stores the text; Update copies it to updateStatusText on the main thread.
		currentStatusMessage = message;
	}

	public void RequestPatcher()
	{
		AddMessage("Updating Game.");
		DisplayStatusText("Update Detected!");

		// Update turns these two flags into one restart modal and blocks the post-update scene
		// change.
		needsToCloseAndOpenLauncher = true;
		needsRestartModalShown = true;
	}

	public void StartPatcherAndClose(string fullPatcherPath)
	{
		try
		{
			// The Mac patcher gets a fixed flag. Other platforms pass the list URL and the game
			// executable name as two space-separated arguments.
			if (buildOperatingSystem == OperatingSystem.Mac)
			{
				Process.Start(new ProcessStartInfo(fullPatcherPath, "--no-first-run"){ UseShellExecute = false});
			}
			else
			{
				ExecuteProcess(fullPatcherPath, serverFileListURL + " " + gameFullExe);
			}
		}
		catch
		{
            AddMessage("Failed to open Patcher.");
        }

		// The game quits even when starting the patcher failed.
		CloseGame();
	}

	public void CloseGame()
	{
		Application.Quit();
	}

	public void DownloadFile(string _fileName, string _serverMD5, FileDownloadMode downloadMode = FileDownloadMode.Overwrite, bool checkIfExistsInTempFolder = false)
	{
		AddMessage ("Starting Download for " + _fileName);

        // Any running process named like the patcher is ended before files are written.
        TerminatePatcherIfRunning();
        AttemptToDownloadFile(_fileName, downloadMode, checkIfExistsInTempFolder);
        VerifyDownloadedFile(_fileName, _serverMD5, downloadMode);
    }

    private void VerifyDownloadedFile(string _fileName, string _serverMD5,  FileDownloadMode downloadMode)
    {
        string mymd5;
        // The hash is read from wherever the file was written: the temp folder or the root.
        if (downloadMode == FileDownloadMode.TempFolderAndMove)
        {
            mymd5 = GetTempFileMD5Hash(_fileName);
        }
        else
        {
            mymd5 = GetFileMD5Hash(_fileName);
        }
        AddMessage("[UPDATE] Newly downloaded mymd5: " + mymd5 + " serverMD5: " + _serverMD5);

        // Once the limit is reached, or when the hash matches, the patcher is requested if a game
        // update is pending and launcher files are no longer being fetched.
        if (downloadFailures < DOWNLOAD_FAILURE_LIMIT)
        {
            if (mymd5 != _serverMD5)
            {
                // Each mismatch retries by calling DownloadFile again. With a limit of 3, the
                // third consecutive mismatch deletes the bad file, resets the count and throws.
                downloadFailures++;
                if (downloadFailures >= DOWNLOAD_FAILURE_LIMIT)
                {
                    string downloadPath = downloadMode == FileDownloadMode.TempFolderAndMove ? tempFolder : rootDirectory;
                    string fullDownloadFilePath = Path.Combine(downloadPath, _fileName);
                    File.Delete(fullDownloadFilePath);
                    downloadFailures = 0;
                    throw new Exception("Too many download failures");
                }
                else
                {
                    // The retry passes no cache flag, so the file is actually downloaded again
                    // rather than re-verified from the temp folder.
                    DownloadFile(_fileName, _serverMD5, downloadMode);
                }
            }
            else if (gameNeedsToUpdate && !updatingLauncherFiles)
            {
                RequestPatcher();
            }
        }
        else if (gameNeedsToUpdate && !updatingLauncherFiles)
        {
            RequestPatcher();
        }
        // Reset after every verification, so the count is per file and never carries over to the
        // next one.
        downloadFailures = 0;
    }

    private void AttemptToDownloadFile(string _fileName, FileDownloadMode downloadMode, bool checkIfExistsInTempFolder = false)
    {
        // The server URL is the base directory plus the relative path, with backslashes changed to
        // slashes for the URL.
        string _downloadDirectory = (serverDirectory + _fileName).Replace("\\", "/");


        CurrentFileName = "Downloading file: " + _fileName;
        // download directory replace \\ with / in case URL uses '\'
        string fullFilePath = Path.Combine(rootDirectory, _fileName);
        fullFilePath = fullFilePath.Replace("\\", "/");

        string tempFilePath = Path.Combine(tempFolder, _fileName);
        tempFilePath = tempFilePath.Replace("\\", "/");

        try
        {
            // create directory if it dosen't exist yet
            string directoryName = Path.GetDirectoryName(fullFilePath);

            // The destination folder under the root is created even in temp-folder mode, ready for
            // the later copy.
            if (directoryName != null)
            {
                directoryName = directoryName.Replace("\\", "/");
                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }
            }

            if (downloadMode == FileDownloadMode.TempFolderAndMove)
            {
                string directoryNameTemp = Path.GetDirectoryName(tempFilePath);
                if (!Directory.Exists(directoryNameTemp))
                {
                    Directory.CreateDirectory(directoryNameTemp);
                }
            }
        }
        catch (Exception ex)
        {
            throw ex;

        }

        // In temp-folder mode with the flag set, a file already in the temp folder, such as one
        // kept after a timed-out run, is not downloaded again and goes straight to hash
        // verification.
        if ((downloadMode == FileDownloadMode.TempFolderAndMove) && checkIfExistsInTempFolder)
        {
            AddMessage("File " + tempFilePath + " found in cache. Skipping to verification.");

            if (File.Exists(tempFilePath))
            {
                return;
            }
        }

        try
        {
            if (downloadMode == FileDownloadMode.TempFolderAndMove)
            {
                AddMessage("Downloading from " + _downloadDirectory + " to " + tempFilePath);
                DownloadFileWC(new Uri(_downloadDirectory, UriKind.RelativeOrAbsolute), tempFilePath);
            }
            else
            {
                AddMessage("Downloading from " + _downloadDirectory + " to " + fullFilePath);
                DownloadFileWC(new Uri(_downloadDirectory, UriKind.RelativeOrAbsolute), fullFilePath);
            }
        }
        catch (Exception ex)
        {
            AddMessage("Failed to download file due to " + ex);
            throw ex;
        }
    }

    private void TerminatePatcherIfRunning()
	{
        try
        {
            if (Process.GetProcesses().Any(p => p.ProcessName == patcherNameNoExe))
            {
                try
                {
                    // attempt to kill process but it may have already exited, be not responding,
                    // or one of many other issues.
                    Process.GetProcessesByName(patcherNameNoExe).FirstOrDefault().Kill();
                }
                catch { }
            }

            Process.GetProcessesByName(patcherNameNoExe).FirstOrDefault().Kill();
		}
        catch { }
    }

	public void DownloadFileWC(Uri uri, string destination)
	{
		// Each file gets its own client, and downloadWebClient exposes it to Update so the timeout
		// can cancel it.
		using (WebClient webClient = new WebClient())
		{
			webClient.Credentials = new NetworkCredential("anonymous", "janeDoe@contoso.com");
			downloadWebClient = webClient;
			// The timer and error code are reset before starting, so a previous timeout does not
			// fail this download.
			downloadTimeOutTimer = downloadTimeOutTime;
			downloadError = WebClientDownloadErrorCode.OK;
			webClient.DownloadProgressChanged += HandleDownloadProgress;
			webClient.DownloadFileCompleted += HandleDownloadComplete;
			try
			{
				// The lock object is also passed as the async UserState, which is how
				// HandleDownloadComplete finds it.
				object sync = new object();
				lock (sync)
				{
					AddMessage("Downloading from " + uri + " to " + destination);
					webClient.DownloadFileAsync(uri, destination, sync);
					// Wait releases the lock and blocks the worker thread. The completion handler
					// must acquire the same lock before pulsing, so the pulse cannot arrive before
					// the wait begins.
					Monitor.Wait(sync);
				}

                // Only a timeout becomes an exception here, raised as a WebException so CheckFiles
                // offers Retry and keeps the temp folder.
                if (downloadError != WebClientDownloadErrorCode.OK)
                {
                    throw new WebException("Timed Out!");
                }
			}
			catch (Exception ex)
			{
				AddMessage("Failed to download file due to " + ex);
                throw ex;
			}
		}
	}

	public void HandleDownloadComplete(object sender, AsyncCompletedEventArgs e)
	{
		// Runs on a WebClient callback thread and wakes the worker thread waiting in
		// DownloadFileWC.
		lock (e.UserState)
		{
			AddMessage("Download complete, moving to next file");

            // Clearing the reference stops Update from counting down once the transfer has ended.
            downloadWebClient = null;
            // A cancellation counts as a timeout only when the timer has actually expired.
            if (e.Cancelled && downloadTimeOutTimer <= 0f)
            {
                downloadError = WebClientDownloadErrorCode.TimedOut;
            }

			Monitor.Pulse(e.UserState);
		}
	}

	public void HandleDownloadProgress(object sender, DownloadProgressChangedEventArgs e)
	{
		// Any progress restarts the countdown, so the timeout measures a stall rather than total
		// download time.
		downloadTimeOutTimer = downloadTimeOutTime;
	}

	/// <summary>
	/// Reads all lines while allowing other processes to keep the file open for writing.
	/// </summary>
	public string[] WriteSafeReadAllLines(String path)
	{
		using (var csv = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
		using (var sr = new StreamReader(csv))
		{
			List<string> file = new List<string>();
			while (!sr.EndOfStream)
			{
				file.Add(sr.ReadLine());
			}
			return file.ToArray();
		}
	}

	public void ExecuteProcess(String fileName, String args)
	{
		Process process = new Process();
		process.StartInfo.FileName = fileName;
		// Shell execution is used, with the working directory set to the executable's own folder.
		process.StartInfo.UseShellExecute = true;
		process.StartInfo.WorkingDirectory = Path.GetDirectoryName(fileName);
		process.StartInfo.Arguments = args;
		process.Start();
	}
	#endregion
}
