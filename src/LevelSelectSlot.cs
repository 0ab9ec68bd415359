/*
 * Handles one casino slot on the level-select screen. Awake looks up its unlock level by
 * slotIndex, then hides or labels the lock overlay. Taps reach LevelSelectManager only once the
 * player's level meets that unlock level; locked taps get sound and animation feedback instead.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LevelSelectSlot : MonoBehaviour
{
    public int unlockLevel;
    public int slotIndex;
    public GameObject levelUnlockObject;

    void Awake()
    {
        unlockLevel = GlobalVariables.globalVariables.configSO.casinoUnlockLevels[slotIndex];

        // Slots 0 to 4 show their required level while locked; later locked slots get an empty
        // label.
        if (PlayerLevelingManager.playerLevel >= unlockLevel)
        {
            UnlockSlot();
        }
        else if (slotIndex <= 4)
        {
            levelUnlockObject.transform.Find("AnimationHolder/UnlockText").GetComponent<Text>().text = "LVL " + unlockLevel.ToString();
        }
        else
        {
            levelUnlockObject.transform.Find("AnimationHolder/UnlockText").GetComponent<Text>().text = string.Empty;
        }
    }

    public void UnlockSlot()
    {
        levelUnlockObject.SetActive(false);
    }

    public void SlotSelected()
    {
        // An unlocked slot tapped while canSelectLevel is false matches no branch and does
        // nothing.
        if (PlayerLevelingManager.playerLevel >= unlockLevel && LevelSelectManager.levelSelectManager.canSelectLevel)
        {
            LevelSelectManager.levelSelectManager.SelectLevel(slotIndex);
        }
        else if (PlayerLevelingManager.playerLevel < unlockLevel && slotIndex > 4 && PlayerLevelingManager.playerLevel > GlobalVariables.globalVariables.configSO.casinoUnlockLevels[4])
        {
            // Reached by locked slots after the fifth once the player is strictly above slot 4's
            // unlock level; a player exactly at that level gets only the plain locked feedback.
            // Stopping first restarts the 1.2 second label timer on repeated taps rather than
            // running two copies.
            StopCoroutine("ShowComingSoon");
            StartCoroutine("ShowComingSoon");

            SoundManager.Instance.Play_CardTurnWrong();
            levelUnlockObject.transform.GetChild(0).GetComponent<Animator>().Play("Locked", 0, 0f);
        }
        else if (PlayerLevelingManager.playerLevel < unlockLevel)
        {
            SoundManager.Instance.Play_CardTurnWrong();
            levelUnlockObject.transform.GetChild(0).GetComponent<Animator>().Play("Locked", 0, 0f);
        }
    }

    IEnumerator ShowComingSoon()
    {
        levelUnlockObject.transform.Find("AnimationHolder/UnlockText").GetComponent<Text>().text = "COMING SOON";

        yield return new WaitForSeconds(1.2f);

        levelUnlockObject.transform.Find("AnimationHolder/UnlockText").GetComponent<Text>().text = string.Empty;
    }
}
