/*
 * One in-app purchase entry: IAPScrollPanel fills its labels and product id, and a click raises
 * the static OnIAPItemObjectClicked with that id as param[0].
 */
using UnityEngine;

using EvbeDor;
using UnityExtensions;

public class IAPItemObject : MonoBehaviour
{
    #region PUBLIC_MEMBER_VARIABLES
    public GameObject m_button;
    public UILabel m_labelName;
    public UILabel m_labelPrice;
    public string m_productId;
    #endregion

    public static GalnovoAction OnIAPItemObjectClicked;

    void Start()
    {
        UIEventListener.Get(m_button.gameObject).onClick += this.OnButtonClicked;
    }

    #region IMPLEMENTATION
    public void OnButtonClicked( GameObject param )
    {
        OnIAPItemObjectClicked.InvokeEvent( m_productId );
    }
    #endregion
}
