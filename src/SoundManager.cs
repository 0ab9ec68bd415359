/*
 * Plays the game's music and sound effects from AudioSources assigned in the Inspector, and keeps
 * the player's music and sound choices in PlayerPrefs. Awake loads or seeds the static flags
 * musicOn and soundOn, and the two toggle methods flip and save them. Each Play_ method checks its
 * flag, and every Play_ and Stop_ method also checks the static forceTurnOff. The two music tracks
 * fade in and out through coroutines run on this object, while effects play at once. The object
 * survives scene loads and is reached through the lazily found Instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class SoundManager : MonoBehaviour
{

    /// <summary>
    /// Filled only by the Instance getter, on an access made while it is still null.
    /// </summary>
    private static SoundManager instance;       
    /// <summary>
    /// When true, every Play_ and Stop_ method returns without doing anything, whatever musicOn and
    /// soundOn hold; nothing in this class sets it.
    /// </summary>
    public static bool forceTurnOff = false;
    public static SoundManager Instance
    {
        get
        {
            // While the cache is empty, each access searches the scene for an active SoundManager,
            // so callers get null until one exists.
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(SoundManager)) as SoundManager;
            }



            return instance;
        }
    }

    [Header("UI Sounds")]

    public AudioSource slotSelectMusic;
    public AudioSource buttonClick;
    public AudioSource slotSelected;
    public AudioSource selectMenuExpand;
    public AudioSource selectMenuShrink;


    [Header("Game Sounds")]
    public AudioSource spinningMusic;
    public AudioSource oneSlotStop;    
    public AudioSource diamondSlot;
    public AudioSource coinsWon;
    public AudioSource[] lineDrawFirstTime;
    public AudioSource cardTurn;
    public AudioSource cardTurnWrong;
    public AudioSource cardTurnCorrect;
    public AudioSource levelUnlocked;
    public AudioSource spinningWheelSound;
    public AudioSource spinningSound;
    public AudioSource bigWin;
    public AudioSource megaWin;
    public AudioSource jackpotWin;
    public AudioSource nearMiss;
    public AudioSource freeSpinWin;
    public AudioSource luckySpinWin;

    [Header("Music On/Off")]
    public Sprite soundOnSprite;
    public Sprite soundOffSprite;
    public Sprite musicOnSprite;
    public Sprite musicOffSprite;

    /// <summary>
    /// Stored as ints to match PlayerPrefs.GetInt, with 1 meaning on; every check compares with 1,
    /// so any other value counts as off. Being static, the settings are shared across scenes.
    /// </summary>
    public static int musicOn = 1;
    public static int soundOn = 1;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        gameObject.name = (GetType()).ToString();


        // Only the SoundOn key is tested; if MusicOn was never stored, GetInt returns its default
        // of 0 and music starts off.
        if (PlayerPrefs.HasKey("SoundOn")) //ucitavaju se podaci iz perzistentnog skladista
        {
            musicOn = PlayerPrefs.GetInt("MusicOn");
            soundOn = PlayerPrefs.GetInt("SoundOn");      
        }
        else //ako nema, postavlja se sve na 1, i sa 1 se puste svi zvuci
        {
            // Writes the current static values, which are 1 on a first launch, so the next Awake
            // finds the keys.
            PlayerPrefs.SetInt("MusicOn", musicOn);
            PlayerPrefs.SetInt("SoundOn", soundOn);
            PlayerPrefs.Save();        
        }
    }

    /// <summary>
    /// Flips soundOn between 0 and 1 and saves it at once; any stored value other than 1 is treated
    /// as off and becomes 1.
    /// </summary>
    public void SoundOnOff()
    {
        if (soundOn == 1) //ako je vec pusten mora se ugasiti
        {
            soundOn = 0;
        }
        else //obrnuto
        {
            Instance.Play_ButtonClick();
            soundOn = 1;
        }
        PlayerPrefs.SetInt("SoundOn", soundOn);
        PlayerPrefs.Save();
        
    }

    /// <summary>
    /// Same toggle for musicOn; the click played when music is turned on still depends on soundOn,
    /// because Play_ButtonClick checks that flag.
    /// </summary>
    public void MusicOnOff()
    {

        if (musicOn == 1) //ako je vec pusten mora se ugasiti
        {
            musicOn = 0;
        }
        else
        {
            musicOn = 1;
            Instance.Play_ButtonClick();
        }
        PlayerPrefs.SetInt("MusicOn", musicOn);
        PlayerPrefs.Save();
    }




  


    //******************** SoundComponent ****************************
    public IEnumerator FadeOut(AudioSource sound, float volumeStep)
    {
        
            
        // Remembered so the source is put back to its level after stopping; the next Play or
        // FadeIn then uses that level rather than 0.
        float originalVolume = sound.volume;

        // volumeStep is taken each frame, not each second: 0.5 takes a volume of 1 to 0 in two
        // frames. A step of 0 never ends the loop.
        while (sound.volume != 0f)
        {
            sound.volume = Mathf.MoveTowards(sound.volume, 0, volumeStep);
            yield return null;
        }

        // Stop comes before the volume is restored, so the jump back to the original level is
        // never heard.
        sound.Stop();
        sound.volume = originalVolume;
        yield break;     
        
    }

    public IEnumerator FadeIn(AudioSource sound, float volumeStep)
    {

        // The source's current volume is the target. With 0.8 and a step of 0.5, the volume goes
        // 0, 0.5, 0.8 and reaches it on the second frame; a target of 0 ends the loop at once.
        float originalVolume = sound.volume;

        sound.volume = 0;

        // Starts playback at a random point in the clip, so the source needs an assigned clip.
        sound.time = Random.Range(0f, sound.clip.length);
        sound.Play();

        // MoveTowards lands exactly on its target, so this exact comparison does end the loop.
        while (sound.volume != originalVolume)
        {
            sound.volume = Mathf.MoveTowards(sound.volume, originalVolume, volumeStep);
            yield return null;
        }

        sound.volume = originalVolume;
        yield break;  
        

    }

    /// <summary>
    /// Music is gated by musicOn, while the effect methods below use soundOn; a step of 0.5 per
    /// frame completes the fade within a few frames.
    /// </summary>
    public void Play_SlotSelectMusic()
    {
        if (slotSelectMusic != null && musicOn == 1 && forceTurnOff == false)
        {
            StartCoroutine(FadeIn(slotSelectMusic, 0.5f));          
        }
    }

    /// <summary>
    /// Stopping checks only forceTurnOff and not musicOn, so music started before it was switched
    /// off can still be faded out.
    /// </summary>
    public void Stop_SlotSelectMusic()
    {
        if (slotSelectMusic != null && forceTurnOff == false)
        {
            StartCoroutine(FadeOut(slotSelectMusic, 0.5f));          
        }
    }

    public void Play_SpinningMusic()
    {
        if (spinningMusic != null && musicOn == 1 && forceTurnOff == false)
        {
            StartCoroutine(FadeIn(spinningMusic, 0.5f));
        }
    }

    public void Stop_SpinningMusic()
    {
        if (spinningMusic != null && forceTurnOff == false)
        {
            StartCoroutine(FadeOut(spinningMusic, 0.5f));
        }
    }

    /// <summary>
    /// Effects start immediately with no fade; calling Play on a source that is already playing
    /// restarts it from the beginning.
    /// </summary>
    public void Play_ButtonClick()
    {
        if (buttonClick != null && soundOn == 1 && forceTurnOff == false)
        {
            buttonClick.Play();
        }
    }

    public void Play_SlotSelectedClick()
    {
        if (slotSelected != null && soundOn == 1 && forceTurnOff == false)
        {
            slotSelected.Play();
        }
    }

    public void Play_SelectMenuExpand()
    {
        if (selectMenuExpand != null && soundOn == 1 && forceTurnOff == false)
        {
            selectMenuExpand.Play();
        }
    }

    public void Play_SelectMenuShrink()
    {
        if (selectMenuShrink != null && soundOn == 1 && forceTurnOff == false)
        {
            selectMenuShrink.Play();
        }
    }

    public void Play_OneSlotStop()
    {
        if (oneSlotStop != null && soundOn == 1 && forceTurnOff == false)
        {
            oneSlotStop.Play();
        }
    }

    public void Play_DiamondSlot()
    {
        if (diamondSlot != null && soundOn == 1 && forceTurnOff == false)
        {
            diamondSlot.Play();
        }
    }
    public void Play_CoinsWon()
    {
        if (coinsWon != null && soundOn == 1 && forceTurnOff == false)
        {
            coinsWon.Play();
        }
    }

    /// <summary>
    /// lineIndex must lie inside the array; the null check covers only the chosen element, not the
    /// array or the index range.
    /// </summary>
    public void Play_LineDrawFirstTime(int lineIndex)
    {
        if (lineDrawFirstTime[lineIndex] != null && soundOn == 1 && forceTurnOff == false)
        {
            lineDrawFirstTime[lineIndex].Play();
        }
    }

    public void Play_CardTurn()
    {
        if (cardTurn != null && soundOn == 1 && forceTurnOff == false)
        {
            cardTurn.Play();
        }
    }

    public void Play_CardTurnWrong()
    {
        if (cardTurnWrong != null && soundOn == 1 && forceTurnOff == false)
        {
            cardTurnWrong.Play();
        }
    }

    public void Play_CardTurnCorrect()
    {
        if (cardTurnCorrect != null && soundOn == 1 && forceTurnOff == false)
        {
            cardTurnCorrect.Play();
        }
    }

    public void Play_LevelUnlocked()
    {
        if (levelUnlocked != null && soundOn == 1 && forceTurnOff == false)
        {
            levelUnlocked.Play();
        }
    }

    public void Play_SpinningWheelSound()
    {
        if (spinningWheelSound != null && soundOn == 1 && forceTurnOff == false)
        {
            spinningWheelSound.Play();
        }
    }

    public void Play_BigWin()
    {
        if (bigWin != null && soundOn == 1 && forceTurnOff == false)
        {
            bigWin.Play();
        }
    }

    public void Play_MegaWin()
    {
        if (megaWin != null && soundOn == 1 && forceTurnOff == false)
        {
            megaWin.Play();
        }
    }

    public void Play_JackpotWin()
    {
        if (jackpotWin != null && soundOn == 1 && forceTurnOff == false)
        {
            jackpotWin.Play();
        }
    }

    public void Play_NearMiss()
    {
        if (nearMiss != null && soundOn == 1 && forceTurnOff == false)
        {
            nearMiss.Play();
        }
    }

    public void Play_FreeSpinWin()
    {
        if (freeSpinWin != null && soundOn == 1 && forceTurnOff == false)
        {
            freeSpinWin.Play();
        }
    }

    public void Play_LuckySpinWin()
    {
        if (luckySpinWin != null && soundOn == 1 && forceTurnOff == false)
        {
            luckySpinWin.Play();
        }
    }

    /// <summary>
    /// Plays any given source under the same soundOn and forceTurnOff rules as the named effects.
    /// </summary>
    public void Play_Sound(AudioSource sound)
    {
        if (sound != null && soundOn == 1 && forceTurnOff == false)
        {
            sound.Play();
        }
    }
}
