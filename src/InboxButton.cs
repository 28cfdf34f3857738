/*
 * Runs the inbox button: it shows an unread-count badge and opens the inbox when clicked. Start
 * wires the click, asks the inbox service to fetch data, and refreshes the badge twice. The first
 * refresh runs at once from whatever count the service holds, and the second runs again when the
 * fetch callback fires. A click checks the network first and then whether the inbox is empty.
 */
using UnityEngine;
using EvbeDor;

public class InboxButton : MonoBehaviour {
    public GameObject m_inboxButton;
    public GameObject m_inboxIndicatorObject;

    void OnEnable() {
    }

    void OnDisable() {
    }

    void Start() {
        UIEventListener.Get(m_inboxButton.gameObject).onClick += OnInboxButtonClicked;

        //Refresh inbox data and text label
        EvbeDor.Service.Get<InboxService>().GetInboxData(new GalnovoAction(action => {
            RefreshInboxCountLabel();
        }));
        // This immediate refresh shows the current count before the fetch above completes.
        RefreshInboxCountLabel();
    }

    private void RefreshInboxCountLabel() {
        int inboxCount = EvbeDor.Service.Get<InboxService>().GetUnreadInboxCount();
        if(inboxCount > 0) {
            m_inboxIndicatorObject.SetActive(true);
            // Only the first child named "Label" receives the count. If no such child exists, the
            // badge shows without a number.
            foreach (Transform child in m_inboxIndicatorObject.transform) {
                if(child.name == "Label") {
                    child.gameObject.GetComponent<UILabel>().text = inboxCount.ToString();
                    break;
                }
            }
        }
        else {
            // A count of zero or less hides the badge completely.
            m_inboxIndicatorObject.SetActive(false);
        }
        Debug.Log(string.Format("Refreshing inbox count label with {0} unread mail!", inboxCount));
    }

    private void OnInboxButtonClicked(GameObject param) {
        Debug.Log("DEBUG_QUEST: Inbox Button has been pressed");

        //if network is not aviable then toast warning and return
        if (EvbeDorUtilities.IsNetworkNotAvailable()) {
            Service.Get<PopupService>().ShowNetworkUnAvailable();
            return;
        }

        InboxService service = EvbeDor.Service.Get<InboxService>();
        if(service.IsInboxEmpty()) {
            //toast info
            Service.Get<PopupService>().ShowGeneralPopup(
                Text.Get("POPUP_INBOX_NO_MAIL_TITLE"),
                Text.Get("POPUP_INBOX_NO_MAIL_MESSAGE"),
                ErrorType.OtherErrors,
                Text.Get("BUTTON_OK"),
                (action) => {
                    // The OK button closes the popup it belongs to.
                    Service.Get<PopupService>().CloseTopestPopup();
                },
                string.Empty,
                null
            );
        }
        else {
            // Closing the top popup first means the inbox popup replaces it rather than stacking
            // on top of it.
            EvbeDor.Service.Get<PopupService>().CloseTopestPopup();
            EvbeDor.Service.Get<PopupService>().ShowInboxPopup();
        }
    }
}
