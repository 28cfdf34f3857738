/*
 * A daily reward chest. A click opens it: the collider goes off, the lock image switches to the
 * unlock texture and is hidden 2 s later. It then raises the static OnDailyClicked event.
 */
using UnityEngine;
using System.Collections;
using UnityExtensions;

public class DailyClick : MonoBehaviour {

    [SerializeField]
    private UITexture m_lock;
    [SerializeField]
    private BoxCollider m_box;
    
    private bool m_open = false;

    public static GalnovoAction OnDailyClicked = null;

    void LoadTexture(string texturename)
    {
        string backgroundname = texturename;

        string texturePath = "Textures/DailyUI/" + backgroundname;
        Texture texture = Resources.Load<Texture>(texturePath);

        // If the texture is missing, a fixed fallback name is loaded from the
        // Textures/UnitThumbNails folder instead.
        if (texture == null)
        {
            D.Warn("you have try to load unvalid unit object!!! system force it to load unit object 1");
            backgroundname = "0001";
            texturePath = "Textures/UnitThumbNails/" + backgroundname;
            texture = Resources.Load<Texture>(texturePath);
        }

        this.m_lock.SetTexture(texture);
    }

    public void OpenChest()
    {
        // m_open makes later calls no-ops, so the chest that was clicked is not reopened when
        // every chest is opened afterwards.
        if (m_open) return;
        if(m_box)m_box.enabled = false;

        if (m_lock != null)
        {
            LoadTexture("icon_unlock");
        }
        StartCoroutine(HoldChest(2f));
        m_open = true;
    }

    public void DisableCollider()
    {
        if (m_box) m_box.enabled = false;
    }


    private IEnumerator HoldChest(float seconds)
    {
        yield return new WaitForSeconds(seconds);

        if (m_lock != null)
        {
            m_lock.gameObject.SetActive(false);
        }
    }

    void OnClick()
    {
        OpenChest();
        // DailyControlLayer subscribes to this event while it is enabled.
        OnDailyClicked();
    }

}
