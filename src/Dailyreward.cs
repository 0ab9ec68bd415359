/*
 * Runs a daily login streak. On Awake it compares today's date with the date of the last collected
 * reward and picks the streak day to offer. A next-day visit advances the day, wrapping after 6
 * for other players and after 5 for VIP players. A longer gap, or a stored date later than today,
 * restarts at 1, and a same-day visit shows nothing. ShowDailyRewardPopup plays the matching
 * animation. CollectDailyReward pays the coins, stores the date and day, then refreshes the
 * level-select coin text and hides the popup on a timed sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Dailyreward : MonoBehaviour {
    public DateTime lastDailyDate;
    public int lastRewardValue;

    public Animator dailyPopupAnimator;
    public Animator dailyRewardsAnimator;

    private void Awake() {
        // A first launch records today with streak day 0 and shows no popup, so the first offer
        // comes on a later day.
        if (!PlayerPrefs.HasKey("Daily")) {
            lastDailyDate = DateTime.Now;
            lastRewardValue = 0;
            PlayerPrefs.SetString("Daily", lastDailyDate.ToShortDateString());
            PlayerPrefs.SetInt("LastRewardValue", 0);
            PlayerPrefs.Save();
        } else {
            lastRewardValue = PlayerPrefs.GetInt("LastRewardValue");
            // The date is stored as ToShortDateString text. If it does not parse, today is used,
            // which counts as a same-day visit and shows nothing.
            bool res = DateTime.TryParse(PlayerPrefs.GetString("Daily"), out lastDailyDate);

            if(!res) {
                lastDailyDate = DateTime.Now;
            }

            bool saved = true;

            // Streak values change only in memory here and are saved when the reward is collected,
            // so reopening before collecting offers the same day again.
            if (DateTime.Now.Date == lastDailyDate.Date.AddDays(1)) {
                // For example, day 6 wraps to 1 on a next-day visit for a non-VIP player, and day
                // 5 wraps to 1 for a VIP player.
                if ((lastRewardValue < 6 && !GlobalVariables.isVIP) ||
                (lastRewardValue < 5 && GlobalVariables.isVIP)) {
                    lastRewardValue++;
                } else {
                    lastRewardValue = 1;
                }

                saved = false;
            } else if(DateTime.Now.Date > lastDailyDate.Date.AddDays(1)) {
                lastRewardValue = 1;
                saved = false;
            } else if(DateTime.Now.Date < lastDailyDate.Date) {
                lastRewardValue = 1;
                saved = false;
            }

            if(lastRewardValue > 0 && !saved) {
                ShowDailyRewardPopup(lastRewardValue);
            }
        }
    }

    /// <summary>
    /// Animation state names are built from the day number, with an "IsVip" suffix for VIP players,
    /// such as "Day3IsVip".
    /// </summary>
    public void ShowDailyRewardPopup(int rewardValue) {
        dailyPopupAnimator.gameObject.SetActive(true);

        dailyPopupAnimator.Play("ShowMenu", 0, 0f);

        if (GlobalVariables.isVIP) {
            dailyRewardsAnimator.Play("Day" + rewardValue.ToString() + "IsVip", 0, 0f);
        } else {
            dailyRewardsAnimator.Play("Day" + rewardValue.ToString(), 0, 0f);
        }
    }

    public void CollectDailyReward() {
        StartCoroutine("CollectRewardCoroutine");
    }

    /// <summary>
    /// Plays the collect animation and pays the coins for the current day, where values outside 1
    /// to 6 pay nothing. The date and day are saved before the first wait. The three 0.7-second
    /// waits use scaled game time.
    /// </summary>
    private IEnumerator CollectRewardCoroutine() {
        if (GlobalVariables.isVIP) {
            dailyRewardsAnimator.Play("Day" + lastRewardValue.ToString() + "CollectIsVip", 0, 0f);
        } else {
            dailyRewardsAnimator.Play("Day" + lastRewardValue.ToString() + "Collect", 0, 0f);
        }

        switch (lastRewardValue) {
            case 1:
                CoinsManager.coinsManager.EarnCoins(500);
                break;

            case 2:
                CoinsManager.coinsManager.EarnCoins(1000);
                break;

            case 3:
                CoinsManager.coinsManager.EarnCoins(2000);
                break;

            case 4:
                CoinsManager.coinsManager.EarnCoins(4000);
                break;

            case 5:
                CoinsManager.coinsManager.EarnCoins(6000);
                break;

            case 6:
                CoinsManager.coinsManager.EarnCoins(10000);
                break;
        }

        lastDailyDate = DateTime.Now;
        PlayerPrefs.SetString("Daily", lastDailyDate.ToShortDateString());
        PlayerPrefs.SetInt("LastRewardValue", lastRewardValue);
        PlayerPrefs.Save();

        yield return new WaitForSeconds(.7f);

        SoundManager.Instance.Play_CoinsWon();

        LevelSelectManager.levelSelectManager.RefreshCoinsText(CoinsManager.coins.ToString());
        yield return new WaitForSeconds(.7f);

        dailyPopupAnimator.Play("HideMenu", 0, 0f);

        yield return new WaitForSeconds(.7f);

        dailyPopupAnimator.gameObject.SetActive(false);
    }
}
