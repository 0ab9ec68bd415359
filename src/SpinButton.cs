/*
 * Shows one of four child holders on the spin button to match a GameplayManager.SpinButtonStates
 * value, and records that value in currentState. SetCurrentState is the only method that changes
 * which holder is visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpinButton : MonoBehaviour {

    public GameplayManager.SpinButtonStates currentState;

    public GameObject spinHolder;
    public GameObject stopHolder;
    public GameObject freeSpinHolder;
    public GameObject autoSpinStopHolder;

    void Awake()
    {
        // Only the recorded state is set here; the holders keep whatever visibility they had until
        // SetCurrentState runs.
        currentState = GameplayManager.SpinButtonStates.Spin;
    }

    

    public void SetCurrentState(GameplayManager.SpinButtonStates newState)
    {
        // All four holders are hidden first, so at most one is shown afterwards; each must be
        // assigned or SetActive throws.
        spinHolder.SetActive(false);
        stopHolder.SetActive(false);
        freeSpinHolder.SetActive(false);
        autoSpinStopHolder.SetActive(false);

        switch (newState)
        {
            case (GameplayManager.SpinButtonStates.Spin):
                {
                    spinHolder.SetActive(true);
                    currentState = GameplayManager.SpinButtonStates.Spin;
                    break;
                }

            case (GameplayManager.SpinButtonStates.Stop):
                {
                    stopHolder.SetActive(true);
                    currentState = GameplayManager.SpinButtonStates.Stop;
                    break;
                }
            case (GameplayManager.SpinButtonStates.FreeSpin):
                {
                    freeSpinHolder.SetActive(true);
                    currentState = GameplayManager.SpinButtonStates.FreeSpin;
                    break;
                }
            case (GameplayManager.SpinButtonStates.StopAutoSpin):
                {
                    autoSpinStopHolder.SetActive(true);
                    currentState = GameplayManager.SpinButtonStates.StopAutoSpin;
                    break;
                }
            // Any other value leaves every holder hidden and currentState unchanged.
            default:
                break;
        }

    }
}
