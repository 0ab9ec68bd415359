/*
 * Shifts the background sideways by deltaTime times speed times the scroll view's horizontal
 * velocity, e.g. 0.02 × 0.1 × 500 = 1 unit per call.
 */
using UnityEngine;
using UnityEngine.UI;

public class Paralax : MonoBehaviour
{
    public float paralaxSpeed;
    public ScrollRect mainScrollRect;

    public void MoveBackground()
    {
        transform.localPosition += new Vector3(Time.deltaTime * paralaxSpeed * mainScrollRect.velocity.x, 0, 0);
    }
}
