/*
 * Runs the splash screen. It keeps the loading canvas across scenes and loads MainMenu in the
 * background with activation held. It then shows a start interstitial if one is ready, or
 * otherwise hides the ad loading holder, and lets the scene activate no earlier than about 6.4
 * seconds in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Slpash : MonoBehaviour
{
    public GameObject loadingCanvas;

    void Awake()
    {
        loadingCanvas = GameObject.Find("LoadingCanvas");

        // Narrower screens, e.g. 4:3 at about 1.33, weight the canvas scaling 0.6 toward height.
        if (Camera.main.aspect < 1.4f)
        {
            loadingCanvas.GetComponent<CanvasScaler>().matchWidthOrHeight = 0.6f;
        }

        StartCoroutine("Loading");

        DontDestroyOnLoad(loadingCanvas);
    }

    IEnumerator Loading()
    {
        yield return new WaitForSeconds(0.4f);

        AsyncOperation ao = SceneManager.LoadSceneAsync("MainMenu");
        ao.allowSceneActivation = false;
        yield return new WaitForSeconds(3f);

        if (ZenvirixCMS.startInterstitialReady)
        {
            ZenvirixCMS.Instance.ShowStartInterstitial(ZenvirixCMS.START_INTERSTITIAL_ID);
        }
        else
        {
            HideZenvirixLoading();
        }

        yield return new WaitForSeconds(3f);
        ao.allowSceneActivation = true;
    }

    public void HideZenvirixLoading()
    {
        GameObject.Find("ZenvirixLoadingHolder").SetActive(false);
    }
}
