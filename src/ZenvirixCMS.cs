/*
 * Connects the game and the Android activity in both directions. Each outgoing method gets
 * UnityPlayer.currentActivity and calls a Java method on it, passing IDs as decimal strings, and
 * catches every exception, usually by just logging it. The incoming private handlers get
 * '#'-separated status strings from native code and update static flags such as CMSinitialized,
 * bannerReady and startInterstitialReady. They send ad results to LevelSelectManager when the
 * active scene is MainMenu, and mostly to GameplayManager otherwise. Interstitial IDs are int
 * constants compared after int.Parse, while the video reward ID stays a string.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class ZenvirixCMS : MonoBehaviour
{

	/// <summary>
	/// A string, because VideoRewardStatus switches on the raw ID text rather than a parsed number.
	/// </summary>
	public const string coinsVideoReward = "6";
	public const int doubleCoinsExitInterstitial = 2;
	public const int spinExitInterstitial = 3;
	public const int backInterstitial = 4;
	public const int spinInterstitial = 5;
	public const int exitInterstitial = 7;
	public const int levelUpInterstitial = 8;
	/// <summary>
	/// Set only by SetOptionIDByButton and SetFieldIDByButton, and read by
	/// GetValueFromServerByButton.
	/// </summary>
	string optionID;
	string fieldID;

	/// <summary>
	/// Written only by OnCMSReady. Unexpected messages leave it unchanged.
	/// </summary>
	public static bool CMSinitialized;

	private static ZenvirixCMS instance;

	/// <summary>
	/// bannerReady is set true on a "Ready" banner status. "NotReady" leaves it as it was, and
	/// nothing here sets it back to false.
	/// </summary>
	public static bool bannerReady, bannerVisible;
	public string bannerHeight;
	public bool fakeLoadingReady;

	public static GameObject itemForUnlocking;

	/// <summary>
	/// Stays -1 until SetStartInterstitialAvailability gets a positive ID. InterstitialStatus never
	/// auto-shows the interstitial with this ID.
	/// </summary>
	public static int START_INTERSTITIAL_ID = -1;

	public static bool startInterstitialReady;

	/// <summary>
	/// Set true by a "Ready" interstitial status and cleared by Awake and
	/// HideInterstitialPreparingObject.
	/// </summary>
	public bool interstitialReady;

	public string videoRewardedMessage;

	/// <summary>
	/// Finds the scene instance on first use and caches it. Returns null if no ZenvirixCMS exists
	/// yet.
	/// </summary>
	public static ZenvirixCMS Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType (typeof(ZenvirixCMS)) as ZenvirixCMS;
			}
			return instance; 
		}
	}


	void Awake ()
	{
		bannerHeight = "0";
		interstitialReady = false;

		// Native callbacks address this GameObject by name, so it must be exactly "ZenvirixCMS".
		// Renaming the class changes that name too.
		name = GetType ().Name;
		// Kept across scene loads so that the same named object gets native callbacks in MainMenu
		// and in the level scenes.
		DontDestroyOnLoad (gameObject);
	}

	void Start ()
	{
	}

	public void FlurryEvent (string eventName, string key, string parameter)
	{

		try {
			using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					// The three values are joined with '#' into one argument, so a '#' inside any
					// of them would add extra fields on the receiving side.
					jo.Call ("FlurryEvent", eventName + "#" + key + "#" + parameter);
				}
			}
		} catch {
		}


	}

	private void OnCMSReady (string msg)
	{
		// Only the exact texts "true" and "false" change the flag. Any other message is only
		// logged.
		switch (msg) {
		case "true":
			Debug.Log ("CMS je inicijalizovan :)");
			CMSinitialized = true;
			break;

		case "false":
			Debug.Log ("Doslo je do greske, CMS jos uvek nije inicijalizovan!");
			CMSinitialized = false;
			break;

		default:
			Debug.Log ("GRESKA. Lose prosledjena poruka f-ji OnCMSReady");
			break;
		}

	}

	private void ShowMessage (string msg)
	{
		Debug.Log ("showMessage " + msg);
	
	}

	private void ReturnedValueFromServer (string msg)
	{
		// Expects "value#optionID#fieldID". If there are fewer than three segments, the indexing
		// below throws. These locals hide the fields of the same names.
		string[] samples = msg.Split ('#'); 
		string wantedValue = samples [0];
		string optionID = samples [1];
		string fieldID = samples [2];


		// Only option 10 with field 83 is recognised. For example, "42#10#83" logs the value 42,
		// and every other pair logs an error.
		switch (optionID) {
		case "10":
			switch (fieldID) {
			case "83":
				Debug.Log ("Procitana vrednost sa servera je: " + wantedValue + " , za optionID: " + optionID + " , za fieldID: " + fieldID);
				break;

			default:
				Debug.Log ("GRESKA. Lose prosledjena field_ID f-ji ReturnedValueFromServer iz Native dela");
				break;
			}
			break;

		default:
			Debug.Log ("GRESKA. Lose prosledjena option_ID f-ji ReturnedValueFromServer iz Native dela");
			break;
		}

	}

	private void BannerStatus (string message)
	{
		switch (message) {
		case "Ready":
			Debug.Log ("BANNER READY");
			bannerReady = true;
			break;
		case "NotReady":
			Debug.Log ("BANNER UNAVAILABLE");
			break;
		default:
			Debug.Log ("GRESKA. Lose prosledjena poruka f-ji BannerStatus");
			break;
		}
	}


	public void VideoRewardStatus (string fullMessage)
	{
		// Expects "status#id", for example "Reward#6". Only ID "6" reaches the inner switch, and
		// any other ID is just logged.
		string[] samples = fullMessage.Split ('#');
		string message = samples [0];
		string reklamaID = samples [1];


		switch (reklamaID) {
		case coinsVideoReward:
			
			switch (message) {

			case "Ready":
				Debug.Log ("VIDEO IS READY ID " + reklamaID);
				// The scene name picks which manager gets the result: exactly "MainMenu" goes to
				// the LevelSelectManager singleton, and any other scene goes to
				// GameplayManager.Instance.
				if (SceneManager.GetActiveScene ().name == "MainMenu") {
					LevelSelectManager.levelSelectManager.ShowWatchVideoPopup ();
				} else {
					GameplayManager.Instance.ShowWatchVideoPopup ();
				}
				break;

			case "NotReady":
				if (SceneManager.GetActiveScene ().name == "MainMenu") {
					LevelSelectManager.levelSelectManager.ShowVideoNotAvailablePopup ();
				} else {
					GameplayManager.Instance.ShowVideoNotAvailablePopup ();
				}
				Debug.Log ("VIDEO IS NOT READY ID " + reklamaID);
				break;

			case "Started":
				Debug.Log ("VIDEO AD STARTED");

				break;

			case "Ended":
				Debug.Log ("VIDEO AD ENDED");
				break;

			// This is the only status that grants the reward. "Started" and "Ended" only log.
			case "Reward":
				Debug.Log ("VIDEO AD REWARD");
				if (SceneManager.GetActiveScene ().name == "MainMenu") {
					LevelSelectManager.levelSelectManager.WatchVideoReward ();
				} else {
					GameplayManager.Instance.WatchVideoReward ();
				}
				break;


			default:
				Debug.Log ("Losa poruka prosledjena VideoADAlert-u za ID: " + reklamaID);
				break;
			}

			break;
		default:
			Debug.Log ("Lose prosledjen ID " + reklamaID + " VideoADAlert-u");
			break;
		}

	}

	private void ADstatus (string fullMessage)
	{
		string[] samples = fullMessage.Split ('#');
		string message = samples [0];
		string reklamaID = samples [1];

		// Only logs. It sets no flag and calls no manager.
		switch (message) {
		case "Ready":
			Debug.Log ("Reklama sa ID: " + reklamaID + " je spremna");
			break;

		case "NotReady":
			Debug.Log ("Reklama sa ID: " + reklamaID + " nije spremna");
			break;


		default:
			Debug.Log ("GRESKA. Lose prosledjena poruka f-ji ADstatus");
			break;

		}

	}

	private void InterstitialStatus (string fullMessage)
	{
		string[] samples = fullMessage.Split ('#');
		string message = samples [0];
		string reklamaID = samples [1];
	
		// int.Parse throws a FormatException on a non-numeric ID, and nothing here catches it.
		switch (message) {

		case "Ready":
			// Example: with START_INTERSTITIAL_ID 9, "Ready#9" only logs. "Ready#3" sets
			// interstitialReady and shows ID 3 at once. "Ready#5" is shown only in a scene whose
			// name contains "Level" while GameplayManager allows spinning; otherwise it is not
			// shown at all.
			if (START_INTERSTITIAL_ID != int.Parse (reklamaID)) {
				interstitialReady = true;
				if (int.Parse (reklamaID) == spinInterstitial) {
					if (SceneManager.GetActiveScene ().name.Contains ("Level") && GameplayManager.Instance.canSpin) {
						ShowInterstitial (int.Parse (reklamaID));
						// This break leaves the whole switch, so the availability log below is
						// skipped after a spin interstitial is shown.
						break;
					}
				}

				// Stops the spin interstitial from being shown here when the spin check above
				// failed.
				if (int.Parse (reklamaID) != spinInterstitial) {
					ShowInterstitial (int.Parse (reklamaID));
				}
			}


			Debug.Log ("Interstitial sa ID-jem: " + reklamaID + " je dostupan");
			break;

		case "NotReady":
			// When the exit interstitial is unavailable, the app quits anyway, so exiting does not
			// wait on an ad.
			if (int.Parse (reklamaID) == exitInterstitial) {
				Application.Quit ();
			}
			HideInterstitialPreparingObject ();

			Debug.Log ("Interstitial sa ID-jem: " + reklamaID + " nije dostupan");
			break;

		case "Closed":
			HideInterstitialPreparingObject ();
			break;

		default:
			Debug.Log ("GRESKA. Lose prosledjena poruka f-ji InterstitialStatus");
			break;

		}
	}

	/// <summary>
	/// Waits 0.05 seconds, then applies the same spin-interstitial check as the "Ready" branch of
	/// InterstitialStatus before showing the ad.
	/// </summary>
	private IEnumerator ShowInterstitialAfterBeingReady(string id){
		yield return new WaitForSeconds (0.05f);
		if (int.Parse (id) == spinInterstitial) {
			if (SceneManager.GetActiveScene ().name.Contains ("Level") && GameplayManager.Instance.canSpin) {
				ShowInterstitial (int.Parse (id));
			}
		}

		if (int.Parse (id) != spinInterstitial) {
			ShowInterstitial (int.Parse (id));
		}

	}

	public void HideInterstitialPreparingObject ()
	{
		// MainMenu is checked before "Level". A scene that matches neither only has the flag
		// cleared, and no holder is deactivated.
		interstitialReady = false;
		if (SceneManager.GetActiveScene ().name == "MainMenu") {
			LevelSelectManager.levelSelectManager.interstitialAnimationHolder.SetActive (false);
		} else if (SceneManager.GetActiveScene ().name.Contains ("Level")) {
			GameplayManager.Instance.interstitialAnimationHolder.SetActive (false);
		}
	}

	private void StickeeStatus (string fullMessage)
	{
		string[] samples = fullMessage.Split ('#');
		string message = samples [0];
		string reklamaID = samples [1];

		// A "Ready" status shows the ad with the same ID at once, with no scene or flag check.
		switch (message) {
		case "Ready":

			Debug.Log ("StickeeAd sa ID-jem: " + reklamaID + " je dostupan");
			ShowStickeeAds (int.Parse (reklamaID));
			break;

		case "NotReady":
			Debug.Log ("StickeeAd sa ID-jem: " + reklamaID + " nije dostupan");
			break;


		default:
			Debug.Log ("GRESKA. Lose prosledjena poruka f-ji InterstitialStatus");
			break;

		}
	}

	private void CurrentTime (string date)
	{
		Debug.Log ("Trenutno vreme na serveru je: " + date);

	}

	//............................................................Poziv reklama

	public void IsBannerAvailable (int ID)
	{
		// Outgoing calls from here on follow one pattern: get the current activity, call the named
		// Java method with its string arguments, and log if anything throws, such as when the
		// player is not running on Android.
		try {
			using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					jo.Call ("IsBannerAvailable", ID.ToString ());
				}
			}
		} catch {
			Debug.Log ("Error Contacting Android!");
		}
	}

	public void ShowBanner (int ID)
	{
		try {
			using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					jo.Call ("ShowBanner", ID.ToString ());
				}
			}
		} catch {
			Debug.Log ("Error Contacting Android!");
		}

	}

	public void HideBanner ()
	{
		try {
			using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					jo.Call ("HideBanner");
				}
			}
		} catch {
			Debug.Log ("Error Contacting Android!");
		}
	}

	public void IsInterstitialAvailable (int ID)
	{
		try {
			using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					jo.Call ("IsInterstitialAvailable", ID.ToString ());
				}
			}
		} catch {
			// On failure this logs the requested ID instead of an error message, and the same
			// holds for the next two methods.
			Debug.Log ("IsInterstitialAvailable:   " + ID.ToString ());
		}
	}

	public void ShowInterstitial (int ID)
	{
		try {
			using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					jo.Call ("ShowInterstitial", ID.ToString ());
				}
			}
		} catch {
			Debug.Log ("ShowInterstitial:   " + ID.ToString ());
		}
	}

	public void ShowStartInterstitial (int ID)
	{
		try {
			using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					jo.Call ("ShowStartInterstitial", ID.ToString ());
				}
			}
		} catch {
			Debug.Log ("ShowStartInterstitial:   " + ID.ToString ());
		}
	}

	public void ShowExitInterstitial (int ID)
	{
		try {
			using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					jo.Call ("ShowExitInterstitial", ID.ToString ());
				}
			}
		} catch {
			Debug.Log ("Error Contacting Android!");
		}
	}

	public void IsVideoRewardAvailable (int ID)
	{
		try {
			using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					jo.Call ("IsVideoRewardAvailable", ID.ToString ());
				}
			}
		} catch {
			// If the native call throws, a made-up "Reward#6" status is sent straight to
			// VideoRewardStatus, so the current scene's manager grants the reward without any
			// video.
			VideoRewardStatus ("Reward#" + coinsVideoReward);
			Debug.Log ("Error Contacting Android!");
		}
	}

	public void ShowVideoReward (int ID)
	{
		try {
			using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					jo.Call ("ShowVideoReward", ID.ToString ());
				}
			}
		} catch {
			Debug.Log ("Error Contacting Android!");
		}
	}

	public void ShowStickeeAds (int ID)
	{
		try {
			using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					jo.Call ("ShowStickeeAds", ID.ToString ());
				}
			}
		} catch {
			Debug.Log ("Error Contacting Android!");
		}
	}

	public void HideStickeeAds (int ID)
	{
		try {
			using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					jo.Call ("HideStickeeAds", ID.ToString ());
				}
			}
		} catch {
			Debug.Log ("Error Contacting Android!");
		}
	}

	public void IsStickeeAdsAvailable (int ID)
	{
		try {
			using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					jo.Call ("IsStickeeAdsAvailable", ID.ToString ());
				}
			}
		} catch {
			Debug.Log ("Error Contacting Android!");
		}
	}

	public void GetCurrentTimeFromServer ()
	{
		try {
			using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					jo.Call ("GetCurrentTimeFromServer");
				}
			}
		} catch {
			Debug.Log ("Error Contacting Android!");
		}
	}

	public void GetValueFromServer (int serverOptionID, int serverFieldID)
	{
		try {
			using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					// The Java method name starts with a lowercase letter. Java method lookup is
					// case-sensitive, so this text must match the native name exactly.
					jo.Call ("getValueFromServer", serverOptionID.ToString (), serverFieldID.ToString ());
				}
			}
		} catch {
			Debug.Log ("Error Contacting Android!");
		}
	}


	public void GetValueFromServerByButton ()
	{
		try {
			using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					// If either setter has not run, calling ToString on the null field throws
					// inside the try, and the call only logs the error.
					jo.Call ("getValueFromServer", optionID.ToString (), fieldID.ToString ());
				}
			}
		} catch {
			Debug.Log ("Error Contacting Android!");
		}
	}

	public void SetOptionIDByButton (int option_ID)
	{
		optionID = option_ID.ToString ();
	}

	public void SetFieldIDByButton (int field_ID)
	{
		fieldID = field_ID.ToString ();
	}


	public void IsADreadyForActionForID (int ID)
	{
		try {
			using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					jo.Call ("IsADreadyForActionForID", ID.ToString ());
				}
			}
		} catch {
			Debug.Log ("Error Contacting Android!");
		}
	}

	public void ShowChartboostAd ()
	{
		try {
			using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					jo.Call ("ShowChartboostAd");
				}
			}
		} catch {
			Debug.Log ("Error Contacting Android!");
		}

	}

	public void CMSLoadingStarted ()
	{
		try {
			using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					jo.Call ("CMSLoadingStarted");
				}
			}
		} catch {
			Debug.Log ("Error Contacting Android!");
		}
	}

	public void CMSLoadingHidden ()
	{
		try {
			using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					jo.Call ("CMSLoadingHidden");
				}
			}
		} catch {
			Debug.Log ("Error Contacting Android!");
		}
	}

	public void SetStartInterstitialAvailability (string message)
	{
		// The message is parsed twice. A positive value such as "9" records ID 9 and marks the
		// start interstitial ready. Zero or a negative value only clears the ready flag and keeps
		// the earlier ID. A non-numeric message throws a FormatException that nothing here
		// catches.
		if (int.Parse (message) > 0) {
			START_INTERSTITIAL_ID = int.Parse (message);
			startInterstitialReady = true;
		} else {
			startInterstitialReady = false;
		}
	}

	public void StartInterstitialBeforeSplashFinished () {
		try {
			using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					jo.Call ("StartInterstitialBeforeSplashFinished");
				}
			}
		} catch {
			Debug.Log ("Error Contacting Android!");
		}
	}
}
