/*
 * Shows one payline through named animator states, and ShowLineFirstTime first enables only as
 * many field objects as there were hits.
 */
using UnityEngine;

public class Line : MonoBehaviour
{
    public Animator lineAnimator;
    public GameObject[] fields;

    public void ShowLineFirstTime(int numberOfHits)
    {
        // The first numberOfHits fields are enabled and the rest disabled; a count above the array
        // length enables all, and zero or less enables none.
        for (int i = 0; i < fields.Length; i++)
        {
            if (i < numberOfHits)
            {
                fields[i].SetActive(true);
            }
            else
            {
                fields[i].SetActive(false);
            }
        }
        lineAnimator.Play("ShowLine", 0, 0);
    }

    public void SetLineVisible()
    {
        lineAnimator.Play("Visible", 0, 0);
    }

    public void SetLineInvisible()
    {
        lineAnimator.Play("Invisible", 0, 0);
    }

    public void ShowFullLine()
    {
        lineAnimator.Play("FullLine", 0, 0);
    }

    public void StopPlayback()
    {
        lineAnimator.StopPlayback();
    }
}
