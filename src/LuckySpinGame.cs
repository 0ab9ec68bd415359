/*
 * Runs the lucky-spin wheel mini-game. From the main menu it gives five spins at a fixed bet of
 * 10; from gameplay it uses GameplayManager's spin counter and per-line bet. StartGame sets the
 * counters, and Spin starts SpinningCoroutine, which picks a random stop, turns the wheel there
 * and pays the matching Reward as coins, experience or extra spins. When spins run out it closes
 * the game or returns to the slots. Otherwise, in gameplay with auto spin on, AutoSpinCoroutine
 * presses Spin again after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LuckySpinGame : MonoBehaviour
{
    /// <summary>
    /// Wheel angles in degrees around z. The same index selects the prize in rewards, so rewards
    /// needs at least as many entries.
    /// </summary>
    public float[] stopingPoints;
    [System.Serializable]
    public class Reward
    {
        /// <summary>
        /// Checked first among the reward kinds: a positive multiplier pays coins, and diamonds and
        /// spins are skipped.
        /// </summary>
        public int coinsMultiplier;
        public int spins;
        public int diamonds;
        public Reward(int coinsMultiplier, int spins, int diamonds)
        {
            this.coinsMultiplier = coinsMultiplier;
            this.spins = spins;
            this.diamonds = diamonds;
        }
    }
    public Reward[] rewards;
    public int spinsNumber = 5;
    private int rewardIndex = -1;
    public Transform wheelTransform;
    public Animator wheelAnimator;
    public Animator wheelLightsAnimator;
    public Button spinButton;
    public Text spinsNumberText;
    public Text currentBetText;
    public Animator addCoinsAnimator;
    public Animator addExpAnimator;
    public Animator addSpinsAnimator;
    /// <summary>
    /// Snaps the wheel to the angle at rewardIndex; an index outside stopingPoints throws.
    /// </summary>
    public void SetReward(int rewardIndex)
    {
        Quaternion quat = Quaternion.Euler(new Vector3(0, 0, stopingPoints[rewardIndex]));
        wheelTransform.GetComponent<RectTransform>().localRotation = quat;
    }
    public void StartGame()
    {
        if (SceneManager.GetActiveScene().name == "MainMenu")
        {
            spinsNumber = 5;
            // The menu bet is fixed at 10, which is also the base for menu coin prizes.
            currentBetText.text = "10";
            spinsNumberText.text = spinsNumber.ToString();
        }
        else
        {
            spinsNumber = GameplayManager.Instance.luckySpinCounter;
            currentBetText.text = GameplayManager.Instance.perLineBet.ToString();
            spinsNumberText.text = GameplayManager.Instance.luckySpinCounter.ToString();
            if (GameplayManager.Instance.autoSpin)
                StartCoroutine("AutoSpinCoroutine");
        }
    }
    IEnumerator AutoSpinCoroutine()
    {
        yield return new WaitForSeconds(5f);
        spinButton.transform.parent.GetComponent<Animator>().Play("AutoSpin", 0, 0);
        yield return new WaitForSeconds(4f);
        Spin();
    }
    /// <summary>
    /// Ignored when no spins remain. Restarting SpinningCoroutine by name stops any earlier run
    /// first.
    /// </summary>
    public void Spin()
    {
        if (spinsNumber > 0)
        {
            StopCoroutine("SpinningCoroutine");
            StartCoroutine("SpinningCoroutine");
        }
    }
    IEnumerator SpinningCoroutine()
    {
        // A manual press cancels a pending auto spin.
        StopCoroutine("AutoSpinCoroutine");
        spinButton.transform.parent.GetComponent<Animator>().Play("Idle", 0, 0);
        spinButton.interactable = false;
        // The spin is spent before the outcome is known.
        spinsNumber--;
        spinsNumberText.text = spinsNumber.ToString();
        wheelAnimator.Play("Spin", 0, 0);
        wheelLightsAnimator.Play("Spin", 0, 0);
        transform.Find("AnimationHolder/StoppingPoint").GetComponent<Animator>().Play("Spinning", 0, 0);
        SoundManager.Instance.Play_SpinningWheelSound();
        yield return new WaitForSeconds(3f);


        // The int overload excludes the upper bound, so every stopping point is a valid index and
        // equally likely.
        rewardIndex = Random.Range(0, stopingPoints.Length);
        SetReward(rewardIndex);
        yield return new WaitForSeconds(4f);
        wheelLightsAnimator.Play("Idle", 0, 0);
        spinButton.interactable = true;
        // Only the first reward kind with a positive amount is paid, in the order coins, diamonds,
        // spins.
        if (rewards[rewardIndex].coinsMultiplier > 0)
        {
            addCoinsAnimator.Play("AddCoins", 0, 0);
            SoundManager.Instance.Play_CoinsWon();
            yield return new WaitForSeconds(0.3f);
            if (SceneManager.GetActiveScene().name == "MainMenu")
            {
                CoinsManager.coinsManager.EarnCoins(10 * rewards[rewardIndex].coinsMultiplier);
                LevelSelectManager.levelSelectManager.RefreshCoinsText(CoinsManager.coins.ToString());
            }
            else
            {
                // Coins scale with the current per-line bet: a bet of 20 with multiplier 3 adds
                // 60.
                GameplayManager.Instance.coins += (GameplayManager.Instance.perLineBet * rewards[rewardIndex].coinsMultiplier);
                CoinsManager.coinsManager.EarnCoins(GameplayManager.Instance.perLineBet * rewards[rewardIndex].coinsMultiplier);
                GameplayManager.Instance.RefreshCoinsText(GameplayManager.Instance.coins.ToString());
            }
            yield return new WaitForSeconds(1.2f);
        }
        else if (rewards[rewardIndex].diamonds > 0)
        {
            addExpAnimator.Play("AddExp", 0, 0);
            SoundManager.Instance.Play_DiamondSlot();
            yield return new WaitForSeconds(0.3f);
            if (SceneManager.GetActiveScene().name == "MainMenu")
            {
                // Experience is diamonds times 50 times scatterFactor; 2 diamonds at factor 1 gives
                // 100.
                LevelSelectManager.levelSelectManager.AddExp(rewards[rewardIndex].diamonds * 50 * GlobalVariables.scatterFactor);
            }
            else
            {
                GameplayManager.Instance.AddExp(rewards[rewardIndex].diamonds * 50 * GlobalVariables.scatterFactor);
            }
            yield return new WaitForSeconds(1.2f);
        }
        else if (rewards[rewardIndex].spins > 0)
        {
            addSpinsAnimator.Play("AddSpins", 0, 0);
            SoundManager.Instance.Play_CardTurnCorrect();
            yield return new WaitForSeconds(0.3f);
            spinsNumber += rewards[rewardIndex].spins;
            spinsNumberText.text = spinsNumber.ToString();
        }
        else if (rewards[rewardIndex].coinsMultiplier == 0)
        {
            SoundManager.Instance.Play_CardTurnWrong();
            yield return new WaitForSeconds(1.2f);
        }
        // A won spins prize raises the count, so it can keep the game going.
        if (spinsNumber == 0)
        {
            if (SceneManager.GetActiveScene().name == "MainMenu")
            {
                LevelSelectManager.levelSelectManager.CloseLuckySpinGame();
            }
            else
            {
                GameplayManager.Instance.luckySpin = false;
                GameplayManager.Instance.luckySpinCounter = 0;
                GameplayManager.Instance.ReturnToSlotsFromMiniGame();
            }
        }
        else
        {
            // Auto spin repeats only in gameplay; the menu wheel always waits for a press.
            if (SceneManager.GetActiveScene().name != "MainMenu" && GameplayManager.Instance.autoSpin)
                StartCoroutine("AutoSpinCoroutine");
        }
    }
}
