/*
 * Fills the achievement popup with the given icon, name and coin reward, then restarts the first
 * child's "ShowAchievement" animation from its beginning so each unlock plays it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementUnlocked : MonoBehaviour
{
    public Image achievementIcon;
    public Text achievementText;
    public Text rewardText;

	public void ShowAchievement(Sprite achievementSprite, string achievementName, int achievementAmount)
    {
        achievementIcon.sprite = achievementSprite;
        achievementText.text = achievementName;
        rewardText.text = achievementAmount.ToString() + " coins";
        transform.GetChild(0).GetComponent<Animator>().Play("ShowAchievement", 0, 0);
    }
}
