/*
 * Runs one row of the inbox list: it shows a message's title, its time-left text and a read-state
 * icon, and forwards detail clicks. Refresh draws the bound InboxObject and does nothing while
 * none is bound. A click marks the message as read on its first open and then raises the static
 * detail event.
 */
using EvbeDor;
using UnityExtensions;
using UnityEngine;

public class InboxObjectScript : MonoBehaviour {
    public InboxObject m_inboxObject;

    public GameObject m_detailButton;

    public UILabel m_titleLabel;
    public UILabel m_timeLabel;
    public UILabel m_detailButtonLabel;

    public UISprite m_icon;

    public static GalnovoAction OnInboxDetailButtonClicked;

    void Start() {
        UIEventListener.Get(m_detailButton.gameObject).onClick += OnButtonClicked;
        m_detailButtonLabel.text = Text.Get("BUTTON_DETAIL");
    }

    public void Refresh() {
        if(m_inboxObject == null) {
            return;
        }

        m_titleLabel.text = m_inboxObject.Title;
        m_timeLabel.text = m_inboxObject.GetTimeLeftString();

        // Read messages show a grey icon and unread messages show a white one.
        if (m_inboxObject.IsRead()) {
            m_icon.color = Color.gray;
        }
        else {
            m_icon.color = Color.white;
        }
    }

    public void OnButtonClicked(GameObject param) {
        Debug.Log("DEBUG_INBOX: Detail button has been clicked");
        // The message is marked read only once, so the HUD unread count is updated only on the
        // first open.
        if(!m_inboxObject.IsRead()) {
            m_inboxObject.SetIsRead();
            m_icon.color = Color.gray;
            Service.Get<HUDService>().UpdateUnreadInboxCount();
        }

        // The event is raised on every click, whether or not the message was read before.
        OnInboxDetailButtonClicked.InvokeEvent(m_inboxObject.IsBroadcast, m_inboxObject.MessageID);
    }
}
