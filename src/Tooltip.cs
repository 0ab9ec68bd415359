/*
 * Plays a tooltip's show animation when it is clicked, resets the previously clicked tooltip to
 * Idle, and plays a click sound.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Tooltip : MonoBehaviour
{

    public void ShowTooltip()
    {
        // The Contains check runs first, so any scene whose name includes "Level" uses
        // GameplayManager. Only a scene named exactly "MainMenu" uses LevelSelectManager, and any
        // other scene plays no animation.
        if (SceneManager.GetActiveScene().name.Contains("Level"))
        {
            if (GameplayManager.Instance.lastClickedAchievementTooltip != null)
            {
                // Layer 0 and normalized time 0 restart the state from its first frame; clicking
                // the same tooltip twice resets it to Idle, then replays ShowTooltip.
                GameplayManager.Instance.lastClickedAchievementTooltip.transform.Find("AnimationHolder").GetComponent<Animator>().Play("Idle",0,0);            
            }
            transform.Find("AnimationHolder").GetComponent<Animator>().Play("ShowTooltip",0,0);
            GameplayManager.Instance.lastClickedAchievementTooltip = gameObject;

           
        }
        else if (SceneManager.GetActiveScene().name == "MainMenu")
        {
            if (LevelSelectManager.levelSelectManager.lastClickedAchievementTooltip != null)
            {
                LevelSelectManager.levelSelectManager.lastClickedAchievementTooltip.transform.Find("AnimationHolder").GetComponent<Animator>().Play("Idle",0, 0);
            }
            transform.Find("AnimationHolder").GetComponent<Animator>().Play("ShowTooltip",0, 0);
            LevelSelectManager.levelSelectManager.lastClickedAchievementTooltip = gameObject;
        }



        SoundManager.Instance.Play_ButtonClick();
    }

    public void UnlockAchievement()
    {
        // Find returns null when no child named Shadow exists, and this call then throws.
        transform.Find("Shadow").gameObject.SetActive(false);
    }
}
