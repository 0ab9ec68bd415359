/*
 * Centres the casino list on the selected casino when the scene loads. A tap on a casino goes to
 * the LevelSelectSlot on the same object, and LevelSelectManager's shared canSelectCasino flag
 * screens out repeat taps.
 */
using UnityEngine;
using System.Collections;

public class LevelSelectCasino : MonoBehaviour
{
    public int levelRequired;
    public int casinoIndex;
    public float snapingPoint;
    public float jebeniSnapingPoint;

    void Awake()
    {
        // Needs GlobalVariables.globalVariables already set and casinoIndex within the bounds of
        // casinoUnlockLevels.
        levelRequired = GlobalVariables.globalVariables.configSO.casinoUnlockLevels[casinoIndex];

        if (GlobalVariables.selectedCasinoIndex == casinoIndex)
        {
            Vector3 pom = Vector3.zero;

            // A 16:9 screen (aspect about 1.78) takes snapingPoint, while a wider one such as 2.17
            // takes jebeniSnapingPoint. Only the grandparent's x changes.
            if (Camera.main.aspect < 1.85)
            {
                pom = new Vector3(snapingPoint, transform.parent.parent.localPosition.y, 0f);
            }
            else
            {
                pom = new Vector3(jebeniSnapingPoint, transform.parent.parent.localPosition.y, 0f);
            }

            transform.parent.parent.localPosition = pom;
        }
    }

    public void SelectCasino()
    {
        SnapToPointAndSelectCasino();
    }

    public void SnapToPointAndSelectCasino()
    {
        // The coroutine is started by name, so this string must match its method name exactly.
        StartCoroutine("SnapToCenterCoroutine");
    }

    private IEnumerator SnapToCenterCoroutine()
    {
        // Taps that arrive during the 0.02-second wait find the flag false and are dropped.
        if (LevelSelectManager.levelSelectManager.canSelectCasino)
        {
            LevelSelectManager.levelSelectManager.canSelectCasino = false;

            yield return new WaitForSeconds(0.02f);

            LevelSelectManager.levelSelectManager.canSelectCasino = true;

            if (LevelSelectManager.levelSelectManager.canSelectCasino)
            {
                GetComponent<LevelSelectSlot>().SlotSelected();
            }
        }
    }
}
