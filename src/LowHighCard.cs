/*
 * Holds a card's value and face sprite; SetCard assigns both, and TurnCard reveals the face image.
 */
using UnityEngine;
using UnityEngine.UI;

public class LowHighCard : MonoBehaviour {
    public int value;
    public Image frontImage;

    public void SetCard(int value, Sprite cardSprite) {
        this.value = value;
        frontImage.sprite = cardSprite;
    }

    public void TurnCard() {
        frontImage.gameObject.SetActive(true);
    }
}
