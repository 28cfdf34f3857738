/*
 * Shows one reward icon. SetData receives a type code and a payload. For unit rewards (type 6) it
 * first makes sure the unit's thumbnail asset is loaded, showing a polling popup while waiting;
 * every other type goes straight to LoadTexture. LoadTexture picks the texture from Resources by
 * type, or from the unit or evolution material in the payload, and shows the frame for every type
 * except units.
 */
using UnityEngine;
using System.Collections;
using UnityExtensions;

public class GeneralRewardItem : MonoBehaviour
{

    #region Inspector Field

    [SerializeField]
    private GameObject m_panel;

    [SerializeField]
    private UITexture m_texture;

    [SerializeField]
    private UITexture m_frame;

    [SerializeField]
    private GameObject m_claimed;

    #endregion


    #region Member Field
    private object m_objectData;
    private int m_type;

    #endregion

    #region Public Method
    public Bounds getBound()
    {
        // Bounds of this item's widgets, relative to m_panel.
        return NGUIMath.CalculateRelativeWidgetBounds(m_panel.transform, this.transform);
    }

    void LoadTexture()
    {
        // Type 0, the value before SetData runs, loads nothing, and neither does a missing texture
        // widget.
        if (m_texture == null || m_type == 0)
        {
            return;
        }
        Texture t = null;
        string textureLocation = string.Empty;
        Debug.Log("Object type: " + m_type);
        // Turned on first, so a frame hidden by an earlier unit reward shows again.
        m_frame.gameObject.SetActive(true);
        switch (m_type)
        {
            case 1: //"Premium"
                textureLocation = "Textures/Generic/icon_premium";
                t = Resources.Load<Texture>(textureLocation);
                break;
            case 2: //"Social"
                textureLocation = "Textures/Generic/icon_social";
                t = Resources.Load<Texture>(textureLocation);
                break;
            case 3: //"Coin"
                textureLocation = "Textures/Generic/icon_coin";
                t = Resources.Load<Texture>(textureLocation);
                break;
            case 4: //"Energy"
                textureLocation = "Textures/Generic/icon_energy";
                t = Resources.Load<Texture>(textureLocation);
                break;
            case 5: //"Item"
                D.Warn("LOADIING*********HERO");
                textureLocation = "Textures/Generic/icon_heropower";
                t = Resources.Load<Texture>(textureLocation);
                break;
            case 6: //"Unit"
                t = ((Unit)m_objectData).getMetaUnit().GetIconThumbnailTexture();
                m_frame.gameObject.SetActive(false);
                break;
            case 7: //"EvolutionMaterial"
                if(m_objectData != null)
                {
                    D.Warn("Loading");
                    // The path is the thumbnail folder plus the material ID; with a null payload,
                    // t stays null.
                    textureLocation = "Textures/EvolveMatThumbnails/" +((EvolutionItem)m_objectData).getEvolutionMaterial().ID;
                    t = Resources.Load<Texture>(textureLocation);
                }
                
                break;
        }
        // Types outside 1 to 7, or a path with no asset in Resources, pass a null texture.
        m_texture.SetTexture(t, false);

    }
    #endregion


    #region ICampStageItemBase
    public void SetData(params object[] data)
	{
		if (data == null)
		{
			return;
		}

        gameObject.SetActive(true);
        // data must hold at least two entries, with a boxed int first; the int cast throws on any
        // other boxed type.
        this.m_type = (int)data[0];
        m_objectData = data[1];


        if (m_type == 6)
            this.StartTask(PrecacheTexture(m_objectData));
        else
            LoadTexture();

	}

    IEnumerator PrecacheTexture(object data)
    {
        EvbeDor.Service.Get<PopupService>().ShowPolling("");
        UnitAssetService unit_loader = EvbeDor.Service.Get<UnitAssetService>();
        // The load is awaited only when the thumbnail is not already loaded. The polling popup is
        // hidden in both cases before LoadTexture runs.
        if (!unit_loader.isUnitLoaded(((Unit)data).unit_id, UnitBundleLoader.UNIT_ASSET_TYPE.THUMB))
            yield return this.StartTask(unit_loader.loadSingleUnitFlow(((Unit)data).unit_id, UnitBundleLoader.UNIT_ASSET_TYPE.THUMB, false, false)).UntilDone;
        EvbeDor.Service.Get<PopupService>().HidePolling();
        LoadTexture();
    }

    #endregion



}
