/*
 * Switches the auto-spin button between three faces: the auto-spin label, a spins-left counter and
 * a free-spins-left counter. Each request runs as a coroutine. It first hides the label and any
 * counter that does not belong to the current state, then shows the requested face. A counter is
 * hidden by playing "HideSpinsLeft" and waiting 0.34 s before deactivating it. "ShowSpinsLeft"
 * plays only when the state actually changes.
 */
using UnityEngine;
using System.Collections;

public class AutoSpinButton : MonoBehaviour
{
    /// <summary>
    /// Set to AutoSpin in Awake. It is updated only at the end of each switch case, so during the
    /// hide waits it still holds the previous state.
    /// </summary>
    public GameplayManager.AutoSpinButtonStates currentState;

    public GameObject autoSpinHolder;
    public GameObject spinsLeftHolder;
    public GameObject freeSpinsLeftHolder;

    void Awake()
    {
        currentState = GameplayManager.AutoSpinButtonStates.AutoSpin;
    }

    public void SetCurrentState(GameplayManager.AutoSpinButtonStates newState)
    {
        StartCoroutine(SetCurrentStateCoroutine(newState));
    }

    IEnumerator SetCurrentStateCoroutine(GameplayManager.AutoSpinButtonStates newState)
    {
        // The auto-spin label is removed at once, with no animation.
        if(autoSpinHolder.activeInHierarchy) autoSpinHolder.SetActive(false);

        // The counter for the current state is skipped here; the switch case below hides it when
        // the state changes.
        if (freeSpinsLeftHolder.activeInHierarchy && currentState != GameplayManager.AutoSpinButtonStates.FreeSpinsLeft)
        {
            Debug.Log("t1");
            freeSpinsLeftHolder.GetComponent<Animator>().Play("HideSpinsLeft", 0, 0);
            yield return new WaitForSeconds(0.34f);
            freeSpinsLeftHolder.SetActive(false);
        }
        if (spinsLeftHolder.activeInHierarchy && currentState != GameplayManager.AutoSpinButtonStates.SpinsLeft)
        {
            Debug.Log("t2");
            spinsLeftHolder.GetComponent<Animator>().Play("HideSpinsLeft", 0, 0);
            yield return new WaitForSeconds(0.34f);
            spinsLeftHolder.SetActive(false);
        }

        switch (newState)
        {
            case GameplayManager.AutoSpinButtonStates.AutoSpin:
                autoSpinHolder.SetActive(true);
                currentState = GameplayManager.AutoSpinButtonStates.AutoSpin;
                // currentState is now AutoSpin, so this hides the free-spins counter whenever it
                // is still active. That covers leaving FreeSpinsLeft, the case the first check
                // skipped.
                if (freeSpinsLeftHolder.activeInHierarchy && currentState != GameplayManager.AutoSpinButtonStates.FreeSpinsLeft)
                {
                    Debug.Log("t3");
                    freeSpinsLeftHolder.GetComponent<Animator>().Play("HideSpinsLeft", 0, 0);
                    yield return new WaitForSeconds(0.34f);
                    freeSpinsLeftHolder.SetActive(false);
                }
                if (spinsLeftHolder.activeInHierarchy && currentState != GameplayManager.AutoSpinButtonStates.SpinsLeft)
                {
                    Debug.Log("t4");
                    spinsLeftHolder.GetComponent<Animator>().Play("HideSpinsLeft", 0, 0);
                    yield return new WaitForSeconds(0.34f);
                    spinsLeftHolder.SetActive(false);
                }
                break;

            case GameplayManager.AutoSpinButtonStates.FreeSpinsLeft:
                freeSpinsLeftHolder.SetActive(true);
                // newState is FreeSpinsLeft here, so this hides the spins counter whenever it is
                // active, for example when coming from SpinsLeft.
                if (spinsLeftHolder.activeInHierarchy && newState != GameplayManager.AutoSpinButtonStates.SpinsLeft)
                {
                    Debug.Log("t5");
                    spinsLeftHolder.GetComponent<Animator>().Play("HideSpinsLeft", 0, 0);
                    yield return new WaitForSeconds(0.34f);
                    spinsLeftHolder.SetActive(false);
                }
                // Example: a second FreeSpinsLeft request while already in that state leaves the
                // holder as it is and skips the show animation, so counter updates do not replay
                // it.
                if(currentState != GameplayManager.AutoSpinButtonStates.FreeSpinsLeft)
                {
                    freeSpinsLeftHolder.GetComponent<Animator>().Play("ShowSpinsLeft", 0, 0);
                }
                currentState = GameplayManager.AutoSpinButtonStates.FreeSpinsLeft;
                break;

            case GameplayManager.AutoSpinButtonStates.SpinsLeft:
                spinsLeftHolder.SetActive(true);
                // Same as the free-spins case: coming from FreeSpinsLeft, that counter is hidden
                // here before the spins counter is shown.
                if (freeSpinsLeftHolder.activeInHierarchy && newState != GameplayManager.AutoSpinButtonStates.FreeSpinsLeft)
                {
                    Debug.Log("t6");
                    freeSpinsLeftHolder.GetComponent<Animator>().Play("HideSpinsLeft", 0, 0);
                    yield return new WaitForSeconds(0.34f);
                    freeSpinsLeftHolder.SetActive(false);
                }
                // The show animation plays only when entering SpinsLeft from another state.
                if (currentState != GameplayManager.AutoSpinButtonStates.SpinsLeft)
                {
                    spinsLeftHolder.GetComponent<Animator>().Play("ShowSpinsLeft", 0, 0);
                }
                currentState = GameplayManager.AutoSpinButtonStates.SpinsLeft;
                break;

            default:
                break;
        }
    }
}
