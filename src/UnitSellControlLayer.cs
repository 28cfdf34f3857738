/*
 * Drives the unit sale screen on top of UnitControlLayer. Selecting units updates the sale total
 * in UnitSellList, and confirming sells the static UnitSelectedList selection, rebuilds the sell
 * list and shows the done layer. A selection holding a rare unit first asks for confirmation in a
 * popup whose OK button runs Sell. The button handlers swap the screen's current, confirm, second
 * confirm and done layers, and disabling the screen clears the selection and the sale label.
 */
using UnityEngine;

public class UnitSellControlLayer : UnitControlLayer
{
    [SerializeField]
    private GameObject m_currentLayer;

    [SerializeField]
    private GameObject m_sellConfrimLayer;

    [SerializeField]
    private GameObject m_sellConfirm2Layer;

    [SerializeField]
    private GameObject m_sellDoneLayer;

    [SerializeField]
    private UnitSellDynamicListHandler m_sellList;

    [SerializeField]
    private GameObject m_overallDisplay;

    [SerializeField]
    private Animation m_animation;

    [SerializeField]
    private UILabel m_saleText;

    /// <summary>
    /// Raised when leaving the sale screen.
    /// </summary>
    public static GalnovoAction BACK_TO_ALL;

    protected override void OnEnable()
    {
        base.OnEnable();
        DragContent.OnUnitHold += new GalnovoAction(this.OnUnitHold);
        RareUnitWarning.ON_CONFIRM += new GalnovoAction(this.SellConfirmTwo);
        
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        DragContent.OnUnitHold -= new GalnovoAction(this.OnUnitHold);
        RareUnitWarning.ON_CONFIRM -= new GalnovoAction(this.SellConfirmTwo);
        if (m_saleText != null)
        {
            m_saleText.text = "0";
        }
        UnitSelectedList.ClearList();
    }

    /// <summary>
    /// Passed as the close callback of the unit detail view, so the list is rebuilt after a unit
    /// has been viewed.
    /// </summary>
    private void OnBack(params object[] data)
    {
        m_sellList.Refresh();
    }

    private void OnUnitHold(params object[] data)
    {
        // data[1] is the held unit.
        GameUtility.LaunchUnitDetailDisplay((Unit)data[1], new GalnovoAction(this.OnBack), true, false);
    }

    protected override void OnUnitSelected(object[] param)
    {
        // The total is recomputed after the base class has updated the selection.
        base.OnUnitSelected(param);
        ((UnitSellList)m_selectedList).ComputeSale();
    }

    private void Clear()
    {
        this.ClearList();
        UnitSelectedList.ClearList();
        ((UnitSellList)m_selectedList).ComputeSale();
    }

    private void SellConfirm()
    {
        // An empty selection does nothing.
        if (UnitSelectedList.selectedList.Count == 0)
        {
            return;
        }
        if (UnitSelectedList.rareUnit)
        {
            PopupService popupService = EvbeDor.Service.Get<PopupService>();
            // Cancel only closes the popup and keeps the selection.
            popupService.ShowGeneralPopup(Text.Get("BM_USL_ATT_TITLE"), Text.Get("BM_USL_ATT_DES") + "\n" + Text.Get("BM_USL_ATT_DESB"), ErrorType.OtherErrors, Text.Get("BUTTON_OK"), action =>
            {
                EvbeDor.Service.Get<PopupService>().CloseTopestPopup(false);
                this.Sell();
            }, Text.Get("BUTTON_CANCEL"), action =>
            {
                EvbeDor.Service.Get<PopupService>().CloseTopestPopup(false);
            });
        }
        //Just a normal unit, sell normally
        else
        {
            ((UnitSellList)m_selectedList).SellUnitsInList();
            // Clears the list and rebuilds the sell list from the player's remaining units.
            ClearList();
            if (m_sellList != null)
            {
                m_sellList.Refresh();
            }
            m_sellDoneLayer.SetActive(true);
        }


    }

    private void SellConfirmTwo(object[] data)
    {
        // Answers RareUnitWarning.ON_CONFIRM by hiding the confirm and current layers; it sells
        // nothing itself.
        m_sellConfrimLayer.SetActive(false);
        m_currentLayer.SetActive(false);
    }

    private void Sell()
    {
        m_sellConfrimLayer.SetActive(false);
        m_currentLayer.SetActive(false);

        ((UnitSellList)m_selectedList).SellUnitsInList();
        m_sellDoneLayer.SetActive(true);
        ClearList();
        if (m_sellList != null)
        {
            m_sellList.Refresh();
        }
    }

    private void Cancel()
    {
        m_sellConfrimLayer.SetActive(false);
        m_currentLayer.SetActive(true);
    }

    private void CancelTwo()
    {
        m_sellConfirm2Layer.SetActive(false);
        m_sellConfrimLayer.SetActive(true);
    }

    /// <summary>
    /// Returns from the done layer to the main layer with an empty selection and a zero total.
    /// </summary>
    private void Okay()
    {
        m_sellDoneLayer.SetActive(false);
        m_currentLayer.SetActive(true);
        ClearList();
        if (m_saleText != null)
        {
            m_saleText.text = "0";
        }
        UnitSelectedList.ClearList();
    }

    private void OnBack(GameObject obj)
    {
        // Plays the return transition, then notifies listeners of BACK_TO_ALL.
        m_animation.TryPlayClip("Transition_Sell_back");
        if (BACK_TO_ALL != null)
        {
            BACK_TO_ALL();
        }
        UnitSelectedList.ClearList();
    }
}
