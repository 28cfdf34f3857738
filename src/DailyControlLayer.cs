/*
 * Reacts to a click on any daily chest. It turns off every chest's collider, waits 4 s and opens
 * them all. It closes the topmost popup 4 s after that, about 8 s after the click.
 */
using UnityEngine;
using System.Collections;

public class DailyControlLayer : MonoBehaviour {

    [SerializeField]
    private DailyRewardList m_drl;

    void OnEnable()
    {
        DailyClick.OnDailyClicked += OpenAllChest;
    }
    
    void OnDisable()
    {
        DailyClick.OnDailyClicked -= OpenAllChest;
    }

    private IEnumerator ClosePopup(float seconds)
    {
        yield return new WaitForSeconds(seconds);

        EvbeDor.Service.Get<PopupService>().CloseTopestPopup();
    }

    private IEnumerator HoldSeconds(float seconds)
    {
        // Every object in ItemList must carry a DailyClick; colliders go off first so no further
        // clicks land during the wait.
        foreach (GameObject go in m_drl.ItemList)
        {
            go.GetComponent<DailyClick>().DisableCollider();
        }

        yield return new WaitForSeconds(seconds);

        foreach (GameObject go in m_drl.ItemList)
        {
            // The chest that was clicked is already open, so its OpenChest call returns at once.
            go.GetComponent<DailyClick>().OpenChest();
        }

        StartCoroutine(ClosePopup(4f));
    }

    private void OpenAllChest(params object[] data)
    {
        StartCoroutine(HoldSeconds(4f));
    }
}
