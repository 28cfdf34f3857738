/*
 * Raises the static OnShopItemObjectClicked with this object's type when NGUI sends OnClick.
 */
using UnityEngine;

using UnityExtensions;

public class ShopItemObject : MonoBehaviour 
{
    #region PUBLIC_MEMBER_VARIABLES
    public ShopItemObjectType type;

    public GameObject obj;
    #endregion

    public static GalnovoAction OnShopItemObjectClicked;
	// Use this for initialization
	void Start () 
    {
		
	}

	void OnClick()
	{
        OnShopItemObjectClicked.InvokeEvent(type);
	}
}
