/*
 * Copies GameplayManager's slot machine sprites onto the paytable images by index, so that sprite
 * array must be at least as long as slotImages.
 */
using UnityEngine;
using UnityEngine.UI;

public class Paytable : MonoBehaviour
{
    public Image[] slotImages;
    private bool slotSet = false;
	
	void Awake()
	{	
		if(!slotSet)
		{
			for(int i = 0 ; i < slotImages.Length ; i++)
			{
				slotImages[i].sprite = GameplayManager.Instance.slotMachineSprites[i];
			}
			
			slotSet = true;
		}
	}
}
