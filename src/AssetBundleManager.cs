/*
 * Downloads level scenes packed as asset bundles and caches them by version. On start it fetches a
 * path XML whose first "path" element gives the server folder. It then fetches a version list that
 * fills levelsAndVersions and the game version in GlobalVariables. Choosing a paid slot runs
 * AssetBundleDownloadSceneCheck, then StartDownloadScene, then DownloadAndCache, which stores the
 * downloaded version in PlayerPrefs and passes control to LevelSelectManager. In the main menu, a
 * network failure shows a no-connection popup, resets the slot animators to Idle and lets the
 * player choose a level again. The object persists across scene loads and is reached through a
 * singleton that is looked up on first use.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine.SceneManagement;//Not needed if using Unity 4.5 and down

public class AssetBundleManager : MonoBehaviour {
	
	/// <summary>
	/// Base folder for the version list and the bundles. It is empty until the path XML loads, and
	/// afterwards it ends with the platform folder and the application ID.
	/// </summary>
	public string serverPath = string.Empty;
	
	string BundleURL = string.Empty;
	/// <summary>
	/// Copied from serverPath by any download request that finds it empty. Once it holds a value,
	/// later changes to serverPath no longer affect it.
	/// </summary>
	private string linkForLevelDownloading = string.Empty;

	//change this link to somewhere on YOUR server, follow the exact format as this one
	private string assetsPathXML = "http://content.example/HiddenObjectsV2/AssetbundlesPath.xml";

    //This is the name of the scene we want to load--this is what we download from the server.. This needs to match the scene name. 
    //If you change this to another scene, that one will be the first loaded
    private string sceneNameToLoad;

	private WWW loader;
	private WWW loaderDownloadOnly;

    //This will hold our downloaded AssetBundle
    [HideInInspector]
    public AssetBundle loadedAssetBundle = new AssetBundle();
    private AssetBundle assetBundleDownloadOnly = new AssetBundle();

	private int version = 1;

	//Used for the GUIs, and View--Not needed, but useful if you want to have progress bars and information about the status of the download
	[HideInInspector]
	public float downloadingProgress;

    /// <summary>
    /// Maps a level name to its server version, e.g. "Level3" -&gt; 2. Filled by
    /// LoadLevelsAndVersions and checked before the version stored in PlayerPrefs.
    /// </summary>
    public Dictionary<string, int> levelsAndVersions;

    #region Singleton
    private static AssetBundleManager instance;

    /// <summary>
    /// Searches the scene only while the cached reference is null, so after the first successful
    /// lookup every access returns the same object.
    /// </summary>
    public static AssetBundleManager Instance
    {
        get
        {
            // If we don't have a reference, get one
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(AssetBundleManager)) as AssetBundleManager;
            }

            return instance;
        }
    }
    #endregion

    void Awake()
    {
        // Kept across scene loads so that a download and the version table outlive the menu scene
        // that started them.
        DontDestroyOnLoad(gameObject);
    }

	// Use this for initialization
	void Start () {
        levelsAndVersions = new Dictionary<string, int>();
        StartCoroutine("LoadAssetsPathXML");
	}
	
    IEnumerator LoadAssetsPathXML()
    {
        // Runs once from Start, and again when a paid level is chosen before the server path is
        // known.
        WWW www = new WWW(assetsPathXML);

        while (!www.isDone)
            yield return new WaitForEndOfFrame();

        if (www.error == null && www.isDone)
        {
            string levelData = www.text;
            XElement TextFile = XElement.Parse(levelData);
            IEnumerable < XElement >
            elements = TextFile.Elements();
            // Only the first child element is read. If it is not named "path", nothing more loads,
            // and an XML with no child elements makes ElementAt throw.
            if (elements.ElementAt(0).Name.ToString().Equals("path"))
            {
                serverPath = elements.ElementAt(0).Value;
                // Plain concatenation with no separator added, so the XML value must end with its
                // own slash. The result is the folder that holds LevelsVersion.xml and every
                // .unity3d bundle.
                serverPath += "Android/" + GlobalVariables.applicationID + "/";
                StartCoroutine("LoadLevelsAndVersions");
            }
        }
        else
        {
            // The failure popup appears only when a level choice triggered this load, so a failed
            // fetch at startup shows no UI.
            if (setServerPathAtRuntime)
            {
                if (SceneManager.GetActiveScene().name == "MainMenu")
                {
                    LevelSelectManager.levelSelectManager.ShowNoInternetConnectionPopup();
                    foreach(Transform child in LevelSelectManager.levelSelectManager.slotsSelectMenu.transform.Find("ScrollRect/ScrollObjectHolder"))
                    {
                        child.GetChild(0).GetComponent<Animator>().Play("Idle", 0, 0);
                    }
                    LevelSelectManager.levelSelectManager.canSelectLevel = true;
                }
            }
        }

        yield break;
    }
    
    /// <summary>
    /// Keeps the result of the most recent check, which is what the error handling after a download
    /// reads.
    /// </summary>
    bool hasConnection = true;//assume positive
    IEnumerator CheckInternetConnection()
    {
        WWW www = new WWW("https://www.google.com");
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            hasConnection = false;
        }
        else
        {
            hasConnection = true;
        }

        if(SceneManager.GetActiveScene().name == "MainMenu")
        {
            // The only place progressBar is assigned, and only in MainMenu. DownloadAndCache fills
            // the bar only for new levels, which is exactly when this coroutine has just run.
            progressBar = LevelSelectManager.levelSelectManager.downloadProgressBar;
            if (!hasConnection)
            {
                LevelSelectManager.levelSelectManager.ShowNoInternetConnectionPopup();
                foreach (Transform child in LevelSelectManager.levelSelectManager.slotsSelectMenu.transform.Find("ScrollRect/ScrollObjectHolder"))
                {
                    child.GetChild(0).GetComponent<Animator>().Play("Idle", 0, 0);
                }
                LevelSelectManager.levelSelectManager.canSelectLevel = true;
            }
            else
            {
                // The downloading animator shown here is the one that DownloadAndCache hides when
                // a download stalls or fails.
                LevelSelectManager.levelSelectManager.downloadingAnimator.gameObject.SetActive(true);
                LevelSelectManager.levelSelectManager.downloadingAnimator.Play("Downloading", 0, 0);
            }
        }
    }

    private Image progressBar;
    IEnumerator LoadLevelsAndVersions()
    {
        WWW www = new WWW(serverPath + "LevelsVersion.xml");

        while (!www.isDone)
            yield return new WaitForEndOfFrame();

        if (www.error == null && www.isDone)
        {
            string levelData = www.text;
            XElement TextFile = XElement.Parse(levelData);

            IEnumerable<XElement> elements = TextFile.Elements();
            int numberOfLevels = elements.Count<XElement>();
            if (numberOfLevels > 0)
            {
                // Cleared only when the reply has at least one child element, so an empty list
                // keeps the previous entries.
                levelsAndVersions.Clear();
            }

            for (int i = 0; i < numberOfLevels; i++)
            {
                if (elements.ElementAt(i).Name.ToString().Equals("Level"))
                {
                    string _levelName = elements.ElementAt(i).Attribute("name").Value;
                    // A repeated level name makes Add throw. A missing attribute, or a version
                    // that is not a number, also throws. Either case ends the coroutine before
                    // GameVersion is read.
                    int _levelVersion = int.Parse(elements.ElementAt(i).Attribute("version").Value);

                    levelsAndVersions.Add(_levelName, _levelVersion);
                }
            }
            GlobalVariables.gameVersionFromXML = int.Parse(TextFile.Attribute("GameVersion").Value);
        }
        else
        {
            // Zero marks a failed fetch. OnApplicationPause looks for this value and retries when
            // the app resumes.
            GlobalVariables.gameVersionFromXML = 0;
        }

        // Clearing the flag when no path is known means the download check below runs only when a
        // server path exists.
        if(serverPath.Equals(string.Empty))
        {
            setServerPathAtRuntime = false;
        }
        // The flag is set only when a level choice had to wait for the server path, so this call
        // continues that choice.
        if(setServerPathAtRuntime)
        {
            AssetBundleDownloadSceneCheck();
        }
    }

    //Not needed, but can be useful
    public void ClearAllCache()
	{
		// Unload(true) also destroys the objects that were already loaded from the bundle.
		if(loadedAssetBundle != null)
		{
			loadedAssetBundle.Unload(true);
		}

        if (Caching.CleanCache())
        {
            Debug.LogWarning("Successfully cleaned all caches.");
        }
        else
        {
            Debug.LogWarning("Cache was in use.");
        }
	}

	public void StartDownloadScene(string sceneToDownload, int versionToCheck)
	{
		if(linkForLevelDownloading == string.Empty)
		{
			linkForLevelDownloading = serverPath;
		}
		// Example: "Level3" becomes serverPath + "Level3.unity3d". The same name is used as the
		// scene name and as the PlayerPrefs key prefix.
		BundleURL = linkForLevelDownloading + sceneToDownload + ".unity3d";
		version = versionToCheck;
		sceneNameToLoad = sceneToDownload;//this is also the same name of the scene on the server

		StartCoroutine(DownloadAndCache(versionToCheck));
	}

	IEnumerator DownloadAndCache(int versionToCheck)
	{
        bool newLevel = false;
		downloadingProgress = 0;

		//Wait for the Caching system to be ready
		while (!Caching.ready)
			yield return null;
        
		float startTime = Time.realtimeSinceStartup;

        //Unload old asset bundle
        if (loadedAssetBundle != null)
        {
            // Releases the previous level's bundle and its objects before the next one is loaded.
            loadedAssetBundle.Unload(true);
        }

            // Start downloading
        bool hasDownloadedLevelAlready = PlayerPrefs.HasKey(sceneNameToLoad + "Downloaded");
        // Example: with Level3Downloaded = 1 and versionToCheck = 2 the level counts as new, so
        // the connection is checked and the progress bar is updated. When the stored version
        // matches, both steps are skipped.
        if (!hasDownloadedLevelAlready || PlayerPrefs.GetInt(sceneNameToLoad + "Downloaded") != versionToCheck)//only set progress bar when player is downloading for a first time
        {
            newLevel = true;
            yield return StartCoroutine("CheckInternetConnection");
        }
        // Returns the cached bundle when this URL and version are already cached; otherwise it
        // downloads the bundle and caches it.
        loader = WWW.LoadFromCacheOrDownload(BundleURL, versionToCheck);

        bool breakWhile = false;

        // The timer restarts after the connection check, so time spent on that check does not
        // count toward the stall limit.
        startTime = Time.realtimeSinceStartup;
        while (!loader.isDone && !breakWhile)
        {
			downloadingProgress = loader.progress;
            if(newLevel)
            {
                progressBar.fillAmount = downloadingProgress;//use only for new downloads - self checking done in update of progress bar
            }
			// Example: after 12 s at 0.05 progress the load is abandoned. Outside MainMenu, or
			// while the animator is hidden, it is dropped without any popup.
			if(Time.realtimeSinceStartup-startTime > 10 && downloadingProgress < 0.1f)//10seconds and less than 10% progress => no Internet prompt only on main menu, and it has it's downloading animator on
            {
                if (SceneManager.GetActiveScene().name == "MainMenu" && LevelSelectManager.levelSelectManager.downloadingAnimator.gameObject.activeInHierarchy)
                {
                    LevelSelectManager.levelSelectManager.downloadingAnimator.Play("HideDownloading", 0, 0);
                    // Waits for the hide animation to finish before the animator is deactivated.
                    yield return new WaitForSeconds(0.75f);
                    LevelSelectManager.levelSelectManager.downloadingAnimator.gameObject.SetActive(false);
                    LevelSelectManager.levelSelectManager.ShowNoInternetConnectionPopup();
                    foreach (Transform child in LevelSelectManager.levelSelectManager.slotsSelectMenu.transform.Find("ScrollRect/ScrollObjectHolder"))
                    {
                        child.GetChild(0).GetComponent<Animator>().Play("Idle", 0, 0);
                    }
                    LevelSelectManager.levelSelectManager.canSelectLevel = true;
                }
                loader.Dispose();
                yield break;
            }

			if (loader.error != null)
			{
				// The loop ends at its next condition check, after this frame's yield. The code
				// after the loop handles the error.
				breakWhile = true;
			}
			yield return null;
		}


        // When hasConnection is false, CheckInternetConnection has already shown the popup in
        // MainMenu, so this branch does not show it again.
        if (loader.error != null && hasConnection)
        {
            if (SceneManager.GetActiveScene().name == "MainMenu" && LevelSelectManager.levelSelectManager.downloadingAnimator.gameObject.activeInHierarchy)
            {
                LevelSelectManager.levelSelectManager.downloadingAnimator.Play("HideDownloading", 0, 0);
                yield return new WaitForSeconds(0.75f);
                LevelSelectManager.levelSelectManager.downloadingAnimator.gameObject.SetActive(false);
                LevelSelectManager.levelSelectManager.ShowNoInternetConnectionPopup();
                foreach (Transform child in LevelSelectManager.levelSelectManager.slotsSelectMenu.transform.Find("ScrollRect/ScrollObjectHolder"))
                {
                    child.GetChild(0).GetComponent<Animator>().Play("Idle", 0, 0);
                }
                LevelSelectManager.levelSelectManager.canSelectLevel = true;
            }
            loader.Dispose();
            yield break;
        }

        if (loader.error == null)
    		loadedAssetBundle = loader.assetBundle;//IMPORTANT!
		if (loadedAssetBundle != null)
		{
            // Storing the version means the next request for the same version skips the connection
            // check and the progress bar.
            PlayerPrefs.SetInt(sceneNameToLoad + "Downloaded", versionToCheck);
            PlayerPrefs.Save();
            // LevelSelectedCoroutine then picks up the scene named here.
            GlobalVariables.sceneToLoad = sceneNameToLoad;
            if (SceneManager.GetActiveScene().name == "MainMenu")
            {
                StartCoroutine(LevelSelectManager.levelSelectManager.LevelSelectedCoroutine());
            }
            loader.Dispose();
            loader = null;
		}
    }

    #region diableForNow
    public void LoadScene(){
		//This is simply to get the name of the only scene in our AssetBundle
		string[] scenePaths = loadedAssetBundle.GetAllScenePaths();
		// Takes only the first scene path. For example, a path ending in Level3.unity gives
		// "Level3". A bundle with no scenes makes the index throw.
		sceneNameToLoad = System.IO.Path.GetFileNameWithoutExtension(scenePaths[0]);
		
		//Load the only scene in this AssetBundle
		AsyncOperation async = Application.LoadLevelAsync(sceneNameToLoad);
	}
    #endregion

    bool setServerPathAtRuntime = false;
    public void AssetBundleDownloadSceneCheck()//Used for bundling scenes from PC while uploading the newer ones to server (server path = local path after this)
    {
        string _lvlName = string.Empty;
        // Example: slot index 2 gives the level name "Level3".
        if (GlobalVariables.selectedSlotIndex >= 2)//non-free levels
        {
            // With no server path, a level that was never downloaded waits. The flag makes
            // LoadLevelsAndVersions call this method again once the path and versions have
            // arrived.
            if (serverPath.Equals(string.Empty))
            {
                if (!PlayerPrefs.HasKey("Level" + (GlobalVariables.selectedSlotIndex + 1).ToString() + "Downloaded"))
                {
                    setServerPathAtRuntime = true;
                    StartCoroutine("LoadAssetsPathXML");
                    return;
                }
            }
            _lvlName = "Level" + (GlobalVariables.selectedSlotIndex + 1).ToString();//+ 1 because first one is always free
            // The version comes from the server list, otherwise from the stored downloaded
            // version, otherwise it is 1.
            int versionForThisLevel = 1;
            if (Instance.levelsAndVersions.ContainsKey(_lvlName))
            {
                versionForThisLevel = Instance.levelsAndVersions[_lvlName];
            }
            else if (PlayerPrefs.HasKey(_lvlName + "Downloaded"))
            {
                versionForThisLevel = PlayerPrefs.GetInt(_lvlName + "Downloaded");
            }
            Instance.StartDownloadScene(_lvlName, versionForThisLevel);
        }
        else if(SceneManager.GetActiveScene().name == "MainMenu")
        {
            StartCoroutine(LevelSelectManager.levelSelectManager.LevelSelectedCoroutine());
        }
    }

    void OnApplicationPause(bool paused)
    {
        // When the app resumes after a failed version fetch, the version list is requested again.
        if(!paused && GlobalVariables.gameVersionFromXML == 0)
        {
            StartCoroutine("LoadLevelsAndVersions");
        }
    }
}
