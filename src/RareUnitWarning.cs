/*
 * Confirmation popup: Confirm raises ON_CONFIRM if it has a subscriber and then closes the top
 * popup, while Cancel only closes it.
 */
using UnityEngine;

public class RareUnitWarning : MonoBehaviour 
{
    [SerializeField]
    LabelLocalization m_localization;

    public static GalnovoAction ON_CONFIRM;

    void Confirm()
    {
        if (ON_CONFIRM != null)
        {
            ON_CONFIRM();
        }
        EvbeDor.Service.Get<PopupService>().CloseTopestPopup();
    }

    void Cancel()
    {
        EvbeDor.Service.Get<PopupService>().CloseTopestPopup();
    }
}
