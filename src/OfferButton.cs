/*
 * Toggles an offer between its selected and unselected visuals by activating exactly one of the
 * two holder objects.
 */
using UnityEngine;

public class OfferButton : MonoBehaviour
{
    public GameObject selectedHolder;
    public GameObject notSelectedHolder;

    public void SelectOffer()
    {
        selectedHolder.SetActive(true);
        notSelectedHolder.SetActive(false);
    }

    public void DeselectOffer()
    {
        selectedHolder.SetActive(false);
        notSelectedHolder.SetActive(true);
    }
}
