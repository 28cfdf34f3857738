/*
 * Shows one entry of a bundle's contents: RefreshIcon chooses a thumbnail from m_contentType and
 * m_key, and for units it also lights one star per rarity tier. Currency-like types load a fixed
 * texture from Resources. Evolution materials load a texture named after the key. Units take their
 * thumbnail from the unit_stats meta object.
 */
using UnityEngine;

using EvbeDor;

public class BundleContent : MonoBehaviour
{
    // the thumbnail
    [SerializeField] private UITexture m_icon;
    /// <summary>
    /// RefreshIcon only ever turns stars on, the first RarityTier of them, so the array must hold
    /// at least that many entries.
    /// </summary>
    [SerializeField] private GameObject[] m_starList;
    
    // The content quantity.
    public UILabel m_quantityLabel;
    public UILabel m_nameLabel;
    
    // The bundle content type.
    public BundleContentType m_contentType;
    // The id of the object in the bundle content. For example it could be item key, mob key and so on.
    public int m_key;

    public void RefreshIcon()
    {
        Texture tex = null;
        switch( m_contentType )
        {
            case BundleContentType.Coins:
                tex = Resources.Load<Texture>( "Textures/Generic/icon_coin" );
                break;

            case BundleContentType.SocialCurrency:
                tex = Resources.Load<Texture>( "Textures/Generic/icon_social" );
                break;

            case BundleContentType.HeroPower:
                tex = Resources.Load<Texture>( "Textures/Generic/icon_heropower" );
                break;

            case BundleContentType.Energy:
                tex = Resources.Load<Texture>( "Textures/Generic/icon_energy" );
                break;

            case BundleContentType.InventorySpace:
                tex = Resources.Load<Texture>( "Textures/Generic/icon_inventoryspace" );
                break;

            case BundleContentType.EvolutionMaterial:
                // The key becomes the file name, so key 12 loads Textures/EvolveMatThumbnails/12.
                tex = Resources.Load<Texture>( "Textures/EvolveMatThumbnails/" + m_key );
                break;

            case BundleContentType.Units:
                MUnit unit = (MUnit)GameUtility.GetMetaManager().GetMetaObject( m_key, "unit_stats" );
                if( unit != null )
                {
                    tex = unit.GetIconThumbnailTexture();
                    
                    for( int i = 0; i < unit.RarityTier; ++i )
                    {
                        m_starList[i].SetActive( true );
                    }
                }
                break;

            default:
                break;
        }

        // An unhandled type, a missing texture or a unit not found in the meta data leaves the
        // current texture in place.
        if( m_icon != null && tex != null )
        {
            m_icon.mainTexture = tex;
        }
    }
}
