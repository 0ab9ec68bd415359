/*
 * Fills the new-casino-unlocked popup with a casino sprite, a skin sprite and two texts; the
 * counts arrive as strings, so the caller does the formatting.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewCasinoUnlocked : MonoBehaviour
{
    public Image casinoImage;
    public Image newSkinImage;
    public Text newLinesText;
    public Text enterCasinoCoinsText;

    public void SetNewCasinoUnlocked(Sprite casinoSprite, Sprite skinSprite, string linesNumber, string coinsNumber)
    {
        casinoImage.sprite = casinoSprite;
        newSkinImage.sprite = skinSprite;
        newLinesText.text = linesNumber;
        enterCasinoCoinsText.text = coinsNumber;
    }
}
