/*
 * Passes an animation event's column index to GameplayManager so it changes that slot column's
 * images.
 */
using UnityEngine;

public class AnimationEvents : MonoBehaviour {

    public void SetSlotColumnSprites(int columnIndex)
	{
		GameplayManager.Instance.SpinningChangeImagesEvent(columnIndex);
	}
}
