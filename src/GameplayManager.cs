/*
 * Runs one slot-machine scene: builds reel columns from a per-column row count, shows symbols from
 * five symbol strips, scores paylines, and chains free, auto and lucky spins with popups,
 * achievements and coin rewards. StartSpinning charges the bet and picks stop positions with
 * SetSlotMachine. StopSpinningCoroutine then settles each column through SetOneSlot, scores with
 * CheckLinesForWin and decides what runs next. Coroutines share flags such as canSpin, spinning,
 * freeSpin, autoSpin and levelUpOpen, and re-check them after their waits. Coin changes go to both
 * the coins field and CoinsManager, and bet and line choices persist in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

/// <summary>
/// Awake reads the static state of GlobalVariables, CoinsManager, PlayerLevelingManager and
/// SoundManager, so those must already hold values when this scene starts. The public fields are
/// Unity-serialized scene references and tuning values.
/// </summary>
public class GameplayManager : MonoBehaviour
{
	/// <summary>
	/// Indexed by column. Awake activates the holder whose row count matches rowsByColumn for that
	/// column and leaves the other array's entry inactive.
	/// </summary>
	public GameObject[] columns3Rows;
	public GameObject[] columns4Rows;

	/// <summary>
	/// One Animator per activated column, taken from child 0 of the chosen holder, in column order.
	/// Spin, FinishSpinning and Idle are driven through these.
	/// </summary>
	public List<Animator> slotsColumns;
	/// <summary>
	/// Symbol ids currently showing, indexed [column][row]. The scoring, near-miss and scatter
	/// checks read this grid, and row 1 is the middle row that the currentMiddleLineIndex fields
	/// point at on each strip.
	/// </summary>
	public List <List<int>> slotMachine; // <column<row>>
	/// <summary>
	/// Same shape as slotMachine plus one extra entry per column (added in Awake). For three-row
	/// columns, entry 3 holds the strip symbol two places past the middle index.
	/// </summary>
	public List<List<int>> slotMachineAnimationState;
	/// <summary>
	/// Image per grid cell plus one extra per column, filled in Awake in reverse child order, so
	/// entry k is child (rows - 1 - k) and the last entry is child rows.
	/// </summary>
	public List<List<Image>> slotMachineImages; // <column<images in column>>
	/// <summary>
	/// Indexed by symbol id, so every value stored in the reel arrays must be a valid index here.
	/// </summary>
	public List<Sprite> slotMachineSprites;
	public bool canSpin;
	/// <summary>
	/// True only between StartSpinning and StopSpinning. StopSpinning clears it first, so the stop
	/// button and the delayed auto-stop cannot both start the stopping coroutine.
	/// </summary>
	private bool spinning;

	public Text coinsText;
	public Text currentBetText;
	public Text roundWonText;
	public Text totalBetText;

	/// <summary>
	/// Local copy of CoinsManager.coins taken in Awake. Every credit or debit here is paired with
	/// an EarnCoins or SpendCoins call so both stay in step.
	/// </summary>
	public int coins;
	public int currentBet;
	/// <summary>
	/// Always one of the values in betsPerLine, because SetBetPerLine and SetMaxBet deselect the
	/// current offer with Array.IndexOf on this value.
	/// </summary>
	public int perLineBet;
	public int maxBet;
	/// <summary>
	/// Recomputed as linesPlaying times perLineBet whenever either changes. Example: 20 lines at 5
	/// per line gives 100, the amount StartSpinning deducts.
	/// </summary>
	public int totalBet;

	/// <summary>
	/// Each entry is one payline of five (column, row) points. x selects the column and y the row
	/// in slotMachine and slotMachineImages, and only rows 0 to 2 are used.
	/// </summary>
	public List<Vector2[]> lines;

	public Text currentLinesPlayingText;
	/// <summary>
	/// Child i of betOffersHolder stands for entry i. The chosen index is saved under
	/// BetPerLineIndex, and Awake hides children above GlobalVariables.maxBetPerLineIndex.
	/// </summary>
	public int[] betsPerLine = { 1, 2, 3, 5, 10, 20, 30, 50, 75, 100, 125, 150, 200, 250, 500 };
	/// <summary>
	/// Maps a symbol id to the payout table CalculateWinForSign uses. Awake fills it so symbol n
	/// uses type n+1, which makes 10 the wild-style symbol table, 11 the free-spin count table and
	/// 12 the lucky-spin count table.
	/// </summary>
	public BetTypes[] betTypesBySigns;
	/// <summary>
	/// The first SetNumberOfLinesPrayerIsGamblingOn call (from Awake) only sets this flag. Later
	/// calls also close the line menu and redraw the played lines.
	/// </summary>
	private bool firstTimeLinesSet;
	/// <summary>
	/// Same role for SetBetPerLine: the Awake call sets it, later calls also toggle the bet menu.
	/// </summary>
	private bool firstTimeBetSet;
	public Animator claimTokensAnimator;

	/// <summary>
	/// Payout table ids, numbered 1 to 13 so symbol id n lines up with type n+1 through
	/// betTypesBySigns.
	/// </summary>
	public enum BetTypes
	{
		type1 = 1,
		type2 = 2,
		type3 = 3,
		type4 = 4,
		type5 = 5,
		type6 = 6,
		type7 = 7,
		type8 = 8,
		type9 = 9,
		type10 = 10,
		type11 = 11,
		type12 = 12,
		type13 = 13
	}

	public GameObject gameplayMenu;
	public GameObject redBlackCardGame;
	public GameObject spinningGame;

	/// <summary>
	/// Symbol strips, one per column. A settled column shows three consecutive entries centred on a
	/// middle index, wrapping from the last entry to the first.
	/// </summary>
	public int[] reel1;
	public int[] reel2;
	public int[] reel3;
	public int[] reel4;
	public int[] reel5;
	/// <summary>
	/// Only the first linesPlaying entries of lines are scored. The value also selects the line
	/// offer child as childCount minus linesPlaying.
	/// </summary>
	public int linesPlaying = 1;
	public int bonusExpAmount = 10;

	public GameObject[] casinoLinesButtons;

	public static GameplayManager Instance;
	/// <summary>
	/// Strip position of column 1's middle row. It moves forward by one on each
	/// SpinningChangeImagesEvent while slotSpinning1 is true and is set to finishingIndices[0] when
	/// the column stops; the other four fields do the same for their columns.
	/// </summary>
	private int currentMiddleLineIndex1;
	private int currentMiddleLineIndex2;
	private int currentMiddleLineIndex3;
	private int currentMiddleLineIndex4;
	private int currentMiddleLineIndex5;
	/// <summary>
	/// perLineBet captured at spin start. CalculateWinForSign multiplies by this value, so a bet
	/// change after the spin starts does not alter the line payouts.
	/// </summary>
	public int betPerLineWhileSpinning;
	/// <summary>
	/// Set when scatters award free spins; whichever continuation plays the free-spin animation
	/// first clears it, so the animation shows once per award.
	/// </summary>
	private bool playFreeSpinAnimation;
	public GameObject freeSpinAnimationHolder;
	/// <summary>
	/// Counts winning spins in a row within this scene and resets on any losing spin; seven reaches
	/// special achievement 2 for VIP players.
	/// </summary>
	private int sevenWinsInRowCounter;
	/// <summary>
	/// Counts losing spins in a row and resets on any win; ten reaches special achievement 3 for
	/// VIP players. Neither counter is saved.
	/// </summary>
	private int loseTenTimesInRowCounter;
	public enum SpinButtonStates
	{
		Spin,
		Stop,
		FreeSpin,
		StopAutoSpin
	}
	/// <summary>
	/// While true, SpinningChangeImagesEvent advances column 1's strip after each redraw.
	/// StopSpinningCoroutine clears it just before settling the column.
	/// </summary>
	private bool slotSpinning1;
	private bool slotSpinning2;
	private bool slotSpinning3;
	private bool slotSpinning4;
	private bool slotSpinning5;

	/// <summary>
	/// One hit count per payline, written by CheckLinesForWin. It is zero for lines that paid
	/// nothing or are not played, and the win-line coroutines draw only lines above zero.
	/// </summary>
	private List<int> hitsPerLine;
	public Transform linesIndicatorsHolder;

	/// <summary>
	/// Payout of the last scored spin. Level-up, new-casino and mini-game returns read it to decide
	/// whether to open the double-game window and pause.
	/// </summary>
	public int totalWin;

	/// <summary>
	/// Set, not added, from CalculateWinForSign(12, hits): 3 hits gives 1, 4 gives 2, 5 or more
	/// gives 5.
	/// </summary>
	public int luckySpinCounter;
	public Text coinsNumberText;
	public Text coinsRewardCountDownText;
	public Text playerLevelText;
	public Image experienceProgressBar;
	public Animator spinAddExpAnimator;
	/// <summary>
	/// Set by AddExpCoroutine when a level is gained while the spinning game is closed. The
	/// spin-end continuation shows the level-up panel and clears it.
	/// </summary>
	private bool shouldShowLevelUp;

	public bool autoSpin;
	public int autoSpinCounter;
	public Text autoSpinCounterText;

	/// <summary>
	/// While true, StartSpinning skips the coin check and deduction. CheckForLuckySpinsAndBonusExp
	/// sets it whenever freeSpinCounter is above zero.
	/// </summary>
	public bool freeSpin;
	public int freeSpinCounter;
	public Text freeSpinCounterText;

	/// <summary>
	/// Set when scatters of symbol 12 award lucky spins. While true, StartSpinning, StartAutoSpin
	/// and the auto-spin menu refuse to act.
	/// </summary>
	public bool luckySpin;

	public enum AutoSpinButtonStates
	{
		AutoSpin,
		SpinsLeft,
		FreeSpinsLeft
	}

	/// <summary>
	/// Shared by ShowLine, ShowNotLine and their coroutines. Each call stops both coroutines before
	/// changing it, since a running one would read the new index.
	/// </summary>
	private int showingLineIndex;
	public Animator lineSetAnimator;
	public Animator betSetAnimator;
	public Animator autoSpinSetAnimator;
	/// <summary>
	/// The line, bet and auto-spin menus are exclusive: opening one through its toggle hides the
	/// other two.
	/// </summary>
	private bool lineSetOpen;
	private bool betSetOpen;
	private bool autoSpinOpen;
	public Transform linesOffersHolder;
	public Transform betOffersHolder;
	public SpinButton spinButton;
	public AutoSpinButton autoSpinButton;
	public GameObject levelUpHolder;
	public Text levelUnlockLevelNumberText;
	/// <summary>
	/// Blocks StartSpinning and the free/auto continuations. ShowLevelUp sets it, and it is cleared
	/// by HideLevelUpCoroutine when no casino unlocks, or by HideNewCasinoUnlockedCoroutine.
	/// </summary>
	public bool levelUpOpen;
	public GameObject newCasinoUnlockedHolder;
	/// <summary>
	/// These closing flags stay true while a hide animation runs, so Update's Escape handling does
	/// not restart the same hide coroutine.
	/// </summary>
	private bool levelUpClosing;
	private bool newCasinoClosing;
	/// <summary>
	/// Latch so BackToMainMenuCoroutine starts only once; it is never reset in this scene.
	/// </summary>
	private bool backToSloSelectClicked;

	public Animator doubleButtonAnimator;
	/// <summary>
	/// Gate for PlayLowHighGame. It is cleared at spin start and set once a winning spin settles or
	/// after a panel closes with a win pending.
	/// </summary>
	private bool canPlayDoubleGame;

	public GameObject bigWinHolder;
	public GameObject megaWinHolder;
	public GameObject jackpotWinHolder;
	/// <summary>
	/// Incremented by BigWinCoroutine and MegaWinCoroutine and reset by plain wins and jackpots;
	/// three big-or-mega wins without a reset unlock special achievement 9 for VIP players.
	/// </summary>
	private int bigStreakCounter;
	public GameObject luckySpinAnimationHolder;
	public GameObject nearMissAnimationHolder;

	private bool settingsMenuOpen;
	public Animator settingsMenuAnimator;

	/// <summary>
	/// Reset to its Idle animation each time the achievements popup opens.
	/// </summary>
	[HideInInspector]
	public GameObject lastClickedAchievementTooltip;
	public GameObject achievementsPopup;
	private bool achievementsPopupClosing;
	public GameObject paytabelPopup;
	private bool paytableClosing;
	public Tooltip[] winAchievements;
	public Tooltip[] casinoVisitorsAchievements;
	public Tooltip[] moneyInPocketAchievements;
	public Tooltip[] cardsInRowGuessedAchievements;
	public Tooltip[] specialAchievements;
	public AchievementUnlocked achievementUnlockedHolder;

	public GameObject loadingHolder;

	public GameObject freeCoinsPopup;
	private bool freeCoinsClosing;
	public GameObject watchVideoPopup;
	public GameObject videoNotAvailablePopup;
	private bool watchVideoClosing;
	private bool videoNotAvailableClosing;
	public Animator watchVideoRewardAnimator;
	public Animator totalWinCoinsAnimator;
	public Animator coinsTextAnimator;

	/// <summary>
	/// The spinning music source plays throughout; StartSpinning raises it to spinningMusicVolume
	/// and StopSpinningCoroutine drops it back to this value.
	/// </summary>
	private float idleMusicVolume = 0.2f;
	private float spinningMusicVolume = 1.0f;
	public AudioClip bigWin;
	public AudioClip megaWin;
	public AudioClip jackpotWin;
	public AudioClip nearMiss;
	public AudioClip freeSpinWin;
	public AudioClip luckySpinWin;
	public AudioClip levelUnlocked;
	public AudioClip spinningMusic;
	public Image musicButtonOffImage;
	public Image soundButtonOffImage;

	public GameObject newScatterHolder;
	public GameObject newBetHolder;

	public GameObject clickBlocker;
	public GameObject interstitialAnimationHolder;
	public GameObject fiveInARowHolder;

	public GameObject settingsMenuHolder;
	public GameObject levelUnlockedSpritesNumberHolder;
	public GameObject[] numberSprites;

	/// <summary>
	/// False from the start of StopSpinningCoroutine to its end. Only ToggleAutoSpinMenu checks it,
	/// so that menu cannot open while a spin is settling.
	/// </summary>
	private bool canOpennScrollingMenus = true;
	/// <summary>
	/// Stop positions chosen by SetSlotMachine at spin start and applied column by column by
	/// SetOneSlot. It has five slots, one per reel array.
	/// </summary>
	private int[] finishingIndices = new int[5];

	/// <summary>
	/// Builds the grid, paylines and UI from saved state, then shows a random starting screen.
	/// Order matters: the grid lists and images must exist before SetSlotMachineAtStart, and
	/// perLineBet must hold a betsPerLine value before SetBetPerLine runs.
	/// </summary>
	private void Awake()
	{
		// For screens narrower than 1.7 (a 4:3 screen is about 1.33, a 16:9 screen about 1.78),
		// the canvas scales almost fully by width and the free-coins holder shrinks to 80 percent.
		if (Camera.main.aspect < 1.7f)
		{
			GameObject.Find("Canvas").GetComponent<CanvasScaler>().matchWidthOrHeight = 0.05f;
			GameObject.Find("FreeCoinsHolder").GetComponent<RectTransform>().localScale = new Vector3(0.8f, 0.8f, 1);
		}

		StartCoroutine("HideLoadingCoroutine");

		// Hides bet offers above the unlocked maximum. Example: maxBetPerLineIndex 4 keeps
		// children 0 to 4 (bets 1 to 10) and hides 5 to 14.
		for (int i = (GlobalVariables.maxBetPerLineIndex + 1); i < betsPerLine.Length; i++)
		{
			betOffersHolder.GetChild(i).gameObject.SetActive(false);
		}

		// Buttons from index maxLines on are hidden. Example: maxLines 20 with 27 buttons hides 20
		// to 26.
		for (int i = GlobalVariables.maxLines; i < casinoLinesButtons.Length; i++)
		{
			casinoLinesButtons[i].SetActive(false);
		}


		GlobalVariables.returningFromLevelScene = true;

		canSpin = true;
		spinning = false;
		betSetOpen = false;
		lineSetOpen = false;

		slotsColumns = new List <Animator>();

		slotMachine = new List<List<int>>(); // <column<row>>
		slotMachineAnimationState = new List<List<int>>();
		slotMachineImages = new List <List<Image>> (); // <column <images in column>>
		hitsPerLine = new List<int>();

		// Only row counts 3 and 4 activate a column and add an Animator; any other count adds
		// none, which leaves slotsColumns shorter than slotMachine.
		for (int i = 0; i < GlobalVariables.globalVariables.rowsByColumn.Count; i++)
		{
			switch (GlobalVariables.globalVariables.rowsByColumn[i])
			{
				case 3:
					columns3Rows[i].SetActive(true);
					slotsColumns.Add(columns3Rows[i].transform.GetChild(0).GetComponent<Animator>());
					break;
				case 4:
					columns4Rows[i].SetActive(true);
					slotsColumns.Add(columns4Rows[i].transform.GetChild(0).GetComponent<Animator>());
					break;
				default:
					break;
			}
		}

		// Every grid cell starts as symbol 0. The animation-state list gets one extra entry per
		// column for the symbol beyond the visible rows.
		for (int i = 0; i < GlobalVariables.globalVariables.rowsByColumn.Count; i++)
		{
			List<int> tempRowList = new List<int>();
			List<int> tempAnimationStateRowList = new List<int>();
			List <Image> tempImagesList = new List<Image>();
			slotMachine.Add(tempRowList);
			slotMachineAnimationState.Add(tempAnimationStateRowList);
			slotMachineImages.Add(tempImagesList);

			for (int k = 0; k < GlobalVariables.globalVariables.rowsByColumn[i]; k++)
			{
				slotMachine[i].Add(0);
				slotMachineAnimationState[i].Add(0);
			}

			slotMachineAnimationState[i].Add(0);
		}

		// Paylines are added in label order, so label n is lines[n - 1]. Label 1 is the middle
		// row, and label 4 runs through rows 0, 0, 1, 2, 2 across the columns.
		lines = new List<Vector2[]>(); // array of lines, each line with 5 points

		//1
		Vector2[] line = { new Vector2(0, 1), new Vector2(1, 1), new Vector2(2, 1), new Vector2(3, 1), new Vector2(4, 1) };
		lines.Add(line);
		//2
		Vector2[] line2 = { new Vector2(0, 0), new Vector2(1, 0), new Vector2(2, 0), new Vector2(3, 0), new Vector2(4, 0) };
		lines.Add(line2);
		//3
		Vector2[] line3 = { new Vector2(0, 2), new Vector2(1, 2), new Vector2(2, 2), new Vector2(3, 2), new Vector2(4, 2) };
		lines.Add(line3);

		//4
		Vector2[] line4 = { new Vector2(0, 0), new Vector2(1, 0), new Vector2(2, 1), new Vector2(3, 2), new Vector2(4, 2) };
		lines.Add(line4);
		//5
		Vector2[] line5 = { new Vector2(0, 2), new Vector2(1, 2), new Vector2(2, 1), new Vector2(3, 0), new Vector2(4, 0) };
		lines.Add(line5);
		//6
		Vector2[] line6 = { new Vector2(0, 2), new Vector2(1, 2), new Vector2(2, 1), new Vector2(3, 1), new Vector2(4, 0) };
		lines.Add(line6);

		//7
		Vector2[] line7 = { new Vector2(0, 0), new Vector2(1, 0), new Vector2(2, 1), new Vector2(3, 1), new Vector2(4, 2) };
		lines.Add(line7);
		//8
		Vector2[] line8 = { new Vector2(0, 2), new Vector2(1, 2), new Vector2(2, 2), new Vector2(3, 1), new Vector2(4, 1) };
		lines.Add(line8);
		//9
		Vector2[] line9 = { new Vector2(0, 0), new Vector2(1, 0), new Vector2(2, 0), new Vector2(3, 1), new Vector2(4, 1) };
		lines.Add(line9);
		
		//10
		Vector2[] line10 = { new Vector2(0, 0), new Vector2(1, 1), new Vector2(2, 2), new Vector2(3, 1), new Vector2(4, 0) };
		lines.Add(line10);
		//11
		Vector2[] line11 = { new Vector2(0, 2), new Vector2(1, 1), new Vector2(2, 0), new Vector2(3, 1), new Vector2(4, 2) };
		lines.Add(line11);
		//12
		Vector2[] line12 = { new Vector2(0, 1), new Vector2(1, 0), new Vector2(2, 1), new Vector2(3, 0), new Vector2(4, 1) };
		lines.Add(line12);
		//13
		Vector2[] line13 = { new Vector2(0, 1), new Vector2(1, 1), new Vector2(2, 0), new Vector2(3, 1), new Vector2(4, 2) };
		lines.Add(line13);
		//14
		Vector2[] line14 = { new Vector2(0, 1), new Vector2(1, 1), new Vector2(2, 2), new Vector2(3, 1), new Vector2(4, 0) };
		lines.Add(line14);
		//15
		Vector2[] line15 = { new Vector2(0, 1), new Vector2(1, 2), new Vector2(2, 1), new Vector2(3, 2), new Vector2(4, 1) };
		lines.Add(line15);
		//16
		Vector2[] line16 = { new Vector2(0, 1), new Vector2(1, 1), new Vector2(2, 0), new Vector2(3, 1), new Vector2(4, 1) };
		lines.Add(line16);

		//17
		Vector2[] line17 = { new Vector2(0, 1), new Vector2(1, 1), new Vector2(2, 2), new Vector2(3, 1), new Vector2(4, 1) };
		lines.Add(line17);
		//18
		Vector2[] line18 = { new Vector2(0, 2), new Vector2(1, 1), new Vector2(2, 0), new Vector2(3, 0), new Vector2(4, 1) };
		lines.Add(line18);
		//19
		Vector2[] line19 = { new Vector2(0, 0), new Vector2(1, 1), new Vector2(2, 2), new Vector2(3, 2), new Vector2(4, 1) };
		lines.Add(line19);

		//20
		Vector2[] line20 = { new Vector2(0, 0), new Vector2(1, 0), new Vector2(2, 1), new Vector2(3, 1), new Vector2(4, 0) };
		lines.Add(line20);
		//21
		Vector2[] line21 = { new Vector2(0, 0), new Vector2(1, 1), new Vector2(2, 1), new Vector2(3, 2), new Vector2(4, 2) };
		lines.Add(line21);
		//22
		Vector2[] line22 = { new Vector2(0, 2), new Vector2(1, 2), new Vector2(2, 2), new Vector2(3, 1), new Vector2(4, 0) };
		lines.Add(line22);

		//23
		Vector2[] line23 = { new Vector2(0, 1), new Vector2(1, 0), new Vector2(2, 0), new Vector2(3, 1), new Vector2(4, 0) };
		lines.Add(line23);
		//24
		Vector2[] line24 = { new Vector2(0, 2), new Vector2(1, 2), new Vector2(2, 1), new Vector2(3, 1), new Vector2(4, 2) };
		lines.Add(line24);
		//25
		Vector2[] line25 = { new Vector2(0, 2), new Vector2(1, 1), new Vector2(2, 1), new Vector2(3, 0), new Vector2(4, 0) };
		lines.Add(line25);

		//26
		Vector2[] line26 = { new Vector2(0, 1), new Vector2(1, 2), new Vector2(2, 2), new Vector2(3, 1), new Vector2(4, 2) };
		lines.Add(line26);
		//27
		Vector2[] line27 = { new Vector2(0, 0), new Vector2(1, 0), new Vector2(2, 0), new Vector2(3, 1), new Vector2(4, 2) };
		lines.Add(line27);

		// One counter per payline, so CheckLinesForWin can index hitsPerLine by line number for
		// every line, played or not.
		for (int i = 0; i < lines.Count; i++)
		{
			hitsPerLine.Add(0);
		}

		// Line offers are ordered from most lines to fewest, so child index equals the child count
		// minus the line count. The leading children above the unlocked maximum are hidden.
		// Example: 27 children with maxLines 20 hides children 0 to 6.
		for (int i = 0; i < linesOffersHolder.childCount - GlobalVariables.maxLines; i++)
		{
			linesOffersHolder.GetChild(i).gameObject.SetActive(false);
		}

		// Identity-shaped mapping: symbol id i uses BetTypes value i+1, for ids 0 to 12.
		betTypesBySigns = new BetTypes[] { BetTypes.type1, BetTypes.type2, BetTypes.type3, BetTypes.type4, BetTypes.type5, BetTypes.type6, BetTypes.type7, BetTypes.type8, BetTypes.type9, BetTypes.type10, BetTypes.type11, BetTypes.type12, BetTypes.type13 };

		// For a three-row column, k 0, 1, 2 take children 2, 1, 0 and k 3 takes child 3, all under
		// child 0 of the column animator's object.
		for (int i = 0; i < slotsColumns.Count; i++)
		{
			for (int k = 0; k <= GlobalVariables.globalVariables.rowsByColumn[i]; k++)
			{
				if (k == GlobalVariables.globalVariables.rowsByColumn[i])
				{
					slotMachineImages[i].Add(slotsColumns[i].transform.GetChild(0).GetChild(GlobalVariables.globalVariables.rowsByColumn[i]).GetComponent<Image>());
				}
				else
				{
					slotMachineImages[i].Add(slotsColumns[i].transform.GetChild(0).GetChild((GlobalVariables.globalVariables.rowsByColumn[i] - 1) - k).GetComponent<Image>());
				}
			}
		}

		// Needs slotMachine, slotMachineAnimationState and slotMachineImages fully built above,
		// since it writes all three by index.
		SetSlotMachineAtStart();

		coins = CoinsManager.coins;
		coinsText.text = coins.ToString();
		currentBetText.text = currentBet.ToString();
		roundWonText.text = "0";

		// Fills the header coin text directly from CoinsManager, separate from coinsText.
		RefreshCoinsText(CoinsManager.coins.ToString());

		// Until the reward is ready, show the remaining time and start the per-second countdown.
		// TotalHours is cast so 90000 seconds shows as 25:00:00 instead of wrapping at a day.
		if (!CoinsManager.coinsRewardReady)
		{
			TimeSpan ts = TimeSpan.FromSeconds(CoinsManager.secondsLeftForNextCoinsReward);
			RefreshTimeLeftText(string.Format("{0:00}:{1:00}:{2:00}", (int)ts.TotalHours, ts.Minutes, ts.Seconds));
			StartCoroutine("CountSecondsForCoinsReward");
		}
		else
		{
			claimTokensAnimator.Play("Claim", 0, 0f);
		}

		// GlobalVariables saves 15 lines on a first run, before any level loads, so the key is
		// always there.
		linesPlaying = PlayerPrefs.GetInt("LinesPlaying");
		RefreshPlayerLevelText();
		RefreshPlayerExperience();
		RefreshLinesPlayingText();
		RefreshPlayerExperience();
		// The first call only records firstTimeLinesSet and does not redraw lines or close the
		// menu.
		SetNumberOfLinesPrayerIsGamblingOn(linesPlaying);
		// SetBetPerLine deselects the offer at Array.IndexOf(betsPerLine, perLineBet). Starting
		// from 1 makes that child 0; a value not in the array would make the index -1.
		perLineBet = 1;

		// A saved index must still lie within betsPerLine and betOffersHolder's children. This
		// first call only sets firstTimeBetSet and does not toggle the bet menu.
		if (PlayerPrefs.HasKey("BetPerLineIndex"))
		{
			SetBetPerLine(PlayerPrefs.GetInt("BetPerLineIndex"));
		}
		else
		{
			SetBetPerLine(0);
		}

		// Fraction of the current level's span already earned. Example: previous level at 100,
		// next at 300, experience 150 gives 50 / 200 = 0.25.
		int totalExperienceForLevel = PlayerLevelingManager.nextLevelExperienceRequired - PlayerLevelingManager.previousLevelExperienceRequired;
		int collectedExperienceForLevel = PlayerLevelingManager.playerExperience - PlayerLevelingManager.previousLevelExperienceRequired;
		float currentProgressBarValue = (float)collectedExperienceForLevel / (float)totalExperienceForLevel;
		experienceProgressBar.fillAmount = currentProgressBarValue;

		SetAchievementsAtTheBegining();
		SetGameplaySounds();

		// The off overlay image shows when the flag is 0, so the button shows the stored setting
		// on load.
		if (SoundManager.musicOn == 0)
		{
			musicButtonOffImage.enabled = true;
		}
		else
		{
			musicButtonOffImage.enabled = false;
		}

		if (SoundManager.soundOn == 0)
		{
			soundButtonOffImage.enabled = true;
		}
		else
		{
			soundButtonOffImage.enabled = false;
		}

		// Music starts at idle volume; StartSpinning raises it during spins.
		SoundManager.Instance.spinningMusic.volume = idleMusicVolume;
		SoundManager.Instance.Play_SpinningMusic();
		// Instance is set only at the end of Awake. StartSpinning and the free-coin handlers reach
		// this object through it.
		Instance = this;
	}

	/// <summary>
	/// Gives every column a random starting stop that stays at least three entries away from each
	/// strip end, then fills rows 0 to 2 with the entries after, at and before the stop. Afterwards
	/// each column's last image gets a random sprite.
	/// </summary>
	public void SetSlotMachineAtStart()
	{
		for (int i = 0; i < slotMachine.Count; i++)
		{
			int randomStopIndexForSlot = -1;

			switch (i)
			{
				case 0:
					// Random.Range with ints excludes the upper bound. Example: a 20-entry strip
					// gives stops 3 to 16, and the stop becomes the column's middle index.
					randomStopIndexForSlot = UnityEngine.Random.Range(3, reel1.Length - 3);
					currentMiddleLineIndex1 = randomStopIndexForSlot;

					if (randomStopIndexForSlot == 0)
					{
						slotMachine[i][0] = reel1[1];
						slotMachineAnimationState[i][0] = reel1[1];
						slotMachineImages[i][0].sprite = slotMachineSprites[reel1[1]];
						slotMachine[i][1] = reel1[0];
						slotMachineAnimationState[i][1] = reel1[0];
						slotMachineImages[i][1].sprite = slotMachineSprites[reel1[0]];
						slotMachine[i][2] = reel1[reel1.Length - 1];
						slotMachineAnimationState[i][2] = reel1[reel1.Length - 1];
						slotMachineImages[i][2].sprite = slotMachineSprites[reel1[reel1.Length - 1]];

						slotMachineAnimationState[i][3] = reel1[2];
						slotMachineImages[i][3].sprite = slotMachineSprites[2];
					}
					else if (randomStopIndexForSlot == reel1.Length - 1)
					{
						slotMachine[i][0] = reel1[0];
						slotMachineAnimationState[i][0] = reel1[0];
						slotMachineImages[i][0].sprite = slotMachineSprites[reel1[0]];
						slotMachine[i][1] = reel1[reel1.Length - 1];
						slotMachineAnimationState[i][1] = reel1[reel1.Length - 1];
						slotMachineImages[i][1].sprite = slotMachineSprites[reel1[reel1.Length - 1]];
						slotMachine[i][2] = reel1[reel1.Length - 2];
						slotMachineAnimationState[i][2] = reel1[reel1.Length - 2];
						slotMachineImages[i][2].sprite = slotMachineSprites[reel1[reel1.Length - 2]];

						slotMachineAnimationState[i][3] = reel1[1];
						slotMachineImages[i][3].sprite = slotMachineSprites[1];
					}
					else
					{
						// Row 0 shows the next entry, row 1 the stop and row 2 the previous entry.
						// Example: stop 7 shows entries 8, 7, 6, with entry 9 in the extra slot.
						slotMachine[i][0] = reel1[randomStopIndexForSlot + 1];
						slotMachineAnimationState[i][0] = reel1[randomStopIndexForSlot + 1];
						slotMachineImages[i][0].sprite = slotMachineSprites[reel1[randomStopIndexForSlot + 1]];
						slotMachine[i][1] = reel1[randomStopIndexForSlot];
						slotMachineAnimationState[i][1] = reel1[randomStopIndexForSlot];
						slotMachineImages[i][1].sprite = slotMachineSprites[reel1[randomStopIndexForSlot]];
						slotMachine[i][2] = reel1[randomStopIndexForSlot - 1];
						slotMachineAnimationState[i][2] = reel1[randomStopIndexForSlot - 1];
						slotMachineImages[i][2].sprite = slotMachineSprites[reel1[randomStopIndexForSlot - 1]];

						// Wraps the extra slot to entry 0 when two past the stop would run off the
						// strip.
						if ((currentMiddleLineIndex1 + 2) >= reel1.Length)
						{
							slotMachineAnimationState[i][3] = reel1[0];
							slotMachineImages[i][3].sprite = slotMachineSprites[reel1[0]];
						}
						else
						{
							slotMachineAnimationState[i][3] = reel1[currentMiddleLineIndex1 + 2];
							slotMachineImages[i][3].sprite = slotMachineSprites[reel1[currentMiddleLineIndex1 + 2]];
						}
					}
					break;
				case 1:
					// Column 2 repeats column 1's steps on reel2; columns 3 to 5 do the same on
					// their own strips.
					randomStopIndexForSlot = UnityEngine.Random.Range(3, reel2.Length - 3);
					currentMiddleLineIndex2 = randomStopIndexForSlot;

					if (randomStopIndexForSlot == 0)
					{
						slotMachine[i][0] = reel2[1];
						slotMachineAnimationState[i][0] = reel2[1];
						slotMachineImages[i][0].sprite = slotMachineSprites[reel2[1]];
						slotMachine[i][1] = reel2[0];
						slotMachineAnimationState[i][1] = reel2[0];
						slotMachineImages[i][1].sprite = slotMachineSprites[reel2[0]];
						slotMachine[i][2] = reel2[reel2.Length - 1];
						slotMachineAnimationState[i][2] = reel2[reel2.Length - 1];
						slotMachineImages[i][2].sprite = slotMachineSprites[reel2[reel2.Length - 1]];

						slotMachineAnimationState[i][3] = reel2[2];
						slotMachineImages[i][3].sprite = slotMachineSprites[2];
					}
					else if (randomStopIndexForSlot == reel2.Length - 1)
					{
						slotMachine[i][0] = reel2[0];
						slotMachineAnimationState[i][0] = reel2[0];
						slotMachineImages[i][0].sprite = slotMachineSprites[reel2[0]];
						slotMachine[i][1] = reel2[reel2.Length - 1];
						slotMachineAnimationState[i][1] = reel2[reel2.Length - 1];
						slotMachineImages[i][1].sprite = slotMachineSprites[reel2[reel2.Length - 1]];
						slotMachine[i][2] = reel2[reel2.Length - 2];
						slotMachineAnimationState[i][2] = reel2[reel2.Length - 2];
						slotMachineImages[i][2].sprite = slotMachineSprites[reel2[reel2.Length - 2]];

						slotMachineAnimationState[i][3] = reel2[1];
						slotMachineImages[i][3].sprite = slotMachineSprites[1];
					}
					else
					{
						slotMachine[i][0] = reel2[randomStopIndexForSlot + 1];
						slotMachineAnimationState[i][0] = reel2[randomStopIndexForSlot + 1];
						slotMachineImages[i][0].sprite = slotMachineSprites[reel2[randomStopIndexForSlot + 1]];
						slotMachine[i][1] = reel2[randomStopIndexForSlot];
						slotMachineAnimationState[i][1] = reel2[randomStopIndexForSlot];
						slotMachineImages[i][1].sprite = slotMachineSprites[reel2[randomStopIndexForSlot]];
						slotMachine[i][2] = reel2[randomStopIndexForSlot - 1];
						slotMachineAnimationState[i][2] = reel2[randomStopIndexForSlot - 1];
						slotMachineImages[i][2].sprite = slotMachineSprites[reel2[randomStopIndexForSlot - 1]];

						if ((currentMiddleLineIndex2 + 2) >= reel2.Length)
						{
							slotMachineAnimationState[i][3] = reel2[0];
							slotMachineImages[i][3].sprite = slotMachineSprites[reel2[0]];
						}
						else
						{
							slotMachineAnimationState[i][3] = reel2[currentMiddleLineIndex2 + 2];
							slotMachineImages[i][3].sprite = slotMachineSprites[reel2[currentMiddleLineIndex2 + 2]];
						}
					}
					break;
				case 2:
					randomStopIndexForSlot = UnityEngine.Random.Range(3, reel3.Length - 3);
					currentMiddleLineIndex3 = randomStopIndexForSlot;

					if (randomStopIndexForSlot == 0)
					{
						slotMachine[i][0] = reel3[1];
						slotMachineAnimationState[i][0] = reel3[1];
						slotMachineImages[i][0].sprite = slotMachineSprites[reel3[1]];
						slotMachine[i][1] = reel3[0];
						slotMachineAnimationState[i][1] = reel3[0];
						slotMachineImages[i][1].sprite = slotMachineSprites[reel3[0]];
						slotMachine[i][2] = reel3[reel3.Length - 1];
						slotMachineAnimationState[i][2] = reel3[reel3.Length - 1];
						slotMachineImages[i][2].sprite = slotMachineSprites[reel3[reel3.Length - 1]];

						slotMachineAnimationState[i][3] = reel3[2];
						slotMachineImages[i][3].sprite = slotMachineSprites[2];
					}
					else if (randomStopIndexForSlot == reel3.Length - 1)
					{
						slotMachine[i][0] = reel3[0];
						slotMachineAnimationState[i][0] = reel3[0];
						slotMachineImages[i][0].sprite = slotMachineSprites[reel3[0]];
						slotMachine[i][1] = reel3[reel3.Length - 1];
						slotMachineAnimationState[i][1] = reel3[reel3.Length - 1];
						slotMachineImages[i][1].sprite = slotMachineSprites[reel3[reel3.Length - 1]];
						slotMachine[i][2] = reel3[reel3.Length - 2];
						slotMachineAnimationState[i][2] = reel3[reel3.Length - 2];
						slotMachineImages[i][2].sprite = slotMachineSprites[reel3[reel3.Length - 2]];

						slotMachineAnimationState[i][3] = reel3[1];
						slotMachineImages[i][3].sprite = slotMachineSprites[1];
					}
					else
					{
						slotMachine[i][0] = reel3[randomStopIndexForSlot + 1];
						slotMachineAnimationState[i][0] = reel3[randomStopIndexForSlot + 1];
						slotMachineImages[i][0].sprite = slotMachineSprites[reel3[randomStopIndexForSlot + 1]];
						slotMachine[i][1] = reel3[randomStopIndexForSlot];
						slotMachineAnimationState[i][1] = reel3[randomStopIndexForSlot];
						slotMachineImages[i][1].sprite = slotMachineSprites[reel3[randomStopIndexForSlot]];
						slotMachine[i][2] = reel3[randomStopIndexForSlot - 1];
						slotMachineAnimationState[i][2] = reel3[randomStopIndexForSlot - 1];
						slotMachineImages[i][2].sprite = slotMachineSprites[reel3[randomStopIndexForSlot - 1]];

						if ((currentMiddleLineIndex3 + 2) >= reel3.Length)
						{
							slotMachineAnimationState[i][3] = reel3[0];
							slotMachineImages[i][3].sprite = slotMachineSprites[reel3[0]];
						}
						else
						{
							slotMachineAnimationState[i][3] = reel3[currentMiddleLineIndex3 + 2];
							slotMachineImages[i][3].sprite = slotMachineSprites[reel3[currentMiddleLineIndex3 + 2]];
						}
					}
					break;
				case 3:
					randomStopIndexForSlot = UnityEngine.Random.Range(3, reel4.Length - 3);
					currentMiddleLineIndex4 = randomStopIndexForSlot;

					if (randomStopIndexForSlot == 0)
					{
						slotMachine[i][0] = reel4[1];
						slotMachineAnimationState[i][0] = reel4[1];
						slotMachineImages[i][0].sprite = slotMachineSprites[reel4[1]];
						slotMachine[i][1] = reel4[0];
						slotMachineAnimationState[i][1] = reel4[0];
						slotMachineImages[i][1].sprite = slotMachineSprites[reel4[0]];
						slotMachine[i][2] = reel4[reel4.Length - 1];
						slotMachineAnimationState[i][2] = reel4[reel4.Length - 1];
						slotMachineImages[i][2].sprite = slotMachineSprites[reel4[reel4.Length - 1]];

						slotMachineAnimationState[i][3] = reel4[2];
						slotMachineImages[i][3].sprite = slotMachineSprites[2];
					}
					else if (randomStopIndexForSlot == reel4.Length - 1)
					{
						slotMachine[i][0] = reel4[0];
						slotMachineAnimationState[i][0] = reel4[0];
						slotMachineImages[i][0].sprite = slotMachineSprites[reel4[0]];
						slotMachine[i][1] = reel4[reel4.Length - 1];
						slotMachineAnimationState[i][1] = reel4[reel4.Length - 1];
						slotMachineImages[i][1].sprite = slotMachineSprites[reel4[reel4.Length - 1]];
						slotMachine[i][2] = reel4[reel4.Length - 2];
						slotMachineAnimationState[i][2] = reel4[reel4.Length - 2];
						slotMachineImages[i][2].sprite = slotMachineSprites[reel4[reel4.Length - 2]];

						slotMachineAnimationState[i][3] = reel4[1];
						slotMachineImages[i][3].sprite = slotMachineSprites[1];
					}
					else
					{
						slotMachine[i][0] = reel4[randomStopIndexForSlot + 1];
						slotMachineAnimationState[i][0] = reel4[randomStopIndexForSlot + 1];
						slotMachineImages[i][0].sprite = slotMachineSprites[reel4[randomStopIndexForSlot + 1]];
						slotMachine[i][1] = reel4[randomStopIndexForSlot];
						slotMachineAnimationState[i][1] = reel4[randomStopIndexForSlot];
						slotMachineImages[i][1].sprite = slotMachineSprites[reel4[randomStopIndexForSlot]];
						slotMachine[i][2] = reel4[randomStopIndexForSlot - 1];
						slotMachineAnimationState[i][2] = reel4[randomStopIndexForSlot - 1];
						slotMachineImages[i][2].sprite = slotMachineSprites[reel4[randomStopIndexForSlot - 1]];

						if ((currentMiddleLineIndex4 + 2) >= reel4.Length)
						{
							slotMachineAnimationState[i][3] = reel4[0];
							slotMachineImages[i][3].sprite = slotMachineSprites[reel4[0]];
						}
						else
						{
							slotMachineAnimationState[i][3] = reel4[currentMiddleLineIndex4 + 2];
							slotMachineImages[i][3].sprite = slotMachineSprites[reel4[currentMiddleLineIndex4 + 2]];
						}
					}
					break;
				case 4:
					randomStopIndexForSlot = UnityEngine.Random.Range(3, reel5.Length - 3);
					currentMiddleLineIndex5 = randomStopIndexForSlot;

					if (randomStopIndexForSlot == 0)
					{
						slotMachine[i][0] = reel5[1];
						slotMachineAnimationState[i][0] = reel5[1];
						slotMachineImages[i][0].sprite = slotMachineSprites[reel5[1]];
						slotMachine[i][1] = reel5[0];
						slotMachineAnimationState[i][1] = reel5[0];
						slotMachineImages[i][1].sprite = slotMachineSprites[reel5[0]];
						slotMachine[i][2] = reel5[reel5.Length - 1];
						slotMachineAnimationState[i][2] = reel5[reel5.Length - 1];
						slotMachineImages[i][2].sprite = slotMachineSprites[reel5[reel5.Length - 1]];

						slotMachineAnimationState[i][3] = reel5[2];
						slotMachineImages[i][3].sprite = slotMachineSprites[2];
					}
					else if (randomStopIndexForSlot == reel5.Length - 1)
					{
						slotMachine[i][0] = reel5[0];
						slotMachineAnimationState[i][0] = reel5[0];
						slotMachineImages[i][0].sprite = slotMachineSprites[reel5[0]];
						slotMachine[i][1] = reel5[reel5.Length - 1];
						slotMachineAnimationState[i][1] = reel5[reel5.Length - 1];
						slotMachineImages[i][1].sprite = slotMachineSprites[reel5[reel5.Length - 1]];
						slotMachine[i][2] = reel5[reel5.Length - 2];
						slotMachineAnimationState[i][2] = reel5[reel5.Length - 2];
						slotMachineImages[i][2].sprite = slotMachineSprites[reel5[reel5.Length - 2]];

						slotMachineAnimationState[i][3] = reel5[1];
						slotMachineImages[i][3].sprite = slotMachineSprites[1];
					}
					else
					{
						slotMachine[i][0] = reel5[randomStopIndexForSlot + 1];
						slotMachineAnimationState[i][0] = reel5[randomStopIndexForSlot + 1];
						slotMachineImages[i][0].sprite = slotMachineSprites[reel5[randomStopIndexForSlot + 1]];
						slotMachine[i][1] = reel5[randomStopIndexForSlot];
						slotMachineAnimationState[i][1] = reel5[randomStopIndexForSlot];
						slotMachineImages[i][1].sprite = slotMachineSprites[reel5[randomStopIndexForSlot]];
						slotMachine[i][2] = reel5[randomStopIndexForSlot - 1];
						slotMachineAnimationState[i][2] = reel5[randomStopIndexForSlot - 1];
						slotMachineImages[i][2].sprite = slotMachineSprites[reel5[randomStopIndexForSlot - 1]];

						if ((currentMiddleLineIndex5 + 2) >= reel5.Length)
						{
							slotMachineAnimationState[i][3] = reel5[0];
							slotMachineImages[i][3].sprite = slotMachineSprites[reel5[0]];
						}
						else
						{
							slotMachineAnimationState[i][3] = reel5[currentMiddleLineIndex5 + 2];
							slotMachineImages[i][3].sprite = slotMachineSprites[reel5[currentMiddleLineIndex5 + 2]];
						}
					}
					break;
				default:
					break;
			}
		}

		// Replaces the sprite of each column's last image with any sprite at random. For three-row
		// columns this overwrites the extra slot's image set above, while
		// slotMachineAnimationState keeps the strip value.
		for (int i = 0; i < slotMachine.Count; i++)
		{
			int index = UnityEngine.Random.Range(0, slotMachineSprites.Count);
			slotMachineImages[i][slotMachineImages[i].Count - 1].sprite = slotMachineSprites[index];
		}
	}

	/// <summary>
	/// Picks a stop anywhere on each strip for the coming spin and stores it in finishingIndices.
	/// It also writes rows 2, 1, 0 as the entries after, at and before the stop.
	/// StopSpinningCoroutine's SetOneSlot calls later redraw rows 0 to 2 from the same stops before
	/// CheckLinesForWin reads the grid.
	/// </summary>
	public void SetSlotMachine()
	{
		for (int i = 0; i < slotMachine.Count; i++)
		{
			int randomStopIndexForSlot = -1;

			switch (i)
			{
				case 0:
					// Range 0 to Length - 1 covers the whole strip, so the edge cases below wrap
					// around.
					randomStopIndexForSlot = UnityEngine.Random.Range(0, reel1.Length);
					finishingIndices[i] = randomStopIndexForSlot;

					// Example with 20 entries and stop 0: row 2 gets entry 1, row 1 entry 0 and
					// row 0 entry 19.
					if (randomStopIndexForSlot == 0)
					{
						slotMachine[i][2] = reel1[1];
						slotMachine[i][1] = reel1[0];
						slotMachine[i][0] = reel1[reel1.Length - 1];
					}
					else if (randomStopIndexForSlot == reel1.Length - 1)
					{
						slotMachine[i][2] = reel1[0];
						slotMachine[i][1] = reel1[reel1.Length - 1];
						slotMachine[i][0] = reel1[reel1.Length - 2];
					}
					else
					{
						slotMachine[i][2] = reel1[randomStopIndexForSlot + 1];
						slotMachine[i][1] = reel1[randomStopIndexForSlot];
						slotMachine[i][0] = reel1[randomStopIndexForSlot - 1];
					}
					break;
				// Columns 2 to 5 repeat the same pick and wrap on their own strips.
				case 1:
					randomStopIndexForSlot = UnityEngine.Random.Range(0, reel2.Length);
					finishingIndices[i] = randomStopIndexForSlot;

					if (randomStopIndexForSlot == 0)
					{
						slotMachine[i][2] = reel2[1];
						slotMachine[i][1] = reel2[0];
						slotMachine[i][0] = reel2[reel2.Length - 1];
					}
					else if (randomStopIndexForSlot == reel2.Length - 1)
					{
						slotMachine[i][2] = reel2[0];
						slotMachine[i][1] = reel2[reel2.Length - 1];
						slotMachine[i][0] = reel2[reel2.Length - 2];
					}
					else
					{
						slotMachine[i][2] = reel2[randomStopIndexForSlot + 1];
						slotMachine[i][1] = reel2[randomStopIndexForSlot];
						slotMachine[i][0] = reel2[randomStopIndexForSlot - 1];
					}
					break;
				case 2:
					randomStopIndexForSlot = UnityEngine.Random.Range(0, reel3.Length);
					finishingIndices[i] = randomStopIndexForSlot;

					if (randomStopIndexForSlot == 0)
					{
						slotMachine[i][2] = reel3[1];
						slotMachine[i][1] = reel3[0];
						slotMachine[i][0] = reel3[reel3.Length - 1];
					}
					else if (randomStopIndexForSlot == reel3.Length - 1)
					{
						slotMachine[i][2] = reel3[0];
						slotMachine[i][1] = reel3[reel3.Length - 1];
						slotMachine[i][0] = reel3[reel3.Length - 2];
					}
					else
					{
						slotMachine[i][2] = reel3[randomStopIndexForSlot + 1];
						slotMachine[i][1] = reel3[randomStopIndexForSlot];
						slotMachine[i][0] = reel3[randomStopIndexForSlot - 1];
					}
					break;
				case 3:
					randomStopIndexForSlot = UnityEngine.Random.Range(0, reel4.Length);
					finishingIndices[i] = randomStopIndexForSlot;

					if (randomStopIndexForSlot == 0)
					{
						slotMachine[i][2] = reel4[1];
						slotMachine[i][1] = reel4[0];
						slotMachine[i][0] = reel4[reel4.Length - 1];
					}
					else if (randomStopIndexForSlot == reel4.Length - 1)
					{
						slotMachine[i][2] = reel4[0];
						slotMachine[i][1] = reel4[reel4.Length - 1];
						slotMachine[i][0] = reel4[reel4.Length - 2];
					}
					else
					{
						slotMachine[i][2] = reel4[randomStopIndexForSlot + 1];
						slotMachine[i][1] = reel4[randomStopIndexForSlot];
						slotMachine[i][0] = reel4[randomStopIndexForSlot - 1];
					}
					break;
				case 4:
					randomStopIndexForSlot = UnityEngine.Random.Range(0, reel5.Length);
					finishingIndices[i] = randomStopIndexForSlot;

					if (randomStopIndexForSlot == 0)
					{
						slotMachine[i][2] = reel5[1];
						slotMachine[i][1] = reel5[0];
						slotMachine[i][0] = reel5[reel5.Length - 1];
					}
					else if (randomStopIndexForSlot == reel5.Length - 1)
					{
						slotMachine[i][2] = reel5[0];
						slotMachine[i][1] = reel5[reel5.Length - 1];
						slotMachine[i][0] = reel5[reel5.Length - 2];
					}
					else
					{
						slotMachine[i][2] = reel5[randomStopIndexForSlot + 1];
						slotMachine[i][1] = reel5[randomStopIndexForSlot];
						slotMachine[i][0] = reel5[randomStopIndexForSlot - 1];
					}
					break;
				default:
					break;
			}
		}
	}

	/// <summary>
	/// Called once per column while reels are stopping. It fixes the column on its pre-picked stop,
	/// then refreshes its sprites. slotSpinningN must already be false, or the index
	/// advances past the stop.
	/// </summary>
	public void SetOneSlot(int slotIndex)
	{
		switch (slotIndex)
		{
			case 0:
				currentMiddleLineIndex1 = finishingIndices[slotIndex];
				break;
			case 1:
				currentMiddleLineIndex2 = finishingIndices[slotIndex];
				break;
			case 2:
				currentMiddleLineIndex3 = finishingIndices[slotIndex];
				break;
			case 3:
				currentMiddleLineIndex4 = finishingIndices[slotIndex];
				break;
			case 4:
				currentMiddleLineIndex5 = finishingIndices[slotIndex];
				break;
			default:
				break;
		}

		SpinningChangeImagesEvent(slotIndex);
	}

	/// <summary>
	/// Redraws one column from its current middle index: row 0 the next entry, row 1 the index, row
	/// 2 the previous entry, and the extra slot two past, wrapping at both strip ends. While the
	/// column's slotSpinning flag is set, the index then moves forward by one. Repeated calls step
	/// the strip, and once the flag is cleared they redraw the same stop.
	/// </summary>
	public void SpinningChangeImagesEvent(int slotIndex)
	{
		switch (slotIndex)
		{
			case 0:
				// At index 0 the previous entry wraps to the last one. Example with 20 entries:
				// rows 0, 1, 2 show entries 1, 0, 19 and the extra slot entry 2.
				if (currentMiddleLineIndex1 == 0)
				{
					slotMachine[slotIndex][0] = reel1[1];
					slotMachineAnimationState[slotIndex][0] = reel1[1];
					slotMachineImages[slotIndex][0].sprite = slotMachineSprites[reel1[1]];
					slotMachine[slotIndex][1] = reel1[0];
					slotMachineAnimationState[slotIndex][1] = reel1[0];
					slotMachineImages[slotIndex][1].sprite = slotMachineSprites[reel1[0]];
					slotMachine[slotIndex][2] = reel1[reel1.Length - 1];
					slotMachineAnimationState[slotIndex][2] = reel1[reel1.Length - 1];
					slotMachineImages[slotIndex][2].sprite = slotMachineSprites[reel1[reel1.Length - 1]];

					slotMachineAnimationState[slotIndex][3] = reel1[2];
					slotMachineImages[slotIndex][3].sprite = slotMachineSprites[reel1[2]];
				}
				else if (currentMiddleLineIndex1 == reel1.Length - 1)
				{
					slotMachine[slotIndex][0] = reel1[0];
					slotMachineAnimationState[slotIndex][0] = reel1[0];
					slotMachineImages[slotIndex][0].sprite = slotMachineSprites[reel1[0]];
					slotMachine[slotIndex][1] = reel1[reel1.Length - 1];
					slotMachineAnimationState[slotIndex][1] = reel1[reel1.Length - 1];
					slotMachineImages[slotIndex][1].sprite = slotMachineSprites[reel1[reel1.Length - 1]];
					slotMachine[slotIndex][2] = reel1[reel1.Length - 2];
					slotMachineAnimationState[slotIndex][2] = reel1[reel1.Length - 2];
					slotMachineImages[slotIndex][2].sprite = slotMachineSprites[reel1[reel1.Length - 2]];

					slotMachineAnimationState[slotIndex][3] = reel1[1];
					slotMachineImages[slotIndex][3].sprite = slotMachineSprites[reel1[1]];
				}
				else
				{
					slotMachine[slotIndex][0] = reel1[currentMiddleLineIndex1 + 1];
					slotMachineAnimationState[slotIndex][0] = reel1[currentMiddleLineIndex1 + 1];
					slotMachineImages[slotIndex][0].sprite = slotMachineSprites[reel1[currentMiddleLineIndex1 + 1]];
					slotMachine[slotIndex][1] = reel1[currentMiddleLineIndex1];
					slotMachineAnimationState[slotIndex][1] = reel1[currentMiddleLineIndex1];
					slotMachineImages[slotIndex][1].sprite = slotMachineSprites[reel1[currentMiddleLineIndex1]];
					slotMachine[slotIndex][2] = reel1[currentMiddleLineIndex1 - 1];
					slotMachineAnimationState[slotIndex][2] = reel1[currentMiddleLineIndex1 - 1];
					slotMachineImages[slotIndex][2].sprite = slotMachineSprites[reel1[currentMiddleLineIndex1 - 1]];

					// Here two past the index equals Length only when the index is Length - 2, so
					// with 20 entries index 18 puts entry 0 in the extra slot.
					if ((currentMiddleLineIndex1 + 2) == reel1.Length)
					{
						slotMachineAnimationState[slotIndex][3] = reel1[0];
						slotMachineImages[slotIndex][3].sprite = slotMachineSprites[reel1[0]];
					}
					else
					{
						slotMachineAnimationState[slotIndex][3] = reel1[currentMiddleLineIndex1 + 2];
						slotMachineImages[slotIndex][3].sprite = slotMachineSprites[reel1[currentMiddleLineIndex1 + 2]];
					}
				}

				// Advancing after the redraw means the next call shows the following stop. At
				// Length the index resets to 0, keeping it within the strip.
				if (slotSpinning1)
				{
					currentMiddleLineIndex1++;

					if (currentMiddleLineIndex1 == reel1.Length)
					{
						currentMiddleLineIndex1 = 0;
					}
				}
				break;
			// Columns 2 to 5 repeat column 1's redraw and advance with their own strip, index and
			// flag.
			case 1:
				if (currentMiddleLineIndex2 == 0)
				{
					slotMachine[slotIndex][0] = reel2[1];
					slotMachineAnimationState[slotIndex][0] = reel2[1];
					slotMachineImages[slotIndex][0].sprite = slotMachineSprites[reel2[1]];
					slotMachine[slotIndex][1] = reel2[0];
					slotMachineAnimationState[slotIndex][1] = reel2[0];
					slotMachineImages[slotIndex][1].sprite = slotMachineSprites[reel2[0]];
					slotMachine[slotIndex][2] = reel2[reel2.Length - 1];
					slotMachineAnimationState[slotIndex][2] = reel2[reel2.Length - 1];
					slotMachineImages[slotIndex][2].sprite = slotMachineSprites[reel2[reel2.Length - 1]];

					slotMachineAnimationState[slotIndex][3] = reel2[2];
					slotMachineImages[slotIndex][3].sprite = slotMachineSprites[reel2[2]];
				}
				else if (currentMiddleLineIndex2 == reel2.Length - 1)
				{
					slotMachine[slotIndex][0] = reel2[0];
					slotMachineAnimationState[slotIndex][0] = reel2[0];
					slotMachineImages[slotIndex][0].sprite = slotMachineSprites[reel2[0]];
					slotMachine[slotIndex][1] = reel2[reel2.Length - 1];
					slotMachineAnimationState[slotIndex][1] = reel2[reel2.Length - 1];
					slotMachineImages[slotIndex][1].sprite = slotMachineSprites[reel2[reel2.Length - 1]];
					slotMachine[slotIndex][2] = reel2[reel2.Length - 2];
					slotMachineAnimationState[slotIndex][2] = reel2[reel2.Length - 2];
					slotMachineImages[slotIndex][2].sprite = slotMachineSprites[reel2[reel2.Length - 2]];

					slotMachineAnimationState[slotIndex][3] = reel2[1];
					slotMachineImages[slotIndex][3].sprite = slotMachineSprites[reel2[1]];
				}
				else
				{
					slotMachine[slotIndex][0] = reel2[currentMiddleLineIndex2 + 1];
					slotMachineAnimationState[slotIndex][0] = reel2[currentMiddleLineIndex2 + 1];
					slotMachineImages[slotIndex][0].sprite = slotMachineSprites[reel2[currentMiddleLineIndex2 + 1]];
					slotMachine[slotIndex][1] = reel2[currentMiddleLineIndex2];
					slotMachineAnimationState[slotIndex][1] = reel2[currentMiddleLineIndex2];
					slotMachineImages[slotIndex][1].sprite = slotMachineSprites[reel2[currentMiddleLineIndex2]];
					slotMachine[slotIndex][2] = reel2[currentMiddleLineIndex2 - 1];
					slotMachineAnimationState[slotIndex][2] = reel2[currentMiddleLineIndex2 - 1];
					slotMachineImages[slotIndex][2].sprite = slotMachineSprites[reel2[currentMiddleLineIndex2 - 1]];

					if ((currentMiddleLineIndex2 + 2) == reel2.Length)
					{
						slotMachineAnimationState[slotIndex][3] = reel2[0];
						slotMachineImages[slotIndex][3].sprite = slotMachineSprites[reel2[0]];
					}
					else
					{
						slotMachineAnimationState[slotIndex][3] = reel2[currentMiddleLineIndex2 + 2];
						slotMachineImages[slotIndex][3].sprite = slotMachineSprites[reel2[currentMiddleLineIndex2 + 2]];
					}
				}

				if (slotSpinning2)
				{
					currentMiddleLineIndex2++;

					if (currentMiddleLineIndex2 == reel2.Length)
					{
						currentMiddleLineIndex2 = 0;
					}
				}
				break;
			case 2:
				if (currentMiddleLineIndex3 == 0)
				{
					slotMachine[slotIndex][0] = reel3[1];
					slotMachineAnimationState[slotIndex][0] = reel3[1];
					slotMachineImages[slotIndex][0].sprite = slotMachineSprites[reel3[1]];
					slotMachine[slotIndex][1] = reel3[0];
					slotMachineAnimationState[slotIndex][1] = reel3[0];
					slotMachineImages[slotIndex][1].sprite = slotMachineSprites[reel3[0]];
					slotMachine[slotIndex][2] = reel3[reel3.Length - 1];
					slotMachineAnimationState[slotIndex][2] = reel3[reel3.Length - 1];
					slotMachineImages[slotIndex][2].sprite = slotMachineSprites[reel3[reel3.Length - 1]];

					slotMachineAnimationState[slotIndex][3] = reel3[2];
					slotMachineImages[slotIndex][3].sprite = slotMachineSprites[reel3[2]];
				}
				else if (currentMiddleLineIndex3 == reel3.Length - 1)
				{
					slotMachine[slotIndex][0] = reel3[0];
					slotMachineAnimationState[slotIndex][0] = reel3[0];
					slotMachineImages[slotIndex][0].sprite = slotMachineSprites[reel3[0]];
					slotMachine[slotIndex][1] = reel3[reel3.Length - 1];
					slotMachineAnimationState[slotIndex][1] = reel3[reel3.Length - 1];
					slotMachineImages[slotIndex][1].sprite = slotMachineSprites[reel3[reel3.Length - 1]];
					slotMachine[slotIndex][2] = reel3[reel3.Length - 2];
					slotMachineAnimationState[slotIndex][2] = reel3[reel3.Length - 2];
					slotMachineImages[slotIndex][2].sprite = slotMachineSprites[reel3[reel3.Length - 2]];

					slotMachineAnimationState[slotIndex][3] = reel3[1];
					slotMachineImages[slotIndex][3].sprite = slotMachineSprites[reel3[1]];
				}
				else
				{
					slotMachine[slotIndex][0] = reel3[currentMiddleLineIndex3 + 1];
					slotMachineAnimationState[slotIndex][0] = reel3[currentMiddleLineIndex3 + 1];
					slotMachineImages[slotIndex][0].sprite = slotMachineSprites[reel3[currentMiddleLineIndex3 + 1]];
					slotMachine[slotIndex][1] = reel3[currentMiddleLineIndex3];
					slotMachineAnimationState[slotIndex][1] = reel3[currentMiddleLineIndex3];
					slotMachineImages[slotIndex][1].sprite = slotMachineSprites[reel3[currentMiddleLineIndex3]];
					slotMachine[slotIndex][2] = reel3[currentMiddleLineIndex3 - 1];
					slotMachineAnimationState[slotIndex][2] = reel3[currentMiddleLineIndex3 - 1];
					slotMachineImages[slotIndex][2].sprite = slotMachineSprites[reel3[currentMiddleLineIndex3 - 1]];

					if ((currentMiddleLineIndex3 + 2) == reel3.Length)
					{
						slotMachineAnimationState[slotIndex][3] = reel3[0];
						slotMachineImages[slotIndex][3].sprite = slotMachineSprites[reel3[0]];
					}
					else
					{
						slotMachineAnimationState[slotIndex][3] = reel3[currentMiddleLineIndex3 + 2];
						slotMachineImages[slotIndex][3].sprite = slotMachineSprites[reel3[currentMiddleLineIndex3 + 2]];
					}
				}

				if (slotSpinning3)
				{
					currentMiddleLineIndex3++;

					if (currentMiddleLineIndex3 == reel3.Length)
					{
						currentMiddleLineIndex3 = 0;
					}
				}
				break;
			case 3:
				if (currentMiddleLineIndex4 == 0)
				{
					slotMachine[slotIndex][0] = reel4[1];
					slotMachineAnimationState[slotIndex][0] = reel4[1];
					slotMachineImages[slotIndex][0].sprite = slotMachineSprites[reel4[1]];
					slotMachine[slotIndex][1] = reel4[0];
					slotMachineAnimationState[slotIndex][1] = reel4[0];
					slotMachineImages[slotIndex][1].sprite = slotMachineSprites[reel4[0]];
					slotMachine[slotIndex][2] = reel4[reel4.Length - 1];
					slotMachineAnimationState[slotIndex][2] = reel4[reel4.Length - 1];
					slotMachineImages[slotIndex][2].sprite = slotMachineSprites[reel4[reel4.Length - 1]];

					slotMachineAnimationState[slotIndex][3] = reel4[2];
					slotMachineImages[slotIndex][3].sprite = slotMachineSprites[reel4[2]];
				}
				else if (currentMiddleLineIndex4 == reel4.Length - 1)
				{
					slotMachine[slotIndex][0] = reel4[0];
					slotMachineAnimationState[slotIndex][0] = reel4[0];
					slotMachineImages[slotIndex][0].sprite = slotMachineSprites[reel4[0]];
					slotMachine[slotIndex][1] = reel4[reel4.Length - 1];
					slotMachineAnimationState[slotIndex][1] = reel4[reel4.Length - 1];
					slotMachineImages[slotIndex][1].sprite = slotMachineSprites[reel4[reel4.Length - 1]];
					slotMachine[slotIndex][2] = reel4[reel4.Length - 2];
					slotMachineAnimationState[slotIndex][2] = reel4[reel4.Length - 2];
					slotMachineImages[slotIndex][2].sprite = slotMachineSprites[reel4[reel4.Length - 2]];

					slotMachineAnimationState[slotIndex][3] = reel4[1];
					slotMachineImages[slotIndex][3].sprite = slotMachineSprites[reel4[1]];
				}
				else
				{
					slotMachine[slotIndex][0] = reel4[currentMiddleLineIndex4 + 1];
					slotMachineAnimationState[slotIndex][0] = reel4[currentMiddleLineIndex4 + 1];
					slotMachineImages[slotIndex][0].sprite = slotMachineSprites[reel4[currentMiddleLineIndex4 + 1]];
					slotMachine[slotIndex][1] = reel4[currentMiddleLineIndex4];
					slotMachineAnimationState[slotIndex][1] = reel4[currentMiddleLineIndex4];
					slotMachineImages[slotIndex][1].sprite = slotMachineSprites[reel4[currentMiddleLineIndex4]];
					slotMachine[slotIndex][2] = reel4[currentMiddleLineIndex4 - 1];
					slotMachineAnimationState[slotIndex][2] = reel4[currentMiddleLineIndex4 - 1];
					slotMachineImages[slotIndex][2].sprite = slotMachineSprites[reel4[currentMiddleLineIndex4 - 1]];

					if ((currentMiddleLineIndex4 + 2) == reel4.Length)
					{
						slotMachineAnimationState[slotIndex][3] = reel4[0];
						slotMachineImages[slotIndex][3].sprite = slotMachineSprites[reel4[0]];
					}
					else
					{
						slotMachineAnimationState[slotIndex][3] = reel4[currentMiddleLineIndex4 + 2];
						slotMachineImages[slotIndex][3].sprite = slotMachineSprites[reel4[currentMiddleLineIndex4 + 2]];
					}
				}

				if (slotSpinning4)
				{
					currentMiddleLineIndex4++;

					if (currentMiddleLineIndex4 == reel4.Length)
					{
						currentMiddleLineIndex4 = 0;
					}
				}
				break;
			case 4:
				if (currentMiddleLineIndex5 == 0)
				{
					slotMachine[slotIndex][0] = reel5[1];
					slotMachineAnimationState[slotIndex][0] = reel5[1];
					slotMachineImages[slotIndex][0].sprite = slotMachineSprites[reel5[1]];
					slotMachine[slotIndex][1] = reel5[0];
					slotMachineAnimationState[slotIndex][1] = reel5[0];
					slotMachineImages[slotIndex][1].sprite = slotMachineSprites[reel5[0]];
					slotMachine[slotIndex][2] = reel5[reel5.Length - 1];
					slotMachineAnimationState[slotIndex][2] = reel5[reel5.Length - 1];
					slotMachineImages[slotIndex][2].sprite = slotMachineSprites[reel5[reel5.Length - 1]];

					slotMachineAnimationState[slotIndex][3] = reel5[2];
					slotMachineImages[slotIndex][3].sprite = slotMachineSprites[reel5[2]];
				}
				else if (currentMiddleLineIndex5 == reel5.Length - 1)
				{
					slotMachine[slotIndex][0] = reel5[0];
					slotMachineAnimationState[slotIndex][0] = reel5[0];
					slotMachineImages[slotIndex][0].sprite = slotMachineSprites[reel5[0]];
					slotMachine[slotIndex][1] = reel5[reel5.Length - 1];
					slotMachineAnimationState[slotIndex][1] = reel5[reel5.Length - 1];
					slotMachineImages[slotIndex][1].sprite = slotMachineSprites[reel5[reel5.Length - 1]];
					slotMachine[slotIndex][2] = reel5[reel5.Length - 2];
					slotMachineAnimationState[slotIndex][2] = reel5[reel5.Length - 2];
					slotMachineImages[slotIndex][2].sprite = slotMachineSprites[reel5[reel5.Length - 2]];

					slotMachineAnimationState[slotIndex][3] = reel5[1];
					slotMachineImages[slotIndex][3].sprite = slotMachineSprites[reel5[1]];
				}
				else
				{
					slotMachine[slotIndex][0] = reel5[currentMiddleLineIndex5 + 1];
					slotMachineAnimationState[slotIndex][0] = reel5[currentMiddleLineIndex5 + 1];
					slotMachineImages[slotIndex][0].sprite = slotMachineSprites[reel5[currentMiddleLineIndex5 + 1]];
					slotMachine[slotIndex][1] = reel5[currentMiddleLineIndex5];
					slotMachineAnimationState[slotIndex][1] = reel5[currentMiddleLineIndex5];
					slotMachineImages[slotIndex][1].sprite = slotMachineSprites[reel5[currentMiddleLineIndex5]];
					slotMachine[slotIndex][2] = reel5[currentMiddleLineIndex5 - 1];
					slotMachineAnimationState[slotIndex][2] = reel5[currentMiddleLineIndex5 - 1];
					slotMachineImages[slotIndex][2].sprite = slotMachineSprites[reel5[currentMiddleLineIndex5 - 1]];

					if ((currentMiddleLineIndex5 + 2) == reel5.Length)
					{
						slotMachineAnimationState[slotIndex][3] = reel5[0];
						slotMachineImages[slotIndex][3].sprite = slotMachineSprites[reel5[0]];
					}
					else
					{
						slotMachineAnimationState[slotIndex][3] = reel5[currentMiddleLineIndex5 + 2];
						slotMachineImages[slotIndex][3].sprite = slotMachineSprites[reel5[currentMiddleLineIndex5 + 2]];
					}
				}

				if (slotSpinning5)
				{
					currentMiddleLineIndex5++;

					if (currentMiddleLineIndex5 == reel5.Length)
					{
						currentMiddleLineIndex5 = 0;
					}
				}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Starts a spin when canSpin is set and the coins cover totalBet, or whenever freeSpin is set.
	/// A level-up panel or pending lucky spin makes it do nothing. Example: 100 coins and totalBet
	/// 100 passes (0 &gt;= 0), while totalBet 101 takes the no-coins branch. When neither condition
	/// holds and canSpin is false, nothing happens.
	/// </summary>
	public void StartSpinning()
	{
		if ((canSpin && coins - totalBet >= 0) || freeSpin)
		{
			if (!levelUpOpen && !luckySpin)
			{
				betPerLineWhileSpinning = perLineBet;

				// Open menus are closed here, before spinning is set, because the toggles refuse
				// to act while spinning is true.
				if (autoSpinOpen)
				{
					ToggleAutoSpinMenu();
				}

				if (lineSetOpen)
				{
					ToggleLineSetMenu();
				}

				if (betSetOpen)
				{
					ToggleBetSetMenu();
				}

				// Puts every column animator back to Idle so the Spin trigger starts from the same
				// state each time.
				for (int i = 0; i < slotsColumns.Count; i++)
				{
					slotsColumns[i].Play("Idle", 0, 0f);
				}

				// Stops panel-close coroutines that would otherwise go on to start a free or auto
				// spin in the middle of this one.
				StopCoroutine("HideNewCasinoUnlockedCoroutine");
				StopCoroutine("HideLevelUpCoroutine");

				SoundManager.Instance.spinningMusic.volume = spinningMusicVolume;
				canSpin = false;
				spinning = true;
				slotSpinning1 = true;
				slotSpinning2 = true;
				slotSpinning3 = true;
				slotSpinning4 = true;
				slotSpinning5 = true;
				// Turns off the double-game window from the previous win until this spin settles.
				canPlayDoubleGame = false;

				if (doubleButtonAnimator.GetCurrentAnimatorStateInfo(0).IsName("ShowButton"))
				{
					doubleButtonAnimator.Play("HideButton", 0, 0f);
				}

				// Experience is lines times per-line bet and is given on free spins too. Example:
				// 20 lines at 5 gives 100.
				AddExp(linesPlaying * perLineBet);
				spinAddExpAnimator.Play("AddExp", 0, 0f);

				// Free spins skip the deduction; other spins take totalBet from both the local
				// field and CoinsManager.
				if(!freeSpin)
				{
					coins -= totalBet;
					CoinsManager.coinsManager.SpendCoins(totalBet);
				}

				coinsText.text = coins.ToString();
				roundWonText.text = "0";

				RefreshCoinsText(coins.ToString());

				// Clears the scatter Hit animations left from the previous spin.
				ResetWinFields();
				SetSlotMachine();

				// VIP streak of spin days. The first spin stores today. A spin on the next
				// calendar day raises the count, and any longer gap resets it to 1. Reaching 10
				// unlocks special achievement 1 and pays its reward; the count is not written on
				// that day.
				if (GlobalVariables.isVIP && !Instance.AchievementIsAlreadyUnlocked(4, 1))
				{
					if (!PlayerPrefs.HasKey("LastSpinDate"))
					{
						PlayerPrefs.SetString("LastSpinDate", DateTime.Now.ToShortDateString());
						PlayerPrefs.SetInt("ConsecutiveSpinDays", 1);
						PlayerPrefs.Save();
					}
					else
					{
						DateTime dt;
						// If the stored text fails to parse, dt stays at its default date, which
						// never equals today or yesterday, so the count resets to 1.
						bool canConvert = DateTime.TryParse(PlayerPrefs.GetString("LastSpinDate"), out dt);

						if (dt.Date != DateTime.Now.Date)
						{
							if (dt.AddDays(1).Date == DateTime.Now.Date)
							{
								int numOfConescutiveSpins = PlayerPrefs.GetInt("ConsecutiveSpinDays");
								PlayerPrefs.SetString("LastSpinDate", DateTime.Now.ToShortDateString());
								numOfConescutiveSpins++;

								if (numOfConescutiveSpins == 10)
								{
									Instance.UnlockAchievement(4, 1);
									Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.specialAchievementsSprites[1], GlobalVariables.globalVariables.configSO.specialAchievementsStrings[1], GlobalVariables.globalVariables.configSO.specialAchievementsRewards[1]);
									coins += GlobalVariables.globalVariables.configSO.specialAchievementsRewards[1];
									CoinsManager.coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.specialAchievementsRewards[1]);
									RefreshCoinsText(CoinsManager.coins.ToString());
								}
								else
								{
									PlayerPrefs.SetInt("ConsecutiveSpinDays", numOfConescutiveSpins);
								}

								PlayerPrefs.Save();
							}
							else
							{
								PlayerPrefs.SetInt("ConsecutiveSpinDays", 1);
								PlayerPrefs.SetString("LastSpinDate", DateTime.Now.ToShortDateString());
								PlayerPrefs.Save();
							}
						}
					}
				}

				// Button states follow the mode: manual spins show Stop, free spins show FreeSpin,
				// auto spins show StopAutoSpin.
				if (!autoSpin && !freeSpin)
				{
					spinButton.SetCurrentState(SpinButtonStates.Stop);
					autoSpinButton.SetCurrentState(AutoSpinButtonStates.AutoSpin);
				}
				else if (freeSpin)
				{
					spinButton.SetCurrentState(SpinButtonStates.FreeSpin);
					autoSpinButton.SetCurrentState(AutoSpinButtonStates.FreeSpinsLeft);
				}
				else if (autoSpin)
				{
					spinButton.SetCurrentState(SpinButtonStates.StopAutoSpin);
					autoSpinButton.SetCurrentState(AutoSpinButtonStates.SpinsLeft);
				}

				// Columns start 0.1 s apart, and a 3-second timer stops the spin if nothing else
				// does; StopSpinning cancels that timer when it runs first.
				StartCoroutine("StartSpinningCoroutine");
				StartCoroutine("StopSppinningAfterDelay");
				// Hides win lines drawn for the previous spin.
				StopShowingLines();
			}
		}
		else if (canSpin && coins - totalBet < 0)
		{
			if(!levelUpOpen && ! luckySpin)
			{
				GameObject.Find("CasinoInterface/CoinsHolder").GetComponent<Animator>().Play("NoCoins", 0, 0f);

				if (autoSpin)
				{
					autoSpin = false;
					autoSpinCounter = 0;
					spinButton.SetCurrentState(SpinButtonStates.Spin);
					autoSpinButton.SetCurrentState(AutoSpinButtonStates.AutoSpin);
				}
			}
		}
	}

	/// <summary>
	/// Fires Spin on each column in order, 0.1 s apart, so with five columns the last starts 0.4 s
	/// after the first.
	/// </summary>
	IEnumerator StartSpinningCoroutine()
	{
		for (int i = 0; i < slotsColumns.Count; i++)
		{
			slotsColumns[i].SetTrigger("Spin");
			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// Runs once per spin. The flag is cleared first, so a second call from the button or the timer
	/// finds spinning false and returns.
	/// </summary>
	public void StopSpinning()
	{
		if (spinning)
		{
			spinning = false;
			StartCoroutine("StopSpinningCoroutine");
			StopCoroutine("StopSppinningAfterDelay");
		}
	}

	/// <summary>
	/// Settles the columns left to right with a random 0.1 to 0.3 s gap, then scores the grid and
	/// handles win or loss bookkeeping. It then continues the active mode: lucky game, next free
	/// spin, next auto spin, or back to manual. The level-up panel and the red-black game interrupt
	/// the chain, and their closing code resumes it.
	/// </summary>
	IEnumerator StopSpinningCoroutine()
	{
		// Keeps the auto-spin menu shut while columns settle; it is re-enabled at the end of this
		// coroutine.
		canOpennScrollingMenus = false;
		SoundManager.Instance.spinningMusic.volume = idleMusicVolume;
		// The stop button stays disabled until scoring finishes, so a press cannot arrive
		// mid-settle.
		spinButton.stopHolder.GetComponent<Button>().interactable = false;

		for (int i = 0; i < slotsColumns.Count; i++)
		{
			// Maps the column index to its slotSpinning field; clearing it freezes that column's
			// strip index before SetOneSlot applies the chosen stop.
			switch (i)
			{
				case 0:
					slotSpinning1 = false;
					break;
				case 1:
					slotSpinning2 = false;
					break;
				case 2:
					slotSpinning3 = false;
					break;
				case 3:
					slotSpinning4 = false;
					break;
				case 4:
					slotSpinning5 = false;
					break;
				default:
					break;
			}

			SetOneSlot(i);
			slotsColumns[i].SetTrigger("FinishSpinning");
			SoundManager.Instance.Play_OneSlotStop();
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.3f));
		}
		
		// Runs after every column has its final rows. CheckLinesForWin also credits coins, draws
		// win lines and sets free or lucky spin state through the scatter check.
		totalWin = CheckLinesForWin();

		spinButton.stopHolder.GetComponent<Button>().interactable = true;

		// Manual spins get their buttons back now; auto and free spins keep their states until the
		// chain ends.
		if (!autoSpin && !freeSpin)
		{
			spinButton.SetCurrentState(SpinButtonStates.Spin);
			autoSpinButton.SetCurrentState(AutoSpinButtonStates.AutoSpin);
		}

		if (totalWin > 0)
		{
			sevenWinsInRowCounter++;
			loseTenTimesInRowCounter = 0;

			// Only the seventh consecutive win unlocks; later wins in the same streak pass over
			// the equality check.
			if (GlobalVariables.isVIP && sevenWinsInRowCounter == 7 && !AchievementIsAlreadyUnlocked(4, 2))
			{
				UnlockAchievement(4, 2);
				achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.specialAchievementsSprites[2], GlobalVariables.globalVariables.configSO.specialAchievementsStrings[2], GlobalVariables.globalVariables.configSO.specialAchievementsRewards[2]);
				coins += GlobalVariables.globalVariables.configSO.specialAchievementsRewards[2];
				CoinsManager.coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.specialAchievementsRewards[2]);
				RefreshCoinsText(coins.ToString());
			}

			doubleButtonAnimator.Play("ShowButton", 0, 0f);

			// Tiers are checked from largest down, relative to perLineBet. Example at 10 per line:
			// 500000 or more is jackpot, 1000 or more mega, 300 or more big, anything lower a
			// plain win. Each tier pauses 4 s for its overlay.
			if (totalWin >= (50000 * perLineBet))
			{
				StartCoroutine("JackpotWinCoroutine");
				SoundManager.Instance.Play_JackpotWin();
				yield return new WaitForSeconds(4);
			}
			else if (totalWin >= (100 * perLineBet))
			{
				StartCoroutine("MegaWinCoroutine");
				SoundManager.Instance.Play_MegaWin();

				// VIP mega-win counter kept in PlayerPrefs: the first counted win stores 1, and
				// the fiftieth unlocks special achievement 6 and stops the count from being
				// written.
				if (GlobalVariables.isVIP && !AchievementIsAlreadyUnlocked(4, 6))
				{
					if (!PlayerPrefs.HasKey("MegaWinCounter"))
					{
						PlayerPrefs.SetInt("MegaWinCounter", 1);
						PlayerPrefs.Save();
					}
					else
					{
						int megaWinCounter = PlayerPrefs.GetInt("MegaWinCounter");
						megaWinCounter++;

						if (megaWinCounter == 50)
						{
							UnlockAchievement(4, 6);
							achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.specialAchievementsSprites[6], GlobalVariables.globalVariables.configSO.specialAchievementsStrings[6], GlobalVariables.globalVariables.configSO.specialAchievementsRewards[6]);
							coins += GlobalVariables.globalVariables.configSO.specialAchievementsRewards[6];
							CoinsManager.coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.specialAchievementsRewards[6]);
							RefreshCoinsText(coins.ToString());
						}
						else
						{
							PlayerPrefs.SetInt("MegaWinCounter", megaWinCounter);
							PlayerPrefs.Save();
						}
					}
				}

				yield return new WaitForSeconds(4);
			}
			else if (totalWin >= (30 * perLineBet))
			{
				StartCoroutine("BigWinCoroutine");
				SoundManager.Instance.Play_BigWin();

				// Same persisted-counter pattern for big wins, unlocking special achievement 5 at
				// fifty.
				if (GlobalVariables.isVIP && !AchievementIsAlreadyUnlocked(4, 5))
				{
					if (!PlayerPrefs.HasKey("BigWinCounter"))
					{
						PlayerPrefs.SetInt("BigWinCounter", 1);
						PlayerPrefs.Save();
					}
					else
					{
						int bigWinCounter = PlayerPrefs.GetInt("BigWinCounter");
						bigWinCounter++;

						if (bigWinCounter == 50)
						{
							UnlockAchievement(4, 5);
							achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.specialAchievementsSprites[5], GlobalVariables.globalVariables.configSO.specialAchievementsStrings[5], GlobalVariables.globalVariables.configSO.specialAchievementsRewards[5]);
							coins += GlobalVariables.globalVariables.configSO.specialAchievementsRewards[5];
							CoinsManager.coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.specialAchievementsRewards[5]);
							RefreshCoinsText(coins.ToString());
						}
						else
						{
							PlayerPrefs.SetInt("BigWinCounter", bigWinCounter);
							PlayerPrefs.Save();
						}
					}
				}

				yield return new WaitForSeconds(4);
			}
			else
			{
				// A plain win ends the big/mega streak.
				bigStreakCounter = 0;
				yield return new WaitForSeconds(0.1f);
			}

			// A lucky-spin award takes over: after its 2.3 s overlay the spinning game opens, and
			// ReturnToSlotsFromMiniGameCoroutine resumes any free or auto run.
			if (luckySpin)
			{
				StartCoroutine("LuckySpinCoroutine");
				yield return new WaitForSeconds(2.3f);
				OpenSpinningGame();
			}
			else if (freeSpin)
			{
				// Free-spin win: show the award animation once, show a pending level-up, then
				// allow the double game for 2.3 s before going on.
				if (playFreeSpinAnimation)
				{
					SoundManager.Instance.Play_FreeSpinWin();
					playFreeSpinAnimation = false;
					freeSpinAnimationHolder.SetActive(true);
					freeSpinAnimationHolder.transform.GetChild(0).GetComponent<Animator>().Play("Idle", 0, 0f);
					yield return new WaitForSeconds(4);
					freeSpinAnimationHolder.SetActive(false);
				}

				if (shouldShowLevelUp)
				{
					ShowLevelUp();
					shouldShowLevelUp = false;
					yield return new WaitForSeconds(0.5f);
				}

				canSpin = true;
				canPlayDoubleGame = true;
				yield return new WaitForSeconds(2.3f);
				
				// If the level-up panel or the red-black game opened during the wait, the chain
				// stops here; their closing coroutines pick it up.
				if(!levelUpOpen && !redBlackCardGame.activeInHierarchy)
				{
					if (freeSpinCounter > 0)
					{
						StartFreeSpin();
					}
					else
					{
						freeSpin = false;

						if (autoSpin)
						{
							// The counter is decremented before each follow-up spin, so it shows
							// the spins still to come.
							if (autoSpinCounter > 0)
							{
								autoSpinCounter--;
								StartCoroutine("AutoSpinCoroutine");
								autoSpinCounterText.text = autoSpinCounter.ToString();
							}
							else
							{
								autoSpin = false;
								autoSpinButton.SetCurrentState(AutoSpinButtonStates.AutoSpin);
								spinButton.SetCurrentState(SpinButtonStates.Spin);
							}
						}
						else
						{
							autoSpinButton.SetCurrentState(AutoSpinButtonStates.AutoSpin);
							spinButton.SetCurrentState(SpinButtonStates.Spin);
						}
					}
				}
			}
			else if (autoSpin)
			{
				if (shouldShowLevelUp)
				{
					ShowLevelUp();
					shouldShowLevelUp = false;
					yield return new WaitForSeconds(0.5f);
				}

				canSpin = true;
				canPlayDoubleGame = true;
				yield return new WaitForSeconds(2.3f);
				
				// autoSpin is checked again because StopAutoSpin can clear it during the 2.3 s
				// wait.
				if(autoSpin && !levelUpOpen && !redBlackCardGame.activeInHierarchy)
				{
					if (autoSpinCounter > 0)
					{
						autoSpinCounter--;
						StartCoroutine("AutoSpinCoroutine");
						autoSpinCounterText.text = autoSpinCounter.ToString();
					}
					else
					{
						autoSpin = false;
						autoSpinButton.SetCurrentState(AutoSpinButtonStates.AutoSpin);
						spinButton.SetCurrentState(SpinButtonStates.Spin);
					}
				}
			}
			else
			{
				// Manual win: level-up first, then canSpin and the double game are enabled
				// together with idle buttons.
				if(shouldShowLevelUp)
				{
					ShowLevelUp();
					shouldShowLevelUp = false;
					yield return new WaitForSeconds(0.5f);
				}

				canSpin = true;
				canPlayDoubleGame = true;
				autoSpinButton.SetCurrentState(AutoSpinButtonStates.AutoSpin);
				spinButton.SetCurrentState(SpinButtonStates.Spin);
			}
		}
		else
		{
			sevenWinsInRowCounter = 0;
			loseTenTimesInRowCounter++;

			if (GlobalVariables.isVIP && loseTenTimesInRowCounter == 10 && !AchievementIsAlreadyUnlocked(4, 3))
			{
				UnlockAchievement(4, 3);
				achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.specialAchievementsSprites[3], GlobalVariables.globalVariables.configSO.specialAchievementsStrings[3], GlobalVariables.globalVariables.configSO.specialAchievementsRewards[3]);
				coins += GlobalVariables.globalVariables.configSO.specialAchievementsRewards[3];
				CoinsManager.coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.specialAchievementsRewards[3]);
				RefreshCoinsText(coins.ToString());
			}

			// Free and auto runs pause longer before the near-miss check.
			if (freeSpin || autoSpin)
			{
				yield return new WaitForSeconds(0.7f);
			}
			else
			{
				yield return new WaitForSeconds(0.1f);
			}

			// CheckNearMiss encodes its result: a positive value is a left-to-right near miss, a
			// negative value is right-to-left, 77 stands for line 0 (which has no sign), and 0
			// means none.
			int nearMissLine = CheckNearMiss(); 

			// A near miss lights the cells of that payline, then shows the near-miss overlay and,
			// after 2.3 s, the line's NearMiss animation.
			if (nearMissLine != 0)
			{
				int hitIndex = -1;

				if (nearMissLine > 0)
				{
					if (nearMissLine == 77)
					{
						nearMissLine = 0;
					}

					// From the left: the first cell is always lit, and each later cell is lit only
					// if it matches the first symbol or is 10. A mismatch does not stop the scan,
					// so lit cells can have gaps.
					for (int i = 0; i < lines[nearMissLine].Length; i++)
					{
						if (i == 0)
						{
							hitIndex = slotMachine[(int)lines[nearMissLine][i].x][(int)lines[nearMissLine][i].y];
							linesIndicatorsHolder.GetChild(nearMissLine).GetComponent<Line>().fields[i].SetActive(true);
						}
						else
						{
							if (slotMachine[(int)lines[nearMissLine][i].x][(int)lines[nearMissLine][i].y] == hitIndex || slotMachine[(int)lines[nearMissLine][i].x][(int)lines[nearMissLine][i].y] == 10)
							{
								linesIndicatorsHolder.GetChild(nearMissLine).GetComponent<Line>().fields[i].SetActive(true);
							}
							else
							{
								linesIndicatorsHolder.GetChild(nearMissLine).GetComponent<Line>().fields[i].SetActive(false);
							}
						}
					}
				}
				else
				{
					nearMissLine = -nearMissLine;

					if (nearMissLine == 77)
					{
						nearMissLine = 0;
					}

					for (int i = lines[nearMissLine].Length - 1; i >= 0; i--)
					{
						if (i == lines[nearMissLine].Length - 1)
						{
							hitIndex = slotMachine[(int)lines[nearMissLine][i].x][(int)lines[nearMissLine][i].y];
							linesIndicatorsHolder.GetChild(nearMissLine).GetComponent<Line>().fields[i].SetActive(true);
						}
						else
						{
							if (slotMachine[(int)lines[nearMissLine][i].x][(int)lines[nearMissLine][i].y] == hitIndex || slotMachine[(int)lines[nearMissLine][i].x][(int)lines[nearMissLine][i].y] == 10)
							{
								linesIndicatorsHolder.GetChild(nearMissLine).GetComponent<Line>().fields[i].SetActive(true);
							}
							else
							{
								linesIndicatorsHolder.GetChild(nearMissLine).GetComponent<Line>().fields[i].SetActive(false);
							}
						}
					}
				}

				StartCoroutine("NearMissCoroutine");

				// Persisted VIP near-miss counter; the fiftieth unlocks special achievement 4.
				if (GlobalVariables.isVIP && !AchievementIsAlreadyUnlocked(4, 4))
				{
					if (!PlayerPrefs.HasKey("NearMissCounter"))
					{
						PlayerPrefs.SetInt("NearMissCounter", 1);
						PlayerPrefs.Save();
					}
					else
					{
						int nearMissCounter = PlayerPrefs.GetInt("NearMissCounter");
						nearMissCounter++;

						if (nearMissCounter == 50)
						{
							UnlockAchievement(4, 4);
							achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.specialAchievementsSprites[4], GlobalVariables.globalVariables.configSO.specialAchievementsStrings[4], GlobalVariables.globalVariables.configSO.specialAchievementsRewards[4]);
							coins += GlobalVariables.globalVariables.configSO.specialAchievementsRewards[4];
							CoinsManager.coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.specialAchievementsRewards[4]);
							RefreshCoinsText(coins.ToString());
						}
						else
						{
							PlayerPrefs.SetInt("NearMissCounter", nearMissCounter);
							PlayerPrefs.Save();
						}
					}
				}

				yield return new WaitForSeconds(2.3f);
				// nearMissLine already holds the decoded payline index here, matching the child
				// order in linesIndicatorsHolder.
				linesIndicatorsHolder.GetChild(nearMissLine).GetComponent<Line>().lineAnimator.Play("NearMiss", 0, 0f);
			}

			// Losing continuation: same order as the winning one, but with no double-game window
			// and only levelUpOpen checked before the next free or auto spin.
			if (luckySpin)
			{
				StartCoroutine("LuckySpinCoroutine");
				yield return new WaitForSeconds(2.3f);
				OpenSpinningGame();
			}
			else if (freeSpin)
			{
				if (playFreeSpinAnimation)
				{
					SoundManager.Instance.Play_FreeSpinWin();
					playFreeSpinAnimation = false;
					freeSpinAnimationHolder.SetActive(true);
					freeSpinAnimationHolder.transform.GetChild(0).GetComponent<Animator>().Play("Idle", 0, 0f);
					yield return new WaitForSeconds(4);
					freeSpinAnimationHolder.SetActive(false);
				}

				if (shouldShowLevelUp)
				{
					ShowLevelUp();
					shouldShowLevelUp = false;
					yield return new WaitForSeconds(0.5f);
				}

				canSpin = true;

				if (!levelUpOpen)
				{
					if (freeSpinCounter > 0)
					{
						StartFreeSpin();
					}
					else
					{
						freeSpin = false;

						if (autoSpin)
						{
							if (autoSpinCounter > 0)
							{
								autoSpinCounter--;
								StartCoroutine("AutoSpinCoroutine");
								autoSpinCounterText.text = autoSpinCounter.ToString();
							}
							else
							{
								autoSpin = false;
								autoSpinButton.SetCurrentState(AutoSpinButtonStates.AutoSpin);
								spinButton.SetCurrentState(SpinButtonStates.Spin);
							}
						}
						else
						{
							autoSpinButton.SetCurrentState(AutoSpinButtonStates.AutoSpin);
							spinButton.SetCurrentState(SpinButtonStates.Spin);
						}
					}
				}
			}
			else if (autoSpin)
			{
				if (shouldShowLevelUp)
				{
					ShowLevelUp();
					shouldShowLevelUp = false;
					yield return new WaitForSeconds(0.5f);
				}

				canSpin = true;

				if (!levelUpOpen)
				{
					if (autoSpinCounter > 0)
					{
						autoSpinCounter--;
						StartCoroutine("AutoSpinCoroutine");
						autoSpinCounterText.text = autoSpinCounter.ToString();
					}
					else
					{
						autoSpin = false;
						autoSpinButton.SetCurrentState(AutoSpinButtonStates.AutoSpin);
						spinButton.SetCurrentState(SpinButtonStates.Spin);
					}
				}
			}
			else
			{
				if (shouldShowLevelUp)
				{
					ShowLevelUp();
					shouldShowLevelUp = false;
					yield return new WaitForSeconds(0.5f);
				}

				canSpin = true;
				autoSpinButton.SetCurrentState(AutoSpinButtonStates.AutoSpin);
				spinButton.SetCurrentState(SpinButtonStates.Spin);
			}
		}

		// Asks the shared ad instance whether a spin interstitial is available, then allows the
		// menus again.
		ZenvirixCMS.Instance.IsInterstitialAvailable(ZenvirixCMS.spinInterstitial);
		canOpennScrollingMenus = true;
	}

	/// <summary>
	/// Fallback stop 3 s after the spin starts. When StopSpinning runs first it stops this
	/// coroutine by name.
	/// </summary>
	IEnumerator StopSppinningAfterDelay()
	{
		yield return new WaitForSeconds(3.0f);
		StopSpinning();
	}

	public int CheckLinesForWin()
	{
		totalWin = 0;

		for (int i = 0; i < linesPlaying; i++)
		{
			int bonusQualifier = 0;
			int howManylineBoxesHit = 0; ;
			int hitIndex = -1;

			for (int j = 0; j < slotMachine.Count; j++)
			{
				if (j == 0)
				{
					// Scatter symbols 11 and 12 cannot start a line, so hitIndex stays -1 and the
					// line scores nothing.
					if (slotMachine[(int)lines[i][j].x][(int)lines[i][j].y] != 11 && slotMachine[(int)lines[i][j].x][(int)lines[i][j].y] != 12)
					{
						howManylineBoxesHit++;
						hitIndex = slotMachine[(int)lines[i][j].x][(int)lines[i][j].y];

						if (hitIndex == 10)
						{
							bonusQualifier = 1;
						}
					}
					else //if line doesn't work break and go to next line
					{
						break;
					}
				}
				else
				{
					if (slotMachine[(int)lines[i][j].x][(int)lines[i][j].y] == hitIndex || slotMachine[(int)lines[i][j].x][(int)lines[i][j].y] == 10)
					{
						howManylineBoxesHit++;

						// bonusQualifier counts consecutive 10s from the first column; it only
						// grows when it equals the column index, so a 10 after another symbol does
						// not extend it.
						if(bonusQualifier > 0)
						{
							if (slotMachine[(int)lines[i][j].x][(int)lines[i][j].y] == 10)
							{
								if (j == 1)
								{
									bonusQualifier++;
								}
								else if(j == 2)
								{
									if(bonusQualifier == 2)
									{
										bonusQualifier++;
									}
								}
								else if (j == 3)
								{
									if (bonusQualifier == 3)
									{
										bonusQualifier++;
									}
								}
								else if (j == 4)
								{
									if (bonusQualifier == 4)
									{
										bonusQualifier++;
									}
								}
							}
						}
					}
					else if(hitIndex == 10 && bonusQualifier == j && slotMachine[(int)lines[i][j].x][(int)lines[i][j].y] != 11 && slotMachine[(int)lines[i][j].x][(int)lines[i][j].y] != 12)
					{
						hitIndex = slotMachine[(int)lines[i][j].x][(int)lines[i][j].y];
						howManylineBoxesHit++;

						totalWin += CalculateWinForSign(10, bonusQualifier);
					}
					else //if line doesn't work break and go to next line
					{
						break;
					}
				}
			}

			if (hitIndex != -1)
			{
				// Pays only if the table gives more than zero. Example: a low symbol with two
				// cells returns 0, so the line records 0 hits and is not drawn.
				if (CalculateWinForSign(hitIndex, howManylineBoxesHit) > 0)
				{
					totalWin += CalculateWinForSign(hitIndex, howManylineBoxesHit);

					// A five-cell paying line unlocks special achievement 8 for VIP players.
					if (GlobalVariables.isVIP && !AchievementIsAlreadyUnlocked(4, 8) && howManylineBoxesHit == 5)
					{
						UnlockAchievement(4, 8);
						achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.specialAchievementsSprites[8], GlobalVariables.globalVariables.configSO.specialAchievementsStrings[8], GlobalVariables.globalVariables.configSO.specialAchievementsRewards[8]);
						coins += GlobalVariables.globalVariables.configSO.specialAchievementsRewards[8];
						CoinsManager.coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.specialAchievementsRewards[8]);
						RefreshCoinsText(coins.ToString());
					}

					hitsPerLine[i] = howManylineBoxesHit;
				}
				else
				{
					hitsPerLine[i] = 0;
				}
			}
			else
			{
				hitsPerLine[i] = 0;
			}
		}

		// Unplayed lines are zeroed so the win-line coroutines skip them.
		for (int i = linesPlaying; i < lines.Count; i++)
		{
			hitsPerLine[i] = 0;
		}

		// Coins are credited at once; the header text is updated after the coin animation in
		// AddTotalCoinsCoroutine.
		if (totalWin > 0)
		{
			coins += totalWin;
			CoinsManager.coinsManager.EarnCoins(totalWin);
			roundWonText.text = totalWin.ToString();
			StartCoroutine("AddTotalCoinsCoroutine");

			ShowWinLines();
		}

		// Runs for every spin, win or not, and may set freeSpin or luckySpin, which
		// StopSpinningCoroutine reads right after.
		CheckForLuckySpinsAndBonusExp();

		return totalWin;
	}

	/// <summary>
	/// For each played payline, counts matching cells from the left (against the first symbol) and
	/// from the right (against the last), with 10 matching either. Mismatches do not stop the
	/// count. The first line with exactly four from the left is returned, else one with exactly
	/// four from the right. Example: 3,3,7,3,3 scores nothing as a line but counts four from the
	/// left.
	/// </summary>
	public int CheckNearMiss()
	{
		int index = 0;

		for (int i = 0; i < linesPlaying; i++) //check all lines only for 4 in a row
		{
			int howManyLineBoxesHitFromTheLeft = 0;
			int howManyLineBoxesHitFromTheRight = 0;

			int hitIndex = -1;
			int hitIndexFromTheRight = -1;

			for (int j = 0; j < slotMachine.Count; j++)
			{
				if (j == 0) //set the first field of the line
				{
					if (slotMachine[(int)lines[i][j].x][(int)lines[i][j].y] != 11 && slotMachine[(int)lines[i][j].x][(int)lines[i][j].y] != 12)
					{
						howManyLineBoxesHitFromTheLeft++;
						hitIndex = slotMachine[(int)lines[i][j].x][(int)lines[i][j].y];
					}
				}
				else // check if the next field  is the same as the fisrt, hitIndex, or a bonus (10)
				{
					if (slotMachine[(int)lines[i][j].x][(int)lines[i][j].y] == hitIndex || slotMachine[(int)lines[i][j].x][(int)lines[i][j].y] == 10)
					{
						howManyLineBoxesHitFromTheLeft++;
					}
				}

				if (j == 0) //set the first field of the line
				{
					if (slotMachine[(int)lines[i][slotMachine.Count - 1].x][(int)lines[i][slotMachine.Count - 1].y] != 11 && slotMachine[(int)lines[i][slotMachine.Count - 1].x][(int)lines[i][slotMachine.Count - 1].y] != 12)
					{
						howManyLineBoxesHitFromTheRight++;
						hitIndexFromTheRight = slotMachine[(int)lines[i][slotMachine.Count - j - 1].x][(int)lines[i][slotMachine.Count - j - 1].y];
					}
				}
				else // check if the next field  is the same as the fisrt, hitIndex, or a bonus (10)
				{
					if (slotMachine[(int)lines[i][slotMachine.Count - j - 1].x][(int)lines[i][slotMachine.Count - j - 1].y] == hitIndexFromTheRight || slotMachine[(int)lines[i][slotMachine.Count - j - 1].x][(int)lines[i][slotMachine.Count - j - 1].y] == 10)
					{
						howManyLineBoxesHitFromTheRight++;
					}
				}
			}

			if (howManyLineBoxesHitFromTheLeft == 4)
			{
				if (i != 0)
				{
					return (i);
				}
				else
				{
					return (77);
				}
			}
			else if (howManyLineBoxesHitFromTheRight == 4)
			{
				if (i != 0)
				{
					return (-i);
				}
				else
				{
					return (-77);
				}
			}
		}

		return (index);
	}

	/// <summary>
	/// Counts symbols 11 and 12 over the whole grid, not per payline. Three or four of 11 add 3 or
	/// 5 free spins, five or more add 10; lucky spins are set to 1, 2 or 5 the same way. Each 11
	/// also plays its Hit animation and adds experience.
	/// </summary>
	public void CheckForLuckySpinsAndBonusExp()
	{
		int freeSpinHits = 0;
		int luckySpinHits = 0;

		for (int i = 0; i < slotMachine.Count; i++)
		{
			for (int j = 0; j < slotMachine[i].Count; j++)
			{
				if(slotMachine[i][j] == 11)
				{
					slotMachineImages[i][j].transform.GetChild(0).GetComponent<Animator>().Play("Hit", 0, 0f);
					freeSpinHits++;
				}
				else if(slotMachine[i][j] == 12)
				{
					luckySpinHits++;
				}
			}
		}

		if (freeSpinHits >= 3 && freeSpinHits < 5)
		{
			playFreeSpinAnimation = true;
			freeSpinCounter += CalculateWinForSign(11, freeSpinHits);
		
			// The first free-spin award unlocks win achievement 3; VIP players get the reward
			// times 1.1, truncated, so 333 becomes 366.
			if (!AchievementIsAlreadyUnlocked(0, 3))
			{
				UnlockAchievement(0, 3);

				if (!GlobalVariables.isVIP)
				{
					achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.winachievementsSprites[3], GlobalVariables.globalVariables.configSO.winAchievementsStrings[3], GlobalVariables.globalVariables.configSO.winAchievementsRewards[3]);
					coins += GlobalVariables.globalVariables.configSO.winAchievementsRewards[3];
					CoinsManager.coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.winAchievementsRewards[3]);
				}
				else
				{
					int winWithVIP = (int)(GlobalVariables.globalVariables.configSO.winAchievementsRewards[3] * 1.1f);
					achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.winachievementsSprites[3], GlobalVariables.globalVariables.configSO.winAchievementsStrings[3], winWithVIP);
					coins += winWithVIP;
					CoinsManager.coinsManager.EarnCoins(winWithVIP);
				}

				RefreshCoinsText(coins.ToString());
			}

			// VIP count of free-spin awards, stored under the LuckySpinCounter key; the fiftieth
			// unlocks special achievement 7.
			if(GlobalVariables.isVIP && !AchievementIsAlreadyUnlocked(4, 7))
			{
				if (!PlayerPrefs.HasKey("LuckySpinCounter"))
				{
					PlayerPrefs.SetInt("LuckySpinCounter", 1);
					PlayerPrefs.Save();
				}
				else
				{
					int freeSpinRoundCounter = PlayerPrefs.GetInt("LuckySpinCounter");
					freeSpinRoundCounter++;

					if (freeSpinRoundCounter == 50)
					{
						UnlockAchievement(4, 7);
						achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.specialAchievementsSprites[7], GlobalVariables.globalVariables.configSO.specialAchievementsStrings[7], GlobalVariables.globalVariables.configSO.specialAchievementsRewards[7]);
						coins += GlobalVariables.globalVariables.configSO.specialAchievementsRewards[7];
						CoinsManager.coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.specialAchievementsRewards[7]);
						RefreshCoinsText(coins.ToString());
					}
					else
					{
						PlayerPrefs.SetInt("LuckySpinCounter", freeSpinRoundCounter);
						PlayerPrefs.Save();
					}
				}
			}
		}
		else if (freeSpinHits >= 5)
		{
			playFreeSpinAnimation = true;
			freeSpinCounter += CalculateWinForSign(11, 5);

			if (!AchievementIsAlreadyUnlocked(0, 3))
			{
				UnlockAchievement(0, 3);

				if (!GlobalVariables.isVIP)
				{
					achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.winachievementsSprites[3], GlobalVariables.globalVariables.configSO.winAchievementsStrings[3], GlobalVariables.globalVariables.configSO.winAchievementsRewards[3]);
					coins += GlobalVariables.globalVariables.configSO.winAchievementsRewards[3];
					CoinsManager.coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.winAchievementsRewards[3]);
				}
				else
				{
					int winWithVIP = (int)(GlobalVariables.globalVariables.configSO.winAchievementsRewards[3] * 1.1f);
					achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.winachievementsSprites[3], GlobalVariables.globalVariables.configSO.winAchievementsStrings[3], winWithVIP);
					coins += winWithVIP;
					CoinsManager.coinsManager.EarnCoins(winWithVIP);
				}

				RefreshCoinsText(coins.ToString());
			}
		}

		// Any remaining free spins, new or left over, switch the buttons to free-spin mode and
		// update the counter text.
		if (freeSpinCounter > 0)
		{
			freeSpin = true;
			autoSpinButton.SetCurrentState(AutoSpinButtonStates.FreeSpinsLeft);
			spinButton.SetCurrentState(SpinButtonStates.FreeSpin);
			freeSpinCounterText.text = freeSpinCounter.ToString();
		}

		if(freeSpinHits > 0)
		{
			SoundManager.Instance.Play_DiamondSlot();
			// Each symbol 11 is worth 50 experience times GlobalVariables.scatterFactor.
			AddExp(freeSpinHits * 50 * GlobalVariables.scatterFactor);
		}

		if (luckySpinHits >= 3 && luckySpinHits < 5)
		{
			luckySpinCounter = CalculateWinForSign(12, luckySpinHits);
		}
		else if(luckySpinHits >= 5)
		{
			luckySpinCounter = CalculateWinForSign(12, 5);
		}
		else
		{
			luckySpinCounter = 0;
		}

		// luckySpin is only set here; it is not cleared in this method.
		if(luckySpinCounter > 0)
		{
			luckySpin = true;
		}
	}

	public void ShowWinLines()
	{
		StartCoroutine("ShowWinLinesCoroutine");
	}

	/// <summary>
	/// Draws each paying line once, 1.3 s apart, then hands over to the repeating full-line cycle.
	/// </summary>
	IEnumerator ShowWinLinesCoroutine()
	{
		int linesSoundIndex = 0;

		for (int i = 0; i < hitsPerLine.Count; i++)
		{
			if (hitsPerLine[i] > 0)
			{
				SoundManager.Instance.Play_LineDrawFirstTime(linesSoundIndex);
				
				linesSoundIndex++;

				// Sound index wraps at the clip count. Example: with 3 clips the lines use 0, 1,
				// 2, 0.
				if(linesSoundIndex == SoundManager.Instance.lineDrawFirstTime.Length)
				{
					linesSoundIndex = 0;
				}

				linesIndicatorsHolder.GetChild(i).GetComponent<Line>().ShowLineFirstTime(hitsPerLine[i]);
				yield return new WaitForSeconds(1.3f);
			}
		}

		StartCoroutine("ShowFullWinLinesCoroutine");
	}

	IEnumerator ShowFullWinLinesCoroutine()
	{
		bool atLeastOneHit = false;

		for (int i = 0; i < hitsPerLine.Count; i++)
		{
			if (hitsPerLine[i] > 0)
			{
				atLeastOneHit = true;
				
				linesIndicatorsHolder.GetChild(i).GetComponent<Line>().ShowFullLine();
				yield return new WaitForSeconds(1.05f);
			}
		}

		if (atLeastOneHit)
		{
			StartCoroutine("ShowFullWinLinesCoroutine");
		}
	}

	/// <summary>
	/// Stops the win-line cycle and shows exactly the played lines, hiding the rest.
	/// </summary>
	public void ShowPlayingLines()
	{
		StopCoroutine("ShowWinLinesCoroutine");
		StopCoroutine("ShowFullWinLinesCoroutine");

		for (int i = 0; i < linesPlaying; i++)
		{
			linesIndicatorsHolder.GetChild(i).GetComponent<Line>().SetLineVisible();
		}

		for (int i = linesPlaying; i < lines.Count; i++)
		{
			linesIndicatorsHolder.GetChild(i).GetComponent<Line>().SetLineInvisible();
		}
	}

	/// <summary>
	/// Stops the win-line cycle and hides only the played lines.
	/// </summary>
	public void StopShowingLines()
	{
		StopCoroutine("ShowWinLinesCoroutine");
		StopCoroutine("ShowFullWinLinesCoroutine");

		for (int i = 0; i < linesPlaying; i++)
		{
			linesIndicatorsHolder.GetChild(i).GetComponent<Line>().SetLineInvisible();
		}
	}

	/// <summary>
	/// Looks up the symbol's table through betTypesBySigns, so signIndex must be 0 to 12. Types 1
	/// to 5 pay from three hits, types 6 to 11 from two, scaled by betPerLineWhileSpinning. Types
	/// 12 and 13 return plain spin counts independent of the bet. Example: four of a type-7 symbol
	/// at bet 5 returns 500.
	/// </summary>
	public int CalculateWinForSign(int signIndex, int hits)
	{
		switch (betTypesBySigns[signIndex])
		{
			case BetTypes.type1:
				switch (hits)
				{
					case 3: return betPerLineWhileSpinning * 3;
					case 4: return betPerLineWhileSpinning * 15;
					case 5: return betPerLineWhileSpinning * 50;
					default: return 0;
				}

			case BetTypes.type2:
				switch (hits)
				{
					case 3: return betPerLineWhileSpinning * 4;
					case 4: return betPerLineWhileSpinning * 20;
					case 5: return betPerLineWhileSpinning * 60;
					default: return 0;
				}

			case BetTypes.type3:
				switch (hits)
				{
					case 3: return betPerLineWhileSpinning * 5;
					case 4: return betPerLineWhileSpinning * 25;
					case 5: return betPerLineWhileSpinning * 70;
					default: return 0;
				}

			case BetTypes.type4:
				switch (hits)
				{
					case 3: return betPerLineWhileSpinning * 7;
					case 4: return betPerLineWhileSpinning * 30;
					case 5: return betPerLineWhileSpinning * 80;
					default: return 0;
				}

			case BetTypes.type5:
				switch (hits)
				{
					case 3: return betPerLineWhileSpinning * 15;
					case 4: return betPerLineWhileSpinning * 50;
					case 5: return betPerLineWhileSpinning * 100;
					default: return 0;
				}

			case BetTypes.type6:
				switch (hits)
				{
					case 2: return betPerLineWhileSpinning;
					case 3: return betPerLineWhileSpinning * 15;
					case 4: return betPerLineWhileSpinning * 75;
					case 5: return betPerLineWhileSpinning * 200;
					default: return 0;
				}

			case BetTypes.type7:
				switch (hits)
				{
					case 2: return betPerLineWhileSpinning * 2;
					case 3: return betPerLineWhileSpinning * 20;
					case 4: return betPerLineWhileSpinning * 100;
					case 5: return betPerLineWhileSpinning * 250;
					default: return 0;
				}

			case BetTypes.type8:
				switch (hits)
				{
					case 2: return betPerLineWhileSpinning * 2;
					case 3: return betPerLineWhileSpinning * 30;
					case 4: return betPerLineWhileSpinning * 150;
					case 5: return betPerLineWhileSpinning * 500;
					default: return 0;
				}

			case BetTypes.type9:
				switch (hits)
				{
					case 2: return betPerLineWhileSpinning * 3;
					case 3: return betPerLineWhileSpinning * 40;
					case 4: return betPerLineWhileSpinning * 200;
					case 5: return betPerLineWhileSpinning * 750;
					default: return 0;
				}

			case BetTypes.type10:
				switch (hits)
				{
					case 2: return betPerLineWhileSpinning * 5;
					case 3: return betPerLineWhileSpinning * 50;
					case 4: return betPerLineWhileSpinning * 250;
					case 5: return betPerLineWhileSpinning * 1000;
					default: return 0;
				}

			case BetTypes.type11:
				switch (hits)
				{
					case 2: return betPerLineWhileSpinning * 10;
					case 3: return betPerLineWhileSpinning * 100;
					case 4: return betPerLineWhileSpinning * 1000;
					case 5: return betPerLineWhileSpinning * 50000;
					default: return 0;
				}

			case BetTypes.type12:
				switch (hits)
				{
					case 3: return 3;
					case 4: return 5;
					case 5: return 10;
					default: return 0;
				}

			case BetTypes.type13:
				switch (hits)
				{
					case 3: return 1;
					case 4: return 2;
					case 5: return 5;
					default: return 0;
				}
			default: return 0;
		}
	}

	/// <summary>
	/// Returns the grid cells' child animators to Idle. It loops over slotMachine row counts, so
	/// the extra image per column is left as it is.
	/// </summary>
	public void ResetWinFields()
	{
		for (int i = 0; i < slotMachine.Count; i++)
		{
			for (int j = 0; j < slotMachine[i].Count; j++)
			{
				slotMachineImages[i][j].transform.GetChild(0).GetComponent<Animator>().Play("Idle", 0, 0f);
			}
		}
	}

	/// <summary>
	/// One button for both actions: start when a spin is allowed, otherwise stop one in progress.
	/// </summary>
	public void BetButton()
	{
		if (canSpin)
		{
			StartSpinning();
		}
		else if (spinning)
		{
			StopSpinning();
		}
	}

	/// <summary>
	/// Re-starts itself each real-time second, unaffected by Time.timeScale, until CoinsManager
	/// reports the reward ready, then plays the Claim animation.
	/// </summary>
	IEnumerator CountSecondsForCoinsReward()
	{
		yield return new WaitForSecondsRealtime(1.0f);

		TimeSpan ts = TimeSpan.FromSeconds(CoinsManager.secondsLeftForNextCoinsReward);
		RefreshTimeLeftText(string.Format("{0:00}:{1:00}:{2:00}", (int)ts.TotalHours, ts.Minutes, ts.Seconds));

		if (!CoinsManager.coinsRewardReady)
		{
			StartCoroutine("CountSecondsForCoinsReward");
		}
		else
		{
			claimTokensAnimator.Play("Claim", 0, 0f);
		}
	}

	public void RefreshCoinsText(string coins)
	{
		coinsNumberText.text = coins;
	}

	public void RefreshTimeLeftText(string timeLeftForNextCoinsReward)
	{
		coinsRewardCountDownText.text = timeLeftForNextCoinsReward;
	}

	public void RefreshPlayerLevelText()
	{
		playerLevelText.text = PlayerLevelingManager.playerLevel.ToString();
	}

	public void RefreshPlayerExperience()
	{
	}

	public void RefreshLinesPlayingText()
	{
		currentLinesPlayingText.text = linesPlaying.ToString();
	}

	/// <summary>
	/// Adds CoinsManager.coinsReward to the local coins before ClaimCoins, then restarts the
	/// countdown. For VIP players the first claim stores the date. A later claim on that same
	/// stored date unlocks special achievement 0. The date is written only when the key is missing.
	/// </summary>
	public void CollectCoinsReward()
	{
		if(CoinsManager.coinsRewardReady)
		{
			SoundManager.Instance.Play_CoinsWon();
			coins += CoinsManager.coinsReward;
			CoinsManager.coinsManager.ClaimCoins();

			TimeSpan ts = TimeSpan.FromSeconds(CoinsManager.secondsLeftForNextCoinsReward);
			RefreshTimeLeftText(string.Format("{0:00}:{1:00}:{2:00}", (int)ts.TotalHours, ts.Minutes, ts.Seconds));
			RefreshCoinsText(coins.ToString());
			StartCoroutine("CountSecondsForCoinsReward");
			claimTokensAnimator.Play("ClaimCoins", 0, 0f);

			if (GlobalVariables.isVIP)
			{
				if (!PlayerPrefs.HasKey("LastPickedRewardDate"))
				{
					PlayerPrefs.SetString("LastPickedRewardDate", DateTime.Now.ToShortDateString());
				}
				else if (!AchievementIsAlreadyUnlocked(4, 0))
				{
					DateTime dt;
					bool canConvert = DateTime.TryParse(PlayerPrefs.GetString("LastPickedRewardDate"), out dt);

					if (canConvert)
					{
						if (dt.Date == DateTime.Now.Date)
						{
							UnlockAchievement(4, 0);
							achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.specialAchievementsSprites[0], GlobalVariables.globalVariables.configSO.specialAchievementsStrings[0], GlobalVariables.globalVariables.configSO.specialAchievementsRewards[0]);
							coins += GlobalVariables.globalVariables.configSO.specialAchievementsRewards[0];
							CoinsManager.coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.specialAchievementsRewards[0]);
							RefreshCoinsText(coins.ToString());
						}
					}
				}
			}
		}
	}

	public void AddExp(int amount)
	{
		StartCoroutine(AddExpCoroutine(amount));
	}

	/// <summary>
	/// Start and target fill are computed from the old experience before AddExperience is called.
	/// The bar then grows by 0.1 times Time.deltaTime per pass, one pass every 0.02 s. Example:
	/// previous 100, next 300, experience 150 and amount 50 animate from 0.25 to 0.5. A level-up
	/// mid-way rescales both values to the new level.
	/// </summary>
	IEnumerator AddExpCoroutine(int amount)
	{
		int totalExperienceForLevel = PlayerLevelingManager.nextLevelExperienceRequired - PlayerLevelingManager.previousLevelExperienceRequired;
		int collectedExperienceForLevel = PlayerLevelingManager.playerExperience - PlayerLevelingManager.previousLevelExperienceRequired;
		float currentProgressBarValue = (float)collectedExperienceForLevel / (float)totalExperienceForLevel;
		float incProgressBarValue = (float)(collectedExperienceForLevel + amount) / (float)totalExperienceForLevel;

		PlayerLevelingManager.playerLevelingManager.AddExperience(amount);

		while (currentProgressBarValue < incProgressBarValue)
		{
			currentProgressBarValue += 0.1f * Time.deltaTime;
			experienceProgressBar.fillAmount = currentProgressBarValue;
			yield return new WaitForSeconds(0.02f);

			if (PlayerLevelingManager.playerLevelingManager.CheckForLevelUp())
			{
				PlayerLevelingManager.playerLevelingManager.LevelUp();
				RefreshPlayerLevelText();
				RefreshPlayerExperience();

				// With the spinning game open the panel shows now; otherwise it is deferred to the
				// spin-end continuation through shouldShowLevelUp.
				if(!spinningGame.activeInHierarchy)
				{
					shouldShowLevelUp = true;
				}
				else
				{
					ShowLevelUp();
				}

				totalExperienceForLevel = PlayerLevelingManager.nextLevelExperienceRequired - PlayerLevelingManager.previousLevelExperienceRequired;
				collectedExperienceForLevel = PlayerLevelingManager.playerExperience - PlayerLevelingManager.previousLevelExperienceRequired;
				currentProgressBarValue = (float)collectedExperienceForLevel / (float)totalExperienceForLevel;
				// The collected experience already holds the gain, so it is the new target.
				incProgressBarValue = (float)collectedExperienceForLevel / (float)totalExperienceForLevel;
				experienceProgressBar.fillAmount = currentProgressBarValue;
			}
		}

		RefreshPlayerExperience();
		// Snaps the bar to the final target, since the stepped fill can overshoot it slightly.
		experienceProgressBar.fillAmount = incProgressBarValue;
	}

	/// <summary>
	/// Starts an auto-spin run under the same coin, level-up and lucky-spin conditions as a manual
	/// spin. The counter is decremented once for the spin starting now, and again before each
	/// follow-up. Example: 10 gives one spin here and nine follow-ups, counting 9 down to 0. The
	/// resume paths call it with the remaining count.
	/// </summary>
	public void StartAutoSpin(int spinsAmount)
	{
		if ((canSpin && coins - totalBet >= 0 && !levelUpOpen && !luckySpin))
		{
			for (int i = 0; i < slotsColumns.Count; i++)
			{
				slotsColumns[i].Play("Idle", 0, 0f);
			}

			if (autoSpinOpen)
			{
				ToggleAutoSpinMenu();
			}

			autoSpinCounter = spinsAmount;
			autoSpinButton.SetCurrentState(AutoSpinButtonStates.SpinsLeft);
			spinButton.SetCurrentState(SpinButtonStates.StopAutoSpin);
			autoSpin = true;
			// canSpin must be true when AutoSpinCoroutine calls StartSpinning.
			canSpin = true;
			StartCoroutine("AutoSpinCoroutine");
			autoSpinCounter--;
			autoSpinCounterText.text = autoSpinCounter.ToString();
		}
		else if (canSpin && coins - totalBet < 0 && !levelUpOpen && !luckySpin)
		{
			GameObject.Find("CasinoInterface/CoinsHolder").GetComponent<Animator>().Play("NoCoins", 0, 0f);

			if (autoSpin)
			{
				autoSpin = false;
				autoSpinCounter = 0;
				spinButton.SetCurrentState(SpinButtonStates.Spin);
				autoSpinButton.SetCurrentState(AutoSpinButtonStates.AutoSpin);
			}
		}
	}

	/// <summary>
	/// Clears autoSpin before stopping, so the continuation's re-check of autoSpin ends the run
	/// after this spin.
	/// </summary>
	public void StopAutoSpin()
	{
		autoSpin = false;
		StopSpinning();
		autoSpinButton.SetCurrentState(AutoSpinButtonStates.AutoSpin);
		spinButton.SetCurrentState(SpinButtonStates.Spin);
	}

	/// <summary>
	/// Spins for 1 s, then stops. If StartSpinning refused, spinning stays false and StopSpinning
	/// does nothing.
	/// </summary>
	IEnumerator AutoSpinCoroutine()
	{
		autoSpinButton.SetCurrentState(AutoSpinButtonStates.SpinsLeft);
		spinButton.SetCurrentState(SpinButtonStates.StopAutoSpin);
		StartSpinning();
		yield return new WaitForSeconds(1.0f);
		StopSpinning();
	}

	/// <summary>
	/// freeSpin is set before the coroutine so StartSpinning skips the coin check; the counter
	/// drops by one for the spin starting now.
	/// </summary>
	public void StartFreeSpin()
	{
		for (int i = 0; i < slotsColumns.Count; i++)
		{
			slotsColumns[i].Play("Idle", 0, 0f);
		}

		autoSpinButton.SetCurrentState(AutoSpinButtonStates.FreeSpinsLeft);
		spinButton.SetCurrentState(SpinButtonStates.FreeSpin);
		freeSpin = true;
		canSpin = true;
		StartCoroutine("FreeSpinCoroutine");
		freeSpinCounter--;
		freeSpinCounterText.text = freeSpinCounter.ToString();
	}

	public void StopFreeSpin()
	{
		freeSpin = false;
		StopSpinning();
		autoSpinButton.SetCurrentState(AutoSpinButtonStates.AutoSpin);
		spinButton.SetCurrentState(SpinButtonStates.Spin);
	}

	/// <summary>
	/// Same 1-second spin-then-stop as auto spins.
	/// </summary>
	IEnumerator FreeSpinCoroutine()
	{
		StartSpinning();
		yield return new WaitForSeconds(1.0f);
		StopSpinning();
	}

	/// <summary>
	/// Stops both line coroutines, since they share showingLineIndex, and halts each cell's
	/// indicator animator before replaying the line.
	/// </summary>
	public void ShowLine(int lineIndex)
	{
		showingLineIndex = lineIndex;
		StopCoroutine("ShowLineCoroutine");
		StopCoroutine("ShowNotLineCoroutine");

		for (int i = 0; i < lines[showingLineIndex].Length; i++)
		{
			slotMachineImages[(int)lines[showingLineIndex][i].x][(int)lines[showingLineIndex][i].y].transform.Find("LineIndicatorHolder").GetComponent<Animator>().StopPlayback();
		}

		StartCoroutine("ShowLineCoroutine");
	}

	public void ShowNotLine(int lineIndex)
	{
		showingLineIndex = lineIndex;
		StopCoroutine("ShowLineCoroutine");
		StopCoroutine("ShowNotLineCoroutine");

		for (int i = 0; i < lines[showingLineIndex].Length; i++)
		{
			slotMachineImages[(int)lines[showingLineIndex][i].x][(int)lines[showingLineIndex][i].y].transform.Find("LineIndicatorHolder").GetComponent<Animator>().StopPlayback();
		}

		StartCoroutine("ShowNotLineCoroutine");
	}

	/// <summary>
	/// Lights the five cells 0.17 s apart, so the last starts 0.68 s after the first.
	/// </summary>
	IEnumerator ShowLineCoroutine()
	{
		for (int i = 0; i < lines[showingLineIndex].Length; i++)
		{
			slotMachineImages[(int)lines[showingLineIndex][i].x][(int)lines[showingLineIndex][i].y].transform.Find("LineIndicatorHolder").GetComponent<Animator>().Play("Line", 0, 0f);
			yield return new WaitForSeconds(0.17f);
		}
	}

	IEnumerator ShowNotLineCoroutine()
	{
		for (int i = 0; i < lines[showingLineIndex].Length; i++)
		{
			slotMachineImages[(int)lines[showingLineIndex][i].x][(int)lines[showingLineIndex][i].y].transform.Find("LineIndicatorHolder").GetComponent<Animator>().Play("NotLine", 0, 0f);
			yield return new WaitForSeconds(0.17f);
		}
	}

	/// <summary>
	/// Adds one line up to GlobalVariables.maxLines and animates the newly added line, which is at
	/// index linesPlaying - 1 after the increment.
	/// </summary>
	public void IncreaseLinesPlayingNumber()
	{
		if (linesPlaying < GlobalVariables.maxLines)
		{
			linesPlaying++;
			totalBet = linesPlaying * perLineBet;
			totalBetText.text = totalBet.ToString();
			ShowLine(linesPlaying - 1);
			PlayerPrefs.SetInt("LinesPlaying", linesPlaying);
			PlayerPrefs.Save();
			RefreshLinesPlayingText();
		}
	}

	/// <summary>
	/// The removed line is animated before the decrement. Example: from 5 lines, line index 4 plays
	/// NotLine and the count becomes 4.
	/// </summary>
	public void DecreaseLinesPlayingNumber()
	{
		if (linesPlaying > 1)
		{
			ShowNotLine(linesPlaying - 1);
			linesPlaying--;
			totalBet = linesPlaying * perLineBet;
			totalBetText.text = totalBet.ToString();
			PlayerPrefs.SetInt("LinesPlaying", linesPlaying);
			PlayerPrefs.Save();
			RefreshLinesPlayingText();
		}
	}

	/// <summary>
	/// Allowed only when not spinning and not in free spins. Opening also hides the bet and
	/// auto-spin menus.
	/// </summary>
	public void ToggleLineSetMenu()
	{
		if (!spinning && !freeSpin)
		{
			if (lineSetOpen)
			{
				lineSetOpen = false;
				lineSetAnimator.Play("HideOffers", 0, 0f);
				SoundManager.Instance.Play_SelectMenuShrink();
			}
			else
			{
				lineSetOpen = true;
				lineSetAnimator.Play("ShowOffers", 0, 0f);
				SoundManager.Instance.Play_SelectMenuExpand();

				if (betSetOpen)
				{
					betSetOpen = false;
					betSetAnimator.Play("HideOffers", 0, 0f);
				}

				if (autoSpinOpen)
				{
					autoSpinOpen = false;
					autoSpinSetAnimator.Play("HideOffers", 0, 0f);
				}
			}
		}
	}

	public void ToggleBetSetMenu()
	{
		if (!spinning && !freeSpin)
		{
			if (betSetOpen)
			{
				betSetOpen = false;
				betSetAnimator.Play("HideOffers", 0, 0f);
				SoundManager.Instance.Play_SelectMenuShrink();
			}
			else
			{
				betSetOpen = true;
				betSetAnimator.Play("ShowOffers", 0, 0f);
				SoundManager.Instance.Play_SelectMenuExpand();

				if (lineSetOpen)
				{
					lineSetOpen = false;
					lineSetAnimator.Play("HideOffers", 0, 0f);
				}

				if (autoSpinOpen)
				{
					autoSpinOpen = false;
					autoSpinSetAnimator.Play("HideOffers", 0, 0f);
				}
			}
		}
	}

	/// <summary>
	/// Also blocked during auto spins, pending lucky spins and while columns settle.
	/// </summary>
	public void ToggleAutoSpinMenu()
	{
		if (!spinning && !freeSpin && !autoSpin && !luckySpin && canOpennScrollingMenus)
		{
			if (autoSpinOpen)
			{
				autoSpinOpen = false;
				autoSpinSetAnimator.Play("HideOffers", 0, 0f);
				SoundManager.Instance.Play_SelectMenuShrink();
			}
			else
			{
				autoSpinOpen = true;
				autoSpinSetAnimator.Play("ShowOffers", 0, 0f);
				SoundManager.Instance.Play_SelectMenuExpand();

				if (lineSetOpen)
				{
					lineSetOpen = false;
					lineSetAnimator.Play("HideOffers", 0, 0f);
				}

				if (betSetOpen)
				{
					betSetOpen = false;
					betSetAnimator.Play("HideOffers", 0, 0f);
				}
			}
		}
	}

	/// <summary>
	/// Changes the active line count and recomputes totalBet. The offer child index is the child
	/// count minus the line count. Example: 27 children and 5 lines gives child 22.
	/// </summary>
	public void SetNumberOfLinesPrayerIsGamblingOn(int linesNumberPlaying)
	{
		if (!spinning)
		{
			SoundManager.Instance.Play_ButtonClick();

			// Deselects the offer for the old count before linesPlaying changes, so the old count
			// must lie between 1 and the child count.
			linesOffersHolder.GetChild(linesOffersHolder.childCount - linesPlaying).GetComponent<OfferButton>().DeselectOffer();
			linesPlaying = linesNumberPlaying;
			linesOffersHolder.GetChild(linesOffersHolder.childCount - linesPlaying).GetComponent<OfferButton>().SelectOffer();
			currentLinesPlayingText.text = linesPlaying.ToString();
			totalBet = linesPlaying * perLineBet;
			totalBetText.text = totalBet.ToString();
			PlayerPrefs.SetInt("LinesPlaying", linesPlaying);
			PlayerPrefs.Save();

			if (firstTimeLinesSet)
			{
				if (lineSetOpen)
				{
					ToggleLineSetMenu();
				}

				ShowPlayingLines();
			}
			else
			{
				firstTimeLinesSet = true;
			}
		}
	}

	/// <summary>
	/// Deselects the offer of the current perLineBet, selects the new index and saves it. Example:
	/// index 4 sets 10 per line, and with 20 lines totalBet becomes 200. betPerLineIndex must be
	/// within betsPerLine and the offer children.
	/// </summary>
	public void SetBetPerLine(int betPerLineIndex)
	{
		SoundManager.Instance.Play_ButtonClick();

		betOffersHolder.GetChild(Array.IndexOf(betsPerLine, perLineBet)).GetComponent<OfferButton>().DeselectOffer();
		perLineBet = betsPerLine[betPerLineIndex];
		betOffersHolder.GetChild(betPerLineIndex).GetComponent<OfferButton>().SelectOffer();
		currentBetText.text = perLineBet.ToString();
		totalBet = linesPlaying * perLineBet;
		totalBetText.text = totalBet.ToString();
		PlayerPrefs.SetInt("BetPerLineIndex", betPerLineIndex);
		PlayerPrefs.Save();

		// ToggleBetSetMenu flips the menu state; the Awake call only sets the flag instead.
		if (firstTimeBetSet)
		{
			ToggleBetSetMenu();
		}
		else
		{
			firstTimeBetSet = true;
		}
	}

	/// <summary>
	/// Jumps to the largest unlocked lines and bet. Example: maxLines 20 and maxBetPerLineIndex 6
	/// give 20 times 30 = 600. Menus are hidden directly rather than through the toggles, so no
	/// shrink sound plays.
	/// </summary>
	public void SetMaxBet()
	{
		if (!spinning && !freeSpin)
		{
			linesOffersHolder.GetChild(linesOffersHolder.childCount - linesPlaying).GetComponent<OfferButton>().DeselectOffer();
			linesPlaying = GlobalVariables.maxLines;
			linesOffersHolder.GetChild(linesOffersHolder.childCount - linesPlaying).GetComponent<OfferButton>().SelectOffer();
			currentLinesPlayingText.text = linesPlaying.ToString();
			totalBet = linesPlaying * perLineBet;
			totalBetText.text = totalBet.ToString();

			betOffersHolder.GetChild(Array.IndexOf(betsPerLine, perLineBet)).GetComponent<OfferButton>().DeselectOffer();
			perLineBet = betsPerLine[GlobalVariables.maxBetPerLineIndex];
			betOffersHolder.GetChild(GlobalVariables.maxBetPerLineIndex).GetComponent<OfferButton>().SelectOffer();
			currentBetText.text = perLineBet.ToString();
			totalBet = linesPlaying * perLineBet;
			totalBetText.text = totalBet.ToString();
			// Briefly deactivates the bet menu object and reactivates it after the frame ends.
			StartCoroutine(RefreshObjectCoroutine(betSetAnimator.gameObject));

			StopShowingLines();

			PlayerPrefs.SetInt("LinesPlaying", linesPlaying);
			PlayerPrefs.SetInt("BetPerLineIndex", GlobalVariables.maxBetPerLineIndex);
			PlayerPrefs.Save();

			if (lineSetOpen)
			{
				lineSetOpen = false;
				lineSetAnimator.Play("HideOffers", 0, 0f);
			}

			if (betSetOpen)
			{
				betSetOpen = false;
				betSetAnimator.Play("HideOffers", 0, 0f);
			}

			if (autoSpinOpen)
			{
				autoSpinOpen = false;
				autoSpinSetAnimator.Play("HideOffers", 0, 0f);
			}
		}
	}

	/// <summary>
	/// Deactivates the object until the end of the current frame, then reactivates it.
	/// </summary>
	IEnumerator RefreshObjectCoroutine(GameObject o)
	{
		o.SetActive(false);
		yield return new WaitForEndOfFrame();
		o.SetActive(true);
	}

	public void ShowLevelUp()
	{
		levelUpOpen = true;
		levelUpHolder.SetActive(true);
		SetUnlockedLevelNumber(PlayerLevelingManager.playerLevel);
		levelUpHolder.transform.GetChild(0).GetComponent<Animator>().Play("LevelUnlockedArrive", 0, 0f);
		SoundManager.Instance.Play_LevelUnlocked();
		// Delayed 1.5 s so the new-bet note appears after the panel arrives.
		StartCoroutine("ShowNewBetAndScatter");
		ZenvirixCMS.Instance.IsInterstitialAvailable(ZenvirixCMS.levelUpInterstitial);
	}

	IEnumerator ShowNewBetAndScatter()
	{
		yield return new WaitForSeconds(1.5f);

		// levelPrefs is indexed by level minus one, so level 1 reads entry 0. Past the table no bet
		// is added.
		if (PlayerLevelingManager.playerLevel <= GlobalVariables.globalVariables.configSO.levelPrefs.Length && GlobalVariables.globalVariables.configSO.levelPrefs[(PlayerLevelingManager.playerLevel - 1)].addMaxBet > 0)
		{
			newBetHolder.transform.GetChild(0).GetComponent<Text>().text = GlobalVariables.globalVariables.configSO.levelPrefs[(PlayerLevelingManager.playerLevel - 1)].addMaxBet.ToString();
			newBetHolder.GetComponent<Animator>().Play("Show", 0, 0f);
		}
	}

	/// <summary>
	/// Uses the same guard as ShowNewBetAndScatter so Hide plays only where Show did.
	/// </summary>
	IEnumerator HideNewBetAndScatter()
	{
		yield return new WaitForSeconds(0.4f);

		if (PlayerLevelingManager.playerLevel <= GlobalVariables.globalVariables.configSO.levelPrefs.Length && GlobalVariables.globalVariables.configSO.levelPrefs[(PlayerLevelingManager.playerLevel - 1)].addMaxBet > 0)
		{
			newBetHolder.GetComponent<Animator>().Play("Hide", 0, 0f);
		}
	}

	public void HideLevelUp()
	{
		StartCoroutine("HideLevelUpCoroutine");
	}

	/// <summary>
	/// Sends the panel away, then checks whether the new level unlocks a casino. On a match at
	/// index i, the sprites, strings, rewards and images use entry i - 1, while the line counts use
	/// entries i and i - 1. Without a match it closes the panel and resumes a free or auto run, or
	/// resets the buttons.
	/// </summary>
	IEnumerator HideLevelUpCoroutine()
	{
		levelUpClosing = true;
		levelUpHolder.transform.GetChild(0).GetComponent<Animator>().Play("LevelUnlockedDepart", 0, 0f);
		StartCoroutine("HideNewBetAndScatter");

		yield return new WaitForSeconds(1.5f);

		bool shouldShowNewCasinoUnlocked = false;

		for (int i = 0; i < GlobalVariables.globalVariables.configSO.casinoUnlockLevels.Length; i++)
		{
			if (PlayerLevelingManager.playerLevel == GlobalVariables.globalVariables.configSO.casinoUnlockLevels[i])
			{
				newCasinoUnlockedHolder.SetActive(true);
				shouldShowNewCasinoUnlocked = true;
				newCasinoUnlockedHolder.transform.GetChild(0).GetComponent<Animator>().Play("ShowMenu", 0, 0f);
				UnlockAchievement(1, (i - 1));
				achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.casinoVisitorsSprites[(i - 1)], GlobalVariables.globalVariables.configSO.casinoVisitorsStrings[(i - 1)], GlobalVariables.globalVariables.configSO.casinoVisitorsRewards[(i - 1)]);
				coins += GlobalVariables.globalVariables.configSO.casinoVisitorsRewards[(i - 1)];
				CoinsManager.coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.casinoVisitorsRewards[(i - 1)]);
				RefreshCoinsText(coins.ToString());
				newCasinoUnlockedHolder.GetComponent<NewCasinoUnlocked>().SetNewCasinoUnlocked(GlobalVariables.globalVariables.configSO.casinoImages[(i - 1)], GlobalVariables.globalVariables.configSO.newSkinImages[(i - 1)], GlobalVariables.globalVariables.configSO.casinoLines[i].ToString(), GlobalVariables.globalVariables.configSO.casinoVisitorsRewards[(i - 1)].ToString());

				// Compares the new casino's line count with the previous casino's to decide whether to
				// play the new-line animation.
				if (GlobalVariables.globalVariables.configSO.casinoLines[i] != GlobalVariables.globalVariables.configSO.casinoLines[(i - 1)])
				{
					newCasinoUnlockedHolder.transform.GetChild(0).Find("BackgroundHolder").GetComponent<Animator>().Play("NewCasinoUnlockedIdle", 0, 0f);
					yield return new WaitForSeconds(0.8f);
					newCasinoUnlockedHolder.transform.GetChild(0).Find("BackgroundHolder").GetComponent<Animator>().Play("NewLineOpen", 0, 0f);
				}
				else
				{
					newCasinoUnlockedHolder.transform.GetChild(0).Find("BackgroundHolder").GetComponent<Animator>().Play("NewCasinoUnlockedIdle", 0, 0f);
				}

				// Only the first matching unlock level is handled.
				break;
			}
		}

		// With a casino panel shown, levelUpOpen stays true until HideNewCasinoUnlockedCoroutine
		// closes it and resumes the run.
		if (!shouldShowNewCasinoUnlocked)
		{
			levelUpOpen = false;
			levelUpHolder.SetActive(false);

			if (freeSpin && freeSpinCounter > 0)
			{
				if (playFreeSpinAnimation)
				{
					SoundManager.Instance.Play_FreeSpinWin();
					playFreeSpinAnimation = false;
					freeSpinAnimationHolder.SetActive(true);
					freeSpinAnimationHolder.transform.GetChild(0).GetComponent<Animator>().Play("Idle", 0, 0f);
					yield return new WaitForSeconds(4);
					freeSpinAnimationHolder.SetActive(false);
				}

				// After a winning spin, the double game stays available for an extra 2.3 s before
				// the next free spin.
				if (totalWin > 0)
				{
					canPlayDoubleGame = true;
					yield return new WaitForSeconds(2.3f);
				}

				yield return new WaitForSeconds(2.3f);
				StartFreeSpin();
			}
			else if (autoSpin && autoSpinCounter > 0)
			{
				if (totalWin > 0)
				{
					canPlayDoubleGame = true;
					yield return new WaitForSeconds(2.3f);
				}

				// autoSpin is checked again because StopAutoSpin can clear it during the wait.
				if (autoSpin)
				{
					StartAutoSpin(autoSpinCounter);
				}
			}
			else
			{
				autoSpin = false;
				autoSpinButton.SetCurrentState(AutoSpinButtonStates.AutoSpin);
				spinButton.SetCurrentState(SpinButtonStates.Spin);
			}
		}

		levelUpClosing = false;
	}

	public void HideNewCasinoUnlocked()
	{
		StartCoroutine("HideNewCasinoUnlockedCoroutine");
	}

	/// <summary>
	/// Closes the casino and level-up panels together, then resumes the interrupted run in the same
	/// way as HideLevelUpCoroutine.
	/// </summary>
	IEnumerator HideNewCasinoUnlockedCoroutine()
	{
		newCasinoClosing = true;
		newCasinoUnlockedHolder.transform.GetChild(0).GetComponent<Animator>().Play("HideMenu", 0, 0f);
		yield return new WaitForSeconds(1.5f);
		newCasinoUnlockedHolder.SetActive(false);
		newCasinoClosing = false;
		levelUpOpen = false;
		levelUpHolder.SetActive(false);

		if (freeSpin && freeSpinCounter > 0)
		{
			if (playFreeSpinAnimation)
			{
				SoundManager.Instance.Play_FreeSpinWin();
				playFreeSpinAnimation = false;
				freeSpinAnimationHolder.SetActive(true);
				freeSpinAnimationHolder.transform.GetChild(0).GetComponent<Animator>().Play("Idle", 0, 0f);
				yield return new WaitForSeconds(4);
				freeSpinAnimationHolder.SetActive(false);
			}

			if (totalWin > 0)
			{
				canPlayDoubleGame = true;
				yield return new WaitForSeconds(2.3f);
			}

			yield return new WaitForSeconds(2.3f);
			StartFreeSpin();
		}
		else if (autoSpin && autoSpinCounter > 0)
		{
			if (totalWin > 0)
			{
				canPlayDoubleGame = true;
				yield return new WaitForSeconds(2.3f);
			}

			if (autoSpin)
			{
				StartAutoSpin(autoSpinCounter);
			}
		}
		else
		{
			autoSpin = false;
			autoSpinButton.SetCurrentState(AutoSpinButtonStates.AutoSpin);
			spinButton.SetCurrentState(SpinButtonStates.Spin);
		}
	}

	/// <summary>
	/// Leaves only when no spin, red-black game or spinning game is active, and only on the first
	/// press.
	/// </summary>
	public void BackToSlotSelect()
	{
		if (!backToSloSelectClicked && !spinning && !redBlackCardGame.activeInHierarchy && !spinningGame.activeInHierarchy)
		{
			backToSloSelectClicked = true;
			StartCoroutine("BackToMainMenuCoroutine");
		}
	}

	/// <summary>
	/// Stops coroutines that could start a free or auto spin while the red-black game is open.
	/// </summary>
	public void PlayLowHighGame()
	{
		if (canPlayDoubleGame)
		{
			doubleButtonAnimator.Play("HideButton", 0, 0f);
			StopCoroutine("ReturnToSlotsFromMiniGameCoroutine");
			StopCoroutine("HideNewCasinoUnlockedCoroutine");
			StopCoroutine("HideLevelUpCoroutine");
			OpenRedBlackGame();
		}
	}

	public void OpenRedBlackGame()
	{
		StopCoroutine("ShowWinLinesCoroutine");
		StopCoroutine("ShowFullWinLinesCoroutine");
		StartCoroutine("OpenRedBlackGameCoroutine");
	}

	/// <summary>
	/// The gameplay menu is hidden 0.35 s later, after the mini game's show animation has covered
	/// it.
	/// </summary>
	IEnumerator OpenRedBlackGameCoroutine()
	{
		redBlackCardGame.SetActive(true);
		redBlackCardGame.GetComponent<LowHighGameManager>().StartNewGame();
		redBlackCardGame.transform.GetChild(0).GetComponent<Animator>().Play("ShowMenu", 0, 0f);
		yield return new WaitForSeconds(0.35f);
		gameplayMenu.SetActive(false);
	}

	public void OpenSpinningGame()
	{
		StopCoroutine("ShowWinLinesCoroutine");
		StartCoroutine("OpenSpinningGameCoroutine");
	}

	IEnumerator OpenSpinningGameCoroutine()
	{
		spinningGame.SetActive(true);
		spinningGame.GetComponent<LuckySpinGame>().StartGame();
		spinningGame.transform.GetChild(0).GetComponent<Animator>().Play("ShowMenu", 0, 0f);
		yield return new WaitForSeconds(0.35f);
		gameplayMenu.SetActive(false);
	}

	public void ReturnToSlotsFromMiniGame()
	{
		StartCoroutine("ReturnToSlotsFromMiniGameCoroutine");
	}

	/// <summary>
	/// Shows the slots again and restores coin and won texts. From the red-black game it takes that
	/// game's autoSpin value. From the spinning game with a win pending, the double game opens for
	/// 4.5 s during free or auto runs. It then resumes free spins, auto spins or manual play.
	/// </summary>
	IEnumerator ReturnToSlotsFromMiniGameCoroutine()
	{
		ZenvirixCMS.Instance.IsInterstitialAvailable(ZenvirixCMS.spinExitInterstitial);
		gameplayMenu.SetActive(true);
		RefreshCoinsText(coins.ToString());
		roundWonText.text = totalWin.ToString();

		StopCoroutine("ShowWinLinesCoroutine");
		StopCoroutine("ShowFullWinLinesCoroutine");

		if (redBlackCardGame.activeInHierarchy)
		{
			autoSpin = LowHighGameManager.Instance.autoSpin;
			redBlackCardGame.transform.GetChild(0).GetComponent<Animator>().Play("HideMenu", 0, 0f);
			yield return new WaitForSeconds(0.35f);
			redBlackCardGame.SetActive(false);
		}
		else if (spinningGame.activeInHierarchy)
		{
			spinningGame.transform.GetChild(0).GetComponent<Animator>().Play("HideMenu", 0, 0f);
			yield return new WaitForSeconds(0.35f);
			spinningGame.SetActive(false);

			if (totalWin > 0)
			{
				// Opened and then closed again; in manual play the final branch re-enables it when
				// totalWin is above zero.
				canPlayDoubleGame = true;

				if(freeSpin || autoSpin)
				{
					yield return new WaitForSeconds(4.5f);
				}

				canPlayDoubleGame = false;
			}
		}

		// Restarts the full win-line cycle that was stopped above.
		StartCoroutine("ShowFullWinLinesCoroutine");

		if (freeSpin && freeSpinCounter > 0)
		{
			if (playFreeSpinAnimation)
			{
				SoundManager.Instance.Play_FreeSpinWin();
				playFreeSpinAnimation = false;
				freeSpinAnimationHolder.SetActive(true);
				freeSpinAnimationHolder.transform.GetChild(0).GetComponent<Animator>().Play("Idle", 0, 0f);
				yield return new WaitForSeconds(4);
				freeSpinAnimationHolder.SetActive(false);
			}

			autoSpinButton.SetCurrentState(AutoSpinButtonStates.FreeSpinsLeft);
			spinButton.SetCurrentState(SpinButtonStates.FreeSpin);
			yield return new WaitForSeconds(0.5f);
			// canSpin is set before StartFreeSpin so the resumed spin is accepted.
			canSpin = true;
			StartFreeSpin();
		}
		else if (autoSpin && autoSpinCounter > 0)
		{
			autoSpinButton.SetCurrentState(AutoSpinButtonStates.SpinsLeft);
			spinButton.SetCurrentState(SpinButtonStates.StopAutoSpin);
			yield return new WaitForSeconds(0.5f);
			canSpin = true;

			if (autoSpin)
			{
				StartAutoSpin(autoSpinCounter);
			}
		}
		else
		{
			autoSpin = false;
			freeSpin = false;
			canSpin = true;

			if(totalWin > 0)
			{
				canPlayDoubleGame = true;
			}

			autoSpinButton.SetCurrentState(AutoSpinButtonStates.AutoSpin);
			spinButton.SetCurrentState(SpinButtonStates.Spin);
		}
	}

	/// <summary>
	/// The first big win unlocks win achievement 0, with VIP players paid 1.1 times, truncated. It
	/// then adds to the big/mega streak and shows the overlay for 4 s, matching the wait in
	/// StopSpinningCoroutine.
	/// </summary>
	IEnumerator BigWinCoroutine()
	{
		if (!AchievementIsAlreadyUnlocked(0, 0))
		{
			UnlockAchievement(0, 0);

			if (!GlobalVariables.isVIP)
			{
				achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.winachievementsSprites[0], GlobalVariables.globalVariables.configSO.winAchievementsStrings[0], GlobalVariables.globalVariables.configSO.winAchievementsRewards[0]);
				coins += GlobalVariables.globalVariables.configSO.winAchievementsRewards[0];
				CoinsManager.coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.winAchievementsRewards[0]);
			}
			else
			{
				int winWithVIP = (int)(GlobalVariables.globalVariables.configSO.winAchievementsRewards[0] * 1.1f);
				achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.winachievementsSprites[0], GlobalVariables.globalVariables.configSO.winAchievementsStrings[0], winWithVIP);
				coins += winWithVIP;
				CoinsManager.coinsManager.EarnCoins(winWithVIP);
			}

			RefreshCoinsText(coins.ToString());
		}

		bigStreakCounter++;

		if (GlobalVariables.isVIP && bigStreakCounter == 3 && !AchievementIsAlreadyUnlocked(4, 9))
		{
			UnlockAchievement(4, 9);
			achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.specialAchievementsSprites[9], GlobalVariables.globalVariables.configSO.specialAchievementsStrings[9], GlobalVariables.globalVariables.configSO.specialAchievementsRewards[9]);
			coins += GlobalVariables.globalVariables.configSO.specialAchievementsRewards[9];
			CoinsManager.coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.specialAchievementsRewards[9]);
			RefreshCoinsText(coins.ToString());
		}

		bigWinHolder.SetActive(true);
		bigWinHolder.transform.GetChild(0).GetComponent<Animator>().Play("Idle", 0, 0f);
		yield return new WaitForSeconds(4);
		bigWinHolder.SetActive(false);
	}

	/// <summary>
	/// Same as BigWinCoroutine with win achievement 1.
	/// </summary>
	IEnumerator MegaWinCoroutine()
	{
		if (!AchievementIsAlreadyUnlocked(0, 1))
		{
			UnlockAchievement(0, 1);

			if (!GlobalVariables.isVIP)
			{
				achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.winachievementsSprites[1], GlobalVariables.globalVariables.configSO.winAchievementsStrings[1], GlobalVariables.globalVariables.configSO.winAchievementsRewards[1]);
				coins += GlobalVariables.globalVariables.configSO.winAchievementsRewards[1];
				CoinsManager.coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.winAchievementsRewards[1]);
			}
			else
			{
				int winWithVIP = (int)(GlobalVariables.globalVariables.configSO.winAchievementsRewards[1] * 1.1f);
				achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.winachievementsSprites[1], GlobalVariables.globalVariables.configSO.winAchievementsStrings[1], winWithVIP);
				coins += winWithVIP;
				CoinsManager.coinsManager.EarnCoins(winWithVIP);
			}

			RefreshCoinsText(coins.ToString());
		}

		bigStreakCounter++;

		if (GlobalVariables.isVIP && bigStreakCounter == 3 && !AchievementIsAlreadyUnlocked(4, 9))
		{
			UnlockAchievement(4, 9);
			achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.specialAchievementsSprites[9], GlobalVariables.globalVariables.configSO.specialAchievementsStrings[9], GlobalVariables.globalVariables.configSO.specialAchievementsRewards[9]);
			coins += GlobalVariables.globalVariables.configSO.specialAchievementsRewards[9];
			CoinsManager.coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.specialAchievementsRewards[9]);
			RefreshCoinsText(coins.ToString());
		}

		megaWinHolder.SetActive(true);
		megaWinHolder.transform.GetChild(0).GetComponent<Animator>().Play("Idle", 0, 0f);
		yield return new WaitForSeconds(4);
		megaWinHolder.SetActive(false);
	}

	/// <summary>
	/// Unlocks win achievement 1's neighbour, win achievement 2, on the first jackpot, resets the
	/// big/mega streak and shows its overlay for 4 s.
	/// </summary>
	IEnumerator JackpotWinCoroutine()
	{
		if (!AchievementIsAlreadyUnlocked(0, 2))
		{
			UnlockAchievement(0, 2);

			if (!GlobalVariables.isVIP)
			{
				achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.winachievementsSprites[2], GlobalVariables.globalVariables.configSO.winAchievementsStrings[2], GlobalVariables.globalVariables.configSO.winAchievementsRewards[2]);
				coins += GlobalVariables.globalVariables.configSO.winAchievementsRewards[2];
				CoinsManager.coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.winAchievementsRewards[2]);
			}
			else
			{
				int winWithVIP = (int)(GlobalVariables.globalVariables.configSO.winAchievementsRewards[2] * 1.1f);
				achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.winachievementsSprites[2], GlobalVariables.globalVariables.configSO.winAchievementsStrings[2], winWithVIP);
				coins += winWithVIP;
				CoinsManager.coinsManager.EarnCoins(winWithVIP);
			}

			RefreshCoinsText(coins.ToString());
		}

		bigStreakCounter = 0;
		jackpotWinHolder.SetActive(true);
		jackpotWinHolder.transform.GetChild(0).GetComponent<Animator>().Play("Idle", 0, 0f);
		yield return new WaitForSeconds(4);
		jackpotWinHolder.SetActive(false);
	}

	/// <summary>
	/// The first lucky-spin award unlocks win achievement 4; the 2.3 s overlay matches the wait
	/// before OpenSpinningGame.
	/// </summary>
	IEnumerator LuckySpinCoroutine()
	{
		if (!AchievementIsAlreadyUnlocked(0, 4))
		{
			UnlockAchievement(0, 4);

			if (!GlobalVariables.isVIP)
			{
				achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.winachievementsSprites[4], GlobalVariables.globalVariables.configSO.winAchievementsStrings[4], GlobalVariables.globalVariables.configSO.winAchievementsRewards[4]);
				coins += GlobalVariables.globalVariables.configSO.winAchievementsRewards[4];
				CoinsManager.coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.winAchievementsRewards[4]);
			}
			else
			{
				int winWithVIP = (int)(GlobalVariables.globalVariables.configSO.winAchievementsRewards[4] * 1.1f);
				achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.winachievementsSprites[4], GlobalVariables.globalVariables.configSO.winAchievementsStrings[4], winWithVIP);
				coins += winWithVIP;
				CoinsManager.coinsManager.EarnCoins(winWithVIP);
			}

			RefreshCoinsText(coins.ToString());
		}

		SoundManager.Instance.Play_LuckySpinWin();
		luckySpinAnimationHolder.SetActive(true);
		luckySpinAnimationHolder.transform.GetChild(0).GetComponent<Animator>().Play("Idle", 0, 0f);
		yield return new WaitForSeconds(2.3f);
		luckySpinAnimationHolder.SetActive(false);
	}

	IEnumerator NearMissCoroutine()
	{
		SoundManager.Instance.Play_NearMiss();
		nearMissAnimationHolder.SetActive(true);
		nearMissAnimationHolder.transform.GetChild(0).GetComponent<Animator>().Play("Idle", 0, 0f);
		yield return new WaitForSeconds(2.3f);
		nearMissAnimationHolder.SetActive(false);
	}

	public void ToggleSettingsMenu()
	{
		if (settingsMenuOpen)
		{
			settingsMenuOpen = false;
			settingsMenuHolder.transform.GetChild(0).GetComponent<Animator>().Play("Close", 0, 0f);
		}
		else
		{
			settingsMenuOpen = true;
			settingsMenuHolder.transform.GetChild(0).GetComponent<Animator>().Play("Open", 0, 0f);
		}
	}

	/// <summary>
	/// Cancels a pending hide so it cannot deactivate the popup just reopened. The list's start
	/// position depends on VIP status.
	/// </summary>
	public void ShowAchievementsPopup()
	{
		StopCoroutine("HideAchievementsPopupCoroutine");
		achievementsPopupClosing = false;
		achievementsPopup.SetActive(true);

		if (!GlobalVariables.isVIP)
		{
			achievementsPopup.transform.Find("AnimationHolder/BackgroundHolder/AchievementsMask/AchievementsHolder").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -930);
		}
		else
		{
			achievementsPopup.transform.Find("AnimationHolder/BackgroundHolder/AchievementsMask/AchievementsHolder").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -1100);
		}
		
		if (lastClickedAchievementTooltip != null)
		{
			lastClickedAchievementTooltip.transform.Find("AnimationHolder").GetComponent<Animator>().Play("Idle", 0, 0f);
		}

		achievementsPopup.transform.GetChild(0).GetComponent<Animator>().Play("ShowMenu", 0, 0f);
	}

	public void HideAchievementsPopup()
	{
		StartCoroutine("HideAchievementsPopupCoroutine");
	}

	IEnumerator HideAchievementsPopupCoroutine()
	{
		achievementsPopupClosing = true;
		achievementsPopup.transform.GetChild(0).GetComponent<Animator>().Play("HideMenu", 0, 0f);
		yield return new WaitForSeconds(1.0f);
		achievementsPopup.SetActive(false);
		achievementsPopupClosing = false;
	}

	public void ShowPaytablePopup()
	{
		paytabelPopup.SetActive(true);
		paytabelPopup.transform.GetChild(0).GetComponent<Animator>().Play("ShowMenu", 0, 0f);
	}

	public void HidePaytablePopup()
	{
		StartCoroutine("HidePaytablePopupCoroutine");
	}

	IEnumerator HidePaytablePopupCoroutine()
	{
		paytableClosing = true;
		paytabelPopup.transform.GetChild(0).GetComponent<Animator>().Play("HideMenu", 0, 0f);
		yield return new WaitForSeconds(1.0f);
		paytabelPopup.SetActive(false);
		paytableClosing = false;
	}

	/// <summary>
	/// Only the key's presence matters. The key is a type prefix plus the index, e.g. type 4 index
	/// 2 checks SpecialAchievement2. Unknown types return false.
	/// </summary>
	public bool AchievementIsAlreadyUnlocked(int achievementType, int achievementIndex)
	{
		switch (achievementType)
		{
			case 0:
				if (PlayerPrefs.HasKey("WinAchievement" + achievementIndex.ToString()))
				{
					return true;
				}
				else
				{
					return false;
				}
			case 1:
				if (PlayerPrefs.HasKey("CasinoVisitorAchievement" + achievementIndex.ToString()))
				{
					return true;
				}
				else
				{
					return false;
				}
			case 2:
				if (PlayerPrefs.HasKey("MoneyInPocketAchievement" + achievementIndex.ToString()))
				{
					return true;
				}
				else
				{
					return false;
				}
			case 3:
				if (PlayerPrefs.HasKey("CardsInRowAchievement" + achievementIndex.ToString()))
				{
					return true;
				}
				else
				{
					return false;
				}
			case 4:
				if (PlayerPrefs.HasKey("SpecialAchievement" + achievementIndex.ToString()))
				{
					return true;
				}
				else
				{
					return false;
				}
			default:
				return false;
		}
	}

	/// <summary>
	/// Stores the same key with value 1 and marks the tooltip. It does not call PlayerPrefs.Save,
	/// and achievementIndex must be valid for the chosen Tooltip array.
	/// </summary>
	public void UnlockAchievement(int achievementType, int achievementIndex)
	{
		switch (achievementType)
		{
			case 0:
				PlayerPrefs.SetInt("WinAchievement" + achievementIndex.ToString(), 1);
				winAchievements[achievementIndex].UnlockAchievement();
				break;
			case 1:
				PlayerPrefs.SetInt("CasinoVisitorAchievement" + achievementIndex.ToString(), 1);
				casinoVisitorsAchievements[achievementIndex].UnlockAchievement();
				break;
			case 2:
				PlayerPrefs.SetInt("MoneyInPocketAchievement" + achievementIndex.ToString(), 1);
				moneyInPocketAchievements[achievementIndex].UnlockAchievement();
				break;
			case 3:
				PlayerPrefs.SetInt("CardsInRowAchievement" + achievementIndex.ToString(), 1);
				cardsInRowGuessedAchievements[achievementIndex].UnlockAchievement();
				break;
			case 4:
				PlayerPrefs.SetInt("SpecialAchievement" + achievementIndex.ToString(), 1);
				specialAchievements[achievementIndex].UnlockAchievement();
				break;
			default:
				break;
		}
	}

	IEnumerator HideLoadingCoroutine()
	{
		loadingHolder.SetActive(true);
		loadingHolder.transform.GetChild(0).GetComponent<Animator>().Play("HideLoading", 0, 0f);
		yield return new WaitForSeconds(1.1f);
		loadingHolder.SetActive(false);
	}

	/// <summary>
	/// Starts loading MainMenu with activation held back, shows an interstitial, and lets the scene
	/// switch 2 s later. canSpin is cleared first so no spin starts meanwhile.
	/// </summary>
	IEnumerator BackToMainMenuCoroutine()
	{
		canSpin = false;
		loadingHolder.SetActive(true);
		loadingHolder.transform.GetChild(0).GetComponent<Animator>().Play("ShowLoading", 0, 0f);
		SoundManager.Instance.Stop_SpinningMusic();
		
		yield return new WaitForSeconds(0.5f);
		
		AsyncOperation async = SceneManager.LoadSceneAsync("MainMenu");
		async.allowSceneActivation = false;

		ZenvirixCMS.Instance.ShowInterstitial(ZenvirixCMS.backInterstitial);
		yield return new WaitForSeconds(2);
		
		async.allowSceneActivation = true;
	}

	/// <summary>
	/// Re-marks every achievement whose key exists. For non-VIP players the special group is hidden
	/// through the parent of its first entry, so specialAchievements must not be empty.
	/// </summary>
	public void SetAchievementsAtTheBegining()
	{
		for (int i = 0; i < winAchievements.Length; i++)
		{
			if (PlayerPrefs.HasKey("WinAchievement" + i.ToString()))
			{
				winAchievements[i].UnlockAchievement();
			}
		}

		for (int i = 0; i < casinoVisitorsAchievements.Length; i++)
		{
			if (PlayerPrefs.HasKey("CasinoVisitorAchievement" + i.ToString()))
			{
				casinoVisitorsAchievements[i].UnlockAchievement();
			}
		}

		for (int i = 0; i < moneyInPocketAchievements.Length; i++)
		{
			if (PlayerPrefs.HasKey("MoneyInPocketAchievement" + i.ToString()))
			{
				moneyInPocketAchievements[i].UnlockAchievement();
			}
		}

		for (int i = 0; i < cardsInRowGuessedAchievements.Length; i++)
		{
			if (PlayerPrefs.HasKey("CardsInRowAchievement" + i.ToString()))
			{
				cardsInRowGuessedAchievements[i].UnlockAchievement();
			}
		}

		if (GlobalVariables.isVIP)
		{
			for (int i = 0; i < specialAchievements.Length; i++)
			{
				if (PlayerPrefs.HasKey("SpecialAchievement" + i.ToString()))
				{
					specialAchievements[i].UnlockAchievement();
				}
			}
		}
		else
		{
			specialAchievements[0].transform.parent.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Hides each free-coin button whose reward key already exists; Find is null-checked in case a
	/// button is missing from the popup.
	/// </summary>
	public void OpenFreeCoinsPopup()
	{
		freeCoinsPopup.SetActive(true);

		if (PlayerPrefs.HasKey("VisitPage"))
		{
			if (freeCoinsPopup.transform.Find("AnimationHolder/BackgroundHolder/VisitPageButton") != null)
			{
				freeCoinsPopup.transform.Find("AnimationHolder/BackgroundHolder/VisitPageButton").gameObject.SetActive(false);
			}
		}

		if (PlayerPrefs.HasKey("FollowUsOnFacebook"))
		{
			if (freeCoinsPopup.transform.Find("AnimationHolder/BackgroundHolder/FollowUsOnFacebook") != null)
			{
				freeCoinsPopup.transform.Find("AnimationHolder/BackgroundHolder/FollowUsOnFacebook").gameObject.SetActive(false);
			}
		}

		if (PlayerPrefs.HasKey("VisitOurStorePage"))
		{
			if (freeCoinsPopup.transform.Find("AnimationHolder/BackgroundHolder/VisitOurStorePage") != null)
			{
				freeCoinsPopup.transform.Find("AnimationHolder/BackgroundHolder/VisitOurStorePage").gameObject.SetActive(false);
			}
		}

		freeCoinsPopup.transform.GetChild(0).GetComponent<Animator>().Play("ShowMenu", 0, 0f);
	}

	public void CloseFreeCoinsPopup()
	{
		StartCoroutine("CloseFreeCoinsPopupCoroutine");
	}

	IEnumerator CloseFreeCoinsPopupCoroutine()
	{
		freeCoinsClosing = true;
		freeCoinsPopup.transform.GetChild(0).GetComponent<Animator>().Play("HideMenu", 0, 0f);
		yield return new WaitForSeconds(0.5f);
		freeCoinsPopup.SetActive(false);
		freeCoinsClosing = false;
	}

	public void VisitWebPage()
	{
		Application.OpenURL("https://games.example/");
		freeCoinsPopup.transform.Find("AnimationHolder/BackgroundHolder/VisitPageButton").gameObject.SetActive(false);
		// Only the key's presence is checked later, so the stored value has no other use here.
		PlayerPrefs.SetInt("VisitPage", 17);
		PlayerPrefs.Save();
		StartCoroutine("FreeCoinsRewards");
		// Coins are credited now; the header text updates later in FreeCoinsRewards after its
		// animation.
		Instance.coins += 3000;
		CoinsManager.coinsManager.EarnCoins(3000);
	}

	public void FollowUsOnFacebook()
	{
		Application.OpenURL("https://www.facebook.com/examplegamestudio/");
		freeCoinsPopup.transform.Find("AnimationHolder/BackgroundHolder/FollowUsOnFacebook").gameObject.SetActive(false);
		PlayerPrefs.SetInt("FollowUsOnFacebook", 17);
		PlayerPrefs.Save();
		StartCoroutine("FreeCoinsRewards");
		Instance.coins += 3000;
		CoinsManager.coinsManager.EarnCoins(3000);
	}

	public void VisitOurStorePage()
	{
		Application.OpenURL("https://play.google.com/store/apps/dev?id=0000000000000000000");
		freeCoinsPopup.transform.Find("AnimationHolder/BackgroundHolder/VisitOurStorePage").gameObject.SetActive(false);
		PlayerPrefs.SetInt("VisitOurStorePage", 17);
		PlayerPrefs.Save();
		StartCoroutine("FreeCoinsRewards");
		Instance.coins += 3000;
		CoinsManager.coinsManager.EarnCoins(3000);
	}

	/// <summary>
	/// Closes the popup, plays the +3000 reward animation, and refreshes the coin text 2.2 s in,
	/// after the bump animation starts.
	/// </summary>
	IEnumerator FreeCoinsRewards()
	{
		CloseFreeCoinsPopup();
		yield return new WaitForSeconds(0.4f);
		watchVideoRewardAnimator.gameObject.SetActive(true);
		watchVideoRewardAnimator.transform.Find("CoinsImage/Text").GetComponent<Text>().text = "+3000";
		watchVideoRewardAnimator.Play("Reward", 0, 0f);
		SoundManager.Instance.Play_CoinsWon();
		yield return new WaitForSeconds(2.1f);
		coinsTextAnimator.Play("TextBump", 0, 0f);
		yield return new WaitForSeconds(0.1f);
		RefreshCoinsText(coins.ToString());
		yield return new WaitForSeconds(0.5f);
		watchVideoRewardAnimator.gameObject.SetActive(false);
	}

	public void WatchVideoPlusClicked()
	{
		ZenvirixCMS.Instance.IsVideoRewardAvailable(int.Parse(ZenvirixCMS.coinsVideoReward));
	}

	public void ShowWatchVideoPopup()
	{
		watchVideoPopup.SetActive(true);
		watchVideoPopup.transform.GetChild(0).GetComponent<Animator>().Play("ShowMenu", 0, 0f);
	}

	public void CloseWatchVideoPopup()
	{
		StartCoroutine("HideWatchVideoPopup");
	}

	IEnumerator HideWatchVideoPopup()
	{
		watchVideoClosing = true;
		watchVideoPopup.transform.GetChild(0).GetComponent<Animator>().Play("HideMenu", 0, 0f);
		yield return new WaitForSeconds(0.5f);
		watchVideoPopup.SetActive(false);
		watchVideoClosing = false;
	}

	public void ShowVideoNotAvailablePopup()
	{
		videoNotAvailablePopup.SetActive(true);
		videoNotAvailablePopup.transform.GetChild(0).GetComponent<Animator>().Play("ShowMenu", 0, 0f);
	}

	public void CloseVideoNotAvailablePopup()
	{
		StartCoroutine("HideVideoNotAvailablePopup");
	}

	IEnumerator HideVideoNotAvailablePopup()
	{
		videoNotAvailableClosing = true;
		videoNotAvailablePopup.transform.GetChild(0).GetComponent<Animator>().Play("HideMenu", 0, 0f);
		yield return new WaitForSeconds(0.5f);
		videoNotAvailablePopup.SetActive(false);
		videoNotAvailableClosing = false;
	}

	public void WatchVideo()
	{
		ZenvirixCMS.Instance.ShowVideoReward(int.Parse(ZenvirixCMS.coinsVideoReward));
	}

	public void WatchVideoReward()
	{
		StartCoroutine("WatchVideoRewardCoroutine");
	}

	/// <summary>
	/// Credits 500 coins at once, closes the video popup and updates the header text after the
	/// reward animation, 2.5 s after the credit.
	/// </summary>
	IEnumerator WatchVideoRewardCoroutine()
	{
		coins += 500;
		CoinsManager.coinsManager.EarnCoins(500);
		CloseWatchVideoPopup();

		yield return new WaitForSeconds(0.3f);
		watchVideoRewardAnimator.gameObject.SetActive(true);
		watchVideoRewardAnimator.transform.Find("CoinsImage/Text").GetComponent<Text>().text = "+500";
		watchVideoRewardAnimator.Play("Reward", 0, 0f);
		SoundManager.Instance.Play_CoinsWon();
		yield return new WaitForSeconds(2.1f);
		coinsTextAnimator.Play("TextBump", 0, 0f);
		yield return new WaitForSeconds(0.1f);
		RefreshCoinsText(coins.ToString());
		yield return new WaitForSeconds(0.5f);
		watchVideoRewardAnimator.gameObject.SetActive(false);
	}

	/// <summary>
	/// The header text changes 0.75 s after the coin animation starts, so the number updates as the
	/// coins arrive.
	/// </summary>
	IEnumerator AddTotalCoinsCoroutine()
	{
		totalWinCoinsAnimator.Play("AddCoinsAnim", 0, 0f);
		SoundManager.Instance.Play_CoinsWon();
		yield return new WaitForSeconds(0.65f);
		coinsTextAnimator.Play("TextBump", 0, 0f);
		yield return new WaitForSeconds(0.1f);
		RefreshCoinsText(coins.ToString());
	}

	/// <summary>
	/// Loads this scene's clips into the shared SoundManager sources; the sound-on-off calls act on
	/// those sources.
	/// </summary>
	public void SetGameplaySounds()
	{
		SoundManager.Instance.bigWin.clip = bigWin;
		SoundManager.Instance.megaWin.clip = megaWin;
		SoundManager.Instance.jackpotWin.clip = jackpotWin;
		SoundManager.Instance.nearMiss.clip = nearMiss;
		SoundManager.Instance.freeSpinWin.clip = freeSpinWin;
		SoundManager.Instance.luckySpinWin.clip = luckySpinWin;
		SoundManager.Instance.spinningMusic.clip = spinningMusic;
	}

	/// <summary>
	/// After toggling, stops every playing child source except SpinningMusic, so each child of
	/// SoundManager must have an AudioSource.
	/// </summary>
	public void ToggleSound()
	{
		SoundManager.Instance.SoundOnOff();

		foreach (Transform t in SoundManager.Instance.gameObject.transform)
		{
			if (t.GetComponent<AudioSource>().isPlaying && t.name != "SpinningMusic")
			{
				t.GetComponent<AudioSource>().Stop();
			}
		}

		if (SoundManager.soundOn == 0)
		{
			soundButtonOffImage.enabled = true;
		}
		else
		{
			soundButtonOffImage.enabled = false;
		}
	}

	public void ToggleMusic()
	{
		SoundManager.Instance.MusicOnOff();

		if (SoundManager.musicOn == 0)
		{
			musicButtonOffImage.enabled = true;
			SoundManager.Instance.Stop_SpinningMusic();
		}
		else
		{
			musicButtonOffImage.enabled = false;
			SoundManager.Instance.Play_SpinningMusic();
		}
	}

	public void PlayButtonSound()
	{
		SoundManager.Instance.Play_ButtonClick();
	}

	public void PlayFiveInARowAnimation()
	{
		StartCoroutine("ShowFiveInARowCoroutine");
	}

	public IEnumerator ShowFiveInARowCoroutine()
	{
		fiveInARowHolder.SetActive(true);
		fiveInARowHolder.transform.GetChild(0).GetComponent<Animator>().Play("FiveInARow", 0, 0f);
		SoundManager.Instance.Play_MegaWin();
		yield return new WaitForSeconds(4);
		fiveInARowHolder.SetActive(false);
	}

	/// <summary>
	/// The count is read first, and child 0 is destroyed each pass. DestroyImmediate removes it at
	/// once, so the next child moves to index 0.
	/// </summary>
	public void ClearUnlockedLevelNumberSprites()
	{
		int numberOfSprites = levelUnlockedSpritesNumberHolder.transform.childCount;

		for (int i = 0; i < numberOfSprites; i++)
		{
			DestroyImmediate(levelUnlockedSpritesNumberHolder.transform.GetChild(0).gameObject);
		}
	}

	/// <summary>
	/// Builds the level from digit prefabs. Example: 105 gives 1, then 0 (drawn because a hundreds
	/// digit exists), then 5; 7 gives only 7. Levels of 999 or more show three 9s.
	/// </summary>
	public void SetUnlockedLevelNumber(int level)
	{
		ClearUnlockedLevelNumberSprites();

		if (level >= 999)
		{
			for (int i = 0; i < 3; i++)
			{
				Instantiate(numberSprites[9], levelUnlockedSpritesNumberHolder.transform);
			}
		}
		else
		{
			int number = level / 100;

			if (number > 0)
			{
				Instantiate(numberSprites[number], levelUnlockedSpritesNumberHolder.transform);
			}

			number = (level %= 100) / 10;

			if (number > 0 || levelUnlockedSpritesNumberHolder.transform.childCount > 0)
			{
				Instantiate(numberSprites[number], levelUnlockedSpritesNumberHolder.transform);
			}

			number = level % 10;
			Instantiate(numberSprites[number], levelUnlockedSpritesNumberHolder.transform);
		}
	}

	/// <summary>
	/// Escape closes only the highest-priority open popup per press, skipping any popup whose hide
	/// animation is already running.
	/// </summary>
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (videoNotAvailablePopup.activeInHierarchy && !videoNotAvailableClosing)
			{
				CloseVideoNotAvailablePopup();
			}
			else if (watchVideoPopup.activeInHierarchy && !watchVideoClosing)
			{
				CloseWatchVideoPopup();
			}
			else if (freeCoinsPopup.activeInHierarchy && !freeCoinsClosing)
			{
				CloseFreeCoinsPopup();
			}
			else if (newCasinoUnlockedHolder.activeInHierarchy && !newCasinoClosing)
			{
				HideNewCasinoUnlocked();
			}
			else if (paytabelPopup.activeInHierarchy && !paytableClosing)
			{
				HidePaytablePopup();
			}
			else if (achievementsPopup.activeInHierarchy && !achievementsPopupClosing)
			{
				HideAchievementsPopup();
			}
			else if (levelUpHolder.activeInHierarchy && !levelUpClosing)
			{
				HideLevelUp();
			}
		}
	}
}
