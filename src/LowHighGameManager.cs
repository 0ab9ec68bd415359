/*
 * Runs a double-or-nothing card gamble on a slot win. StartNewGame takes GameplayManager.totalWin
 * as the stake, removes it from the coin balance and deals 11 cards with values 0 to 3: slots 0 to
 * 5 show earlier cards and slots 6 to 10 are the ones to guess. Each red, black or exact-card
 * press reveals the next hidden card and either multiplies winAmount or zeroes it. The third,
 * fourth and fifth correct guesses can also grant achievement rewards. GamblingFinished credits
 * whatever winAmount remains, stores the last six cards in PlayerPrefs for the next deal's history
 * row, and returns to the slots after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reached through the static Instance. The handlers assume cardsImages has at least 11 entries and
/// cards has four sprites, because card values index straight into cards.
/// </summary>
public class LowHighGameManager : MonoBehaviour
{
    /// <summary>
    /// Sprites indexed by card value 0 to 3. The button handlers count values 0 and 1 as red and
    /// values 2 and 3 as black.
    /// </summary>
    public Sprite[] cards;
    /// <summary>
    /// Current stake. It starts at the slot win, doubles on a correct colour, quadruples on an
    /// exact card, and drops to 0 on any wrong guess.
    /// </summary>
    public int winAmount;
    /// <summary>
    /// Set once the round ends. After that every guess handler ignores presses, even though
    /// GamblingFinished makes the buttons interactable again.
    /// </summary>
    public bool gamblingFinished;
    public Image[] cardsImages;
    [HideInInspector]
    public int[] gameCards;
    /// <summary>
    /// Number of hidden cards revealed this round. The next card to guess is gameCards[openedCards
    /// + 6], and reaching 5 ends the round, so that index never passes 10.
    /// </summary>
    public int openedCards;
    public Text winText;
    public Text redWinText;
    public Text cardWinText;
    /// <summary>
    /// Blocks presses while a card is being revealed. Each guess clears it; EnableGambling restores
    /// it 1.3 seconds later, or it stays false once the round ends.
    /// </summary>
    bool canGamble;
    public Animator openingCardsAnimator;
    public static LowHighGameManager Instance;
    /// <summary>
    /// Set when all five hidden cards are guessed. It makes GamblingFinished play the five-in-a-row
    /// animation and makes WaitForReturnToSlots wait longer before clearing it.
    /// </summary>
    bool fiveInARow;
    /// <summary>
    /// Parent whose children are all expected to carry a Button; EnableButtons and DisableButtons
    /// toggle them together.
    /// </summary>
    Transform buttonsHolder;
    /// <summary>
    /// Copy of GameplayManager.autoSpin, taken in StartNewGame before that flag is turned off for
    /// the gamble.
    /// </summary>
    public bool autoSpin;
    public ParticleSystem winTextParticles;
    /// <summary>
    /// Writes the six cards gameCards[openedCards] through gameCards[openedCards + 5] as a
    /// comma-separated string, so the stored history slides forward by the number of cards
    /// revealed. Example: after two reveals it saves indices 2 to 7, which are four old history
    /// cards followed by the two just opened. SetCards later loads these into slots 0 to 5.
    /// </summary>
    public void SaveOpenedCards()
    {
        string openedCardsString = string.Empty;
        for (int i = openedCards; i < openedCards + 6; i++)
        {
            // The first value gets no leading comma, giving a string such as 3,0,2,1,1,0.
            if (i == openedCards)
                openedCardsString += gameCards[i];
            else
                openedCardsString = openedCardsString + "," + gameCards[i];
        }
        // Saving immediately writes the history to disk instead of waiting for the application to
        // quit.
        PlayerPrefs.SetString("RedBlackCards", openedCardsString);
        PlayerPrefs.Save();
    }
    void Awake()
    {
        // Fixed at 11: six history slots plus five guess slots. Every index used elsewhere relies
        // on this size.
        gameCards = new int[11];
        // The path must match the object hierarchy. If Find returns null, EnableButtons and
        // DisableButtons throw when they loop over it.
        buttonsHolder = transform.Find("AnimationHolder/LowHighPanel/ButtonsHolder");
        Instance = this;
    }
    /// <summary>
    /// Begins a round with the slot win as the stake. The stake leaves the balance through both
    /// CoinsManager and GameplayManager.coins, and only GamblingFinished pays it back. Example: a
    /// totalWin of 100 lowers the balance by 100 and sets winAmount to 100.
    /// </summary>
    public void StartNewGame()
    {
        // Restarts the reveal animator's Idle state from time 0, clearing the previous round's
        // reveal state.
        openingCardsAnimator.Play("Idle", 0, 0);
        canGamble = true;
        CoinsManager.coinsManager.SpendCoins(GameplayManager.Instance.totalWin);
        GameplayManager.Instance.coins -= GameplayManager.Instance.totalWin;
        autoSpin = GameplayManager.Instance.autoSpin;
        // Auto spin stays off during the gamble; its earlier value is kept in the autoSpin field.
        GameplayManager.Instance.autoSpin = false;
        // Cards are dealt before winAmount and openedCards are reset, which works because SetCards
        // reads neither.
        SetCards();
        winAmount = GameplayManager.Instance.totalWin;
        openedCards = 0;
        gamblingFinished = false;
        // Shows the stake and both possible payouts before the first guess.
        RefreshTexts();

    }

    /// <summary>
    /// Fills gameCards and the matching images. With no saved history, all 11 cards are random.
    /// Otherwise the saved string fills the first slots and five fresh cards fill slots 6 to 10.
    /// Random.Range with int arguments excludes the upper bound, so every drawn value is 0 to 3.
    /// </summary>
    public void SetCards()
    {
        if (!PlayerPrefs.HasKey("RedBlackCards"))
        {
            for (int i = 0; i < 11; i++)
            {
                int cardValue = Random.Range(0, 4);
                gameCards[i] = cardValue;
                cardsImages[i].sprite = cards[cardValue];
            }
        }
        else
        {
            // Expects the six values that SaveOpenedCards writes. A non-numeric entry makes
            // int.Parse throw, and any entries beyond six are overwritten by the random cards
            // dealt next.
            string[] orderedCardsString = PlayerPrefs.GetString("RedBlackCards").Split(',');
            for (int i = 0; i < orderedCardsString.Length; i++)
            {
                gameCards[i] = int.Parse(orderedCardsString[i]);
                cardsImages[i].sprite = cards[gameCards[i]];
            }
            // Only the five hidden cards are redrawn, so the history row is the one carried over
            // from the previous round.
            for (int i = 0; i < 5; i++)
            {
                int cardValue = Random.Range(0, 4);
                gameCards[i + 6] = cardValue;
                cardsImages[i + 6].sprite = cards[cardValue];
            }
        }
    }
    /// <summary>
    /// Re-arms guessing after a correct guess that is not the last. The 1.3 second wait lets the
    /// reveal play before another press is accepted.
    /// </summary>
    IEnumerator EnableGambling()
    {
        yield return new WaitForSeconds(1.3f);
        canGamble = true;
        EnableButtons();
    }
    /// <summary>
    /// Guesses that the next hidden card is red. A hit doubles winAmount, advances openedCards and
    /// checks achievements; a miss zeroes winAmount and ends the round. BlackButtonPressed and
    /// CardButtonPressed follow the same steps.
    /// </summary>
    public void RedButtonPressed()
    {
        if (!gamblingFinished && canGamble)
        {
            // Cleared before anything else, so a second press during the reveal is ignored.
            canGamble = false;
            DisableButtons();
            SoundManager.Instance.Play_CardTurn();
            // Animator states are named Card1 to Card5 after the card about to be revealed; with
            // openedCards at 0 this plays Card1.
            openingCardsAnimator.Play("Card"+ (openedCards + 1), 0, 0);
            if (gameCards[openedCards + 6] == 0 || gameCards[openedCards + 6] == 1) //If it is red
            {
                
                // Example: a stake of 100 becomes 200, and the texts then offer 400 for a colour
                // or 800 for a card.
                winAmount *= 2;
                openedCards++;
                winTextParticles.Play();
                RefreshTexts();
                SoundManager.Instance.Play_CardTurnCorrect();



                // Checked after openedCards is incremented. The third, fourth and fifth correct
                // guesses in a round unlock achievements (3, 0), (3, 1) and (3, 2), each paid only
                // if it was not already unlocked.
                if (openedCards == 3)
                {
                    
                    if (!GameplayManager.Instance.AchievementIsAlreadyUnlocked(3, 0))
                    {
                        GameplayManager.Instance.UnlockAchievement(3, 0);
                        // Non-VIP players receive the configured reward unchanged.
                        if(GlobalVariables.isVIP == false)
                        {
                            GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.cardsInRowGuessedSprites[0],
                                GlobalVariables.globalVariables.configSO.cardsInRowGuessedStrings[0],
                                GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[0]);

                            GameplayManager.Instance.coins += GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[0];
                            CoinsManager.coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[0]);
                        }
                        else
                        {
                            // VIP players get 10 percent more, truncated by the int cast: a
                            // configured 15 gives 16.5 and pays 16.
                            int reward = (int)(GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[0] * 1.1f);
                            GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.cardsInRowGuessedSprites[0],
                                GlobalVariables.globalVariables.configSO.cardsInRowGuessedStrings[0],
                                reward);

                            GameplayManager.Instance.coins += reward;
                            CoinsManager.coinsManager.EarnCoins(reward);
                        }
                        // Refreshed after either branch so the shown balance includes the
                        // achievement reward.
                        GameplayManager.Instance.RefreshCoinsText(GameplayManager.Instance.coins.ToString());
                    }
                    
                }
                else if (openedCards == 4)
                {
                    
                    if (!GameplayManager.Instance.AchievementIsAlreadyUnlocked(3, 1))
                    {
                        GameplayManager.Instance.UnlockAchievement(3, 1);
                        if(GlobalVariables.isVIP == false)
                        {
                            GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.cardsInRowGuessedSprites[1],
                                GlobalVariables.globalVariables.configSO.cardsInRowGuessedStrings[1],
                                GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[1]);

                            GameplayManager.Instance.coins += GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[1];
                            CoinsManager.coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[1]);
                        }
                        else
                        {
                            int reward = (int)(GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[1] * 1.1f);
                            GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.cardsInRowGuessedSprites[1],
                                GlobalVariables.globalVariables.configSO.cardsInRowGuessedStrings[1],
                                reward);

                            GameplayManager.Instance.coins += reward;
                            CoinsManager.coinsManager.EarnCoins(reward);
                        }
                        GameplayManager.Instance.RefreshCoinsText(GameplayManager.Instance.coins.ToString());
                    }
                    
                }
                // A separate if rather than else-if. Reaching five ends the round after its
                // achievement check instead of re-arming guessing.
                if (openedCards == 5)
                {
                    if (!GameplayManager.Instance.AchievementIsAlreadyUnlocked(3, 2))
                    {
                        GameplayManager.Instance.UnlockAchievement(3, 2);
                        if(GlobalVariables.isVIP == false)
                        {
                            GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.cardsInRowGuessedSprites[2],
                                GlobalVariables.globalVariables.configSO.cardsInRowGuessedStrings[2],
                                GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[2]);

                            GameplayManager.Instance.coins += GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[2];
                            CoinsManager.coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[2]);
                        }
                        else
                        {
                            int reward = (int)(GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[2] * 1.1f);
                            GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.cardsInRowGuessedSprites[2],
                                GlobalVariables.globalVariables.configSO.cardsInRowGuessedStrings[2],
                                reward);

                            GameplayManager.Instance.coins += reward;
                            CoinsManager.coinsManager.EarnCoins(reward);
                        }
                        GameplayManager.Instance.RefreshCoinsText(GameplayManager.Instance.coins.ToString());
                    }
                    // Set before GamblingFinished, which reads it to choose the animation and the
                    // return delay.
                    fiveInARow = true;
                    GamblingFinished();
                }
                else
                {
                    // Any count below five keeps the round going once the reveal delay passes.
                    StartCoroutine("EnableGambling");
                }
            }
            else
            {

                SoundManager.Instance.Play_CardTurnWrong();
                // A miss forfeits the whole stake, so GamblingFinished then sets totalWin to 0.
                winAmount = 0;
                // The missed card still counts as opened, so the saved history includes it.
                openedCards++;
                SaveOpenedCards();
                GamblingFinished();
            }
        }
    }
    /// <summary>
    /// Same flow as RedButtonPressed, but it wins on values 2 and 3.
    /// </summary>
    public void BlackButtonPressed()
    {
        if (!gamblingFinished && canGamble)
        {
            canGamble = false;
            DisableButtons();
            SoundManager.Instance.Play_CardTurn();
            openingCardsAnimator.Play("Card" + (openedCards + 1), 0, 0);
            if (gameCards[openedCards + 6] == 2 || gameCards[openedCards + 6] == 3)
            {
                SoundManager.Instance.Play_CardTurnCorrect();
                
                winAmount *= 2;
                openedCards++;
                winTextParticles.Play();
                RefreshTexts();
                if (openedCards == 3)
                {
                    
                    if (!GameplayManager.Instance.AchievementIsAlreadyUnlocked(3, 0))
                    {
                        GameplayManager.Instance.UnlockAchievement(3, 0);
                        if(GlobalVariables.isVIP == false)
                        {
                            GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.cardsInRowGuessedSprites[0],
                                GlobalVariables.globalVariables.configSO.cardsInRowGuessedStrings[0],
                                GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[0]);

                            GameplayManager.Instance.coins += GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[0];
                            CoinsManager.coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[0]);
                        }
                        else
                        {
                            int reward = (int)(GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[0] * 1.1f);
                            GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.cardsInRowGuessedSprites[0],
                                GlobalVariables.globalVariables.configSO.cardsInRowGuessedStrings[0],
                                reward);

                            GameplayManager.Instance.coins += reward;
                            CoinsManager.coinsManager.EarnCoins(reward);
                        }
                        GameplayManager.Instance.RefreshCoinsText(GameplayManager.Instance.coins.ToString());
                    }
                    
                }
                else if (openedCards == 4)
                {
                    if (!GameplayManager.Instance.AchievementIsAlreadyUnlocked(3, 1))
                    {
                        GameplayManager.Instance.UnlockAchievement(3, 1);
                        if(GlobalVariables.isVIP == false)
                        {
                            GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.cardsInRowGuessedSprites[1],
                                GlobalVariables.globalVariables.configSO.cardsInRowGuessedStrings[1],
                                GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[1]);

                            GameplayManager.Instance.coins += GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[1];
                            CoinsManager.coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[1]);
                        }
                        else
                        {
                            int reward = (int)(GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[1] * 1.1f);
                            GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.cardsInRowGuessedSprites[1],
                                GlobalVariables.globalVariables.configSO.cardsInRowGuessedStrings[1],
                                reward);

                            GameplayManager.Instance.coins += reward;
                            CoinsManager.coinsManager.EarnCoins(reward);
                        }
                        GameplayManager.Instance.RefreshCoinsText(GameplayManager.Instance.coins.ToString());
                    }
                    
                }
                if (openedCards == 5)
                {
                    if (!GameplayManager.Instance.AchievementIsAlreadyUnlocked(3, 2))
                    {
                        GameplayManager.Instance.UnlockAchievement(3, 2);
                        if(GlobalVariables.isVIP == false)
                        {
                            GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.cardsInRowGuessedSprites[2],
                                GlobalVariables.globalVariables.configSO.cardsInRowGuessedStrings[2],
                                GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[2]);

                            GameplayManager.Instance.coins += GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[2];
                            CoinsManager.coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[2]);
                        }
                        else
                        {
                            int reward = (int)(GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[2] * 1.1f);
                            GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.cardsInRowGuessedSprites[2],
                                GlobalVariables.globalVariables.configSO.cardsInRowGuessedStrings[2],
                                reward);

                            GameplayManager.Instance.coins += reward;
                            CoinsManager.coinsManager.EarnCoins(reward);
                        }
                        GameplayManager.Instance.RefreshCoinsText(GameplayManager.Instance.coins.ToString());
                    }
                    fiveInARow = true;
                    GamblingFinished();
                }
                else
                {
                    StartCoroutine("EnableGambling");
                }
            }
            else
            {
                SoundManager.Instance.Play_CardTurnWrong();
                winAmount = 0;

                openedCards++;
                SaveOpenedCards();
                GamblingFinished();
            }
        }
    }
    /// <summary>
    /// Guesses the exact value of the next hidden card. cardIndex is compared directly with the
    /// stored value, so each button must pass 0 to 3 in the same order as the cards sprites. A hit
    /// multiplies winAmount by 4, so 100 becomes 400.
    /// </summary>
    public void CardButtonPressed(int cardIndex)
    {
        if (!gamblingFinished && canGamble)
        {
            canGamble = false;
            DisableButtons();
            SoundManager.Instance.Play_CardTurn();
            openingCardsAnimator.Play("Card" + (openedCards + 1), 0, 0);
            if (gameCards[openedCards + 6] == cardIndex)
            {
                
                SoundManager.Instance.Play_CardTurnCorrect();
                winAmount *= 4;
                openedCards++;
                winTextParticles.Play();
                RefreshTexts();
                if (openedCards == 3)
                {
                    
                    if (!GameplayManager.Instance.AchievementIsAlreadyUnlocked(3, 0))
                    {
                        GameplayManager.Instance.UnlockAchievement(3, 0);
                        if(GlobalVariables.isVIP == false)
                        {
                            GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.cardsInRowGuessedSprites[0],
                                GlobalVariables.globalVariables.configSO.cardsInRowGuessedStrings[0],
                                GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[0]);

                            GameplayManager.Instance.coins += GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[0];
                            CoinsManager.coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[0]);
                        }
                        else
                        {
                            int reward = (int)(GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[0] * 1.1f);
                            GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.cardsInRowGuessedSprites[0],
                                GlobalVariables.globalVariables.configSO.cardsInRowGuessedStrings[0],
                                reward);

                            GameplayManager.Instance.coins += reward;
                            CoinsManager.coinsManager.EarnCoins(reward);
                        }
                        GameplayManager.Instance.RefreshCoinsText(GameplayManager.Instance.coins.ToString());
                    }
                    
                }
                else if (openedCards == 4)
                {
                    if (!GameplayManager.Instance.AchievementIsAlreadyUnlocked(3, 1))
                    {
                        GameplayManager.Instance.UnlockAchievement(3, 1);
                        if(GlobalVariables.isVIP == false)
                        {
                            GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.cardsInRowGuessedSprites[1],
                                GlobalVariables.globalVariables.configSO.cardsInRowGuessedStrings[1],
                                GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[1]);

                            GameplayManager.Instance.coins += GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[1];
                            CoinsManager.coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[1]);
                        }
                        else
                        {
                            int reward = (int)(GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[1] * 1.1f);
                            GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.cardsInRowGuessedSprites[1],
                                GlobalVariables.globalVariables.configSO.cardsInRowGuessedStrings[1],
                                reward);

                            GameplayManager.Instance.coins += reward;
                            CoinsManager.coinsManager.EarnCoins(reward);
                        }
                        GameplayManager.Instance.RefreshCoinsText(GameplayManager.Instance.coins.ToString());
                    }
                    
                }
                if (openedCards == 5)
                {
                    if (!GameplayManager.Instance.AchievementIsAlreadyUnlocked(3, 2))
                    {
                        GameplayManager.Instance.UnlockAchievement(3, 2);
                        if (GlobalVariables.isVIP == false)
                        {
                            GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.cardsInRowGuessedSprites[2],
                                GlobalVariables.globalVariables.configSO.cardsInRowGuessedStrings[2],
                                GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[2]);

                            GameplayManager.Instance.coins += GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[2];
                            CoinsManager.coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[2]);
                        }
                        else
                        {
                            int reward = (int)(GlobalVariables.globalVariables.configSO.cardsInRowGuessedRewards[2] * 1.1f);
                            GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.cardsInRowGuessedSprites[2],
                                GlobalVariables.globalVariables.configSO.cardsInRowGuessedStrings[2],
                                reward);

                            GameplayManager.Instance.coins += reward;
                            CoinsManager.coinsManager.EarnCoins(reward);
                        }
                        GameplayManager.Instance.RefreshCoinsText(GameplayManager.Instance.coins.ToString());
                    }
                    
                    fiveInARow = true;
                    GamblingFinished();
                }
                else
                {
                    StartCoroutine("EnableGambling");
                }
            }
            else
            {
                SoundManager.Instance.Play_CardTurnWrong();
                winAmount = 0;
                openedCards++;
                SaveOpenedCards();
                GamblingFinished();
            }
        }
    }
    /// <summary>
    /// Ends the round after a miss, a fifth hit or a cash-out. It blocks further guesses, credits
    /// any remaining winAmount to both coin stores, records the result in totalWin, saves the
    /// history row and schedules the return to the slots. Example: cashing out at 800 adds 800 to
    /// the balance that StartNewGame lowered by the original 100.
    /// </summary>
    public void GamblingFinished()
    {
        ZenvirixCMS.Instance.IsInterstitialAvailable(ZenvirixCMS.doubleCoinsExitInterstitial);
        gamblingFinished = true;
        canGamble = false;
        // Buttons are re-enabled for the next round; gamblingFinished keeps them from acting until
        // StartNewGame clears it.
        EnableButtons();
        if (fiveInARow)
            GameplayManager.Instance.PlayFiveInARowAnimation();
        if (winAmount > 0)
        {
            GameplayManager.Instance.coins += winAmount;
            CoinsManager.coinsManager.EarnCoins(winAmount);
            GameplayManager.Instance.totalWin = winAmount;
        }
        else
            GameplayManager.Instance.totalWin = 0;
        
        // Saves from the current openedCards, so cards revealed this round move into the next
        // history row. With no reveals, the same six history cards are stored again.
        SaveOpenedCards();
        StartCoroutine("WaitForReturnToSlots");
    }
    /// <summary>
    /// Gives the result time to show, waiting longer after a five-in-a-row animation. It then
    /// clears fiveInARow so the next round starts without it.
    /// </summary>
    IEnumerator WaitForReturnToSlots()
    {
        if (fiveInARow)
            yield return new WaitForSeconds(2.6f);
        else
            yield return new WaitForSeconds(1.1f);
        fiveInARow = false;
        GameplayManager.Instance.ReturnToSlotsFromMiniGame();
    }
    /// <summary>
    /// Works only while canGamble is true, so it is refused during a card reveal and after the
    /// round has ended. It keeps the current winAmount.
    /// </summary>
    public void CashOutButton()
    {
        if(canGamble)
        {
            SoundManager.Instance.Play_ButtonClick();
            GamblingFinished();
        }
    }
    /// <summary>
    /// Shows the stake and what a correct colour (x2) or card (x4) guess would pay next. With a
    /// stake of 50, the texts read 50, 100 and 200.
    /// </summary>
    public void RefreshTexts()
    {
        winText.text = winAmount.ToString();
        redWinText.text = (winAmount * 2).ToString();
        cardWinText.text = (winAmount * 4).ToString();
    }
    public void EnableButtons()
    {
        foreach(Transform child in buttonsHolder)
        {
            // If a child has no Button component, GetComponent returns null and this assignment
            // throws.
            child.GetComponent<Button>().interactable = true;
        }

    }
    public void DisableButtons()
    {
        foreach (Transform child in buttonsHolder)
        {
            child.GetComponent<Button>().interactable = false;
        }
    }
}
