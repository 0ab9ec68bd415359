/*
 * Schedules and cancels one free-coins local notification by calling Java methods on the current
 * Android activity, reached through the UnityPlayer class. Pausing or quitting schedules it for
 * CoinsManager.secondsLeftForNextCoinsReward seconds ahead. Awake and resuming cancel it by the
 * same fixed id, so it is cleared whenever the app comes back.
 */
using System;
using UnityEngine;

public class NotificationsManager : MonoBehaviour
{
    [HideInInspector] public string notificationText;
    private int freeCoinsNotificationID;

    void Awake()
    {
        freeCoinsNotificationID = 112233101;
        notificationText = "Free coins are waiting for you to claim.";

        CancelNottificationWithID(freeCoinsNotificationID);
    }

    public void SetNottification(int timeOffset, string title, string message, int id)
    {
        // Any exception from the Java bridge is caught and only logged, so callers never see a
        // failure.
        try
        {
            using (AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject act = up.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    // The offset is sent as a string while the id stays an int, so the Java method
                    // must accept those argument types.
                    act.Call("SendNotification", timeOffset.ToString(), message, id);
                }
            }
        }
        catch (Exception)
        {
            Debug.Log("Nema native set notif!");
        }
    }

    public void CancelAllNotifications()
    {
    }

    public void CancelNottificationWithID(int id)
    {
        try
        {
            using (AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject act = up.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    act.Call("CancelNotification", id);
                }
            }
        }
        catch (Exception)
        {
            Debug.Log("Nema native cancel notif!");
        }
    }

    void OnApplicationPause(bool pause)
    {
        if(pause)
        {
            // On pause the remaining reward countdown becomes the notification delay.
            SetNottification(CoinsManager.secondsLeftForNextCoinsReward, "Lucky Slots", notificationText, freeCoinsNotificationID);
        }
        else
        {
            CancelNottificationWithID(freeCoinsNotificationID);
        }
    }

    void OnApplicationQuit()
    {
        SetNottification(CoinsManager.secondsLeftForNextCoinsReward, "Lucky Slots", notificationText, freeCoinsNotificationID);
    }

    public void CancelAllNotificationsLocaly()
    {
        CancelNottificationWithID(freeCoinsNotificationID);
    }
}
