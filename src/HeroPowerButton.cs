/*
 * One buy option for hero power. Init stores a quantity and its total cost and writes them to the
 * labels. A click raises the static m_onClickCallback with both values, which HeroPowerScrollPanel
 * reads as param[0] and param[1].
 */
using UnityEngine;

using EvbeDor;
using UnityExtensions;

public class HeroPowerButton : MonoBehaviour
{
    [SerializeField] private UILabel m_label;
    [SerializeField] private UILabel m_buttonLabel;
    [SerializeField] private UILabel m_costLabel;
    public GameObject m_button;

    public static GalnovoAction m_onClickCallback;

    private int m_quantity;
    private int m_totalCost;

    void OnEnable()
    {
        // Subscribing in OnEnable and removing in OnDisable keeps a disabled button from reacting
        // to clicks.
        UIEventListener.Get(m_button).onClick += this.OnButtonClick;
    }

    void OnDisable()
    {
        UIEventListener.Get(m_button).onClick -= this.OnButtonClick;
    }

    public void Init( int quantity, int totalCost )
    {
        m_quantity = quantity;
        m_totalCost = totalCost;

        m_label.text = quantity.ToString() + " " + Text.Get("SHOP_HEROPOWER_TITLE");
        m_costLabel.text = totalCost.ToString();
        m_buttonLabel.text = Text.Get("BUTTON_BUY");
    }

    private void OnButtonClick( GameObject param )
    {
        m_onClickCallback.InvokeEvent( m_quantity, m_totalCost );
    }
}
