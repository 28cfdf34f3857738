/*
 * Shows one day's reward tile. SetData takes an argument array holding a type code, a reward
 * object, a day number and a claimed flag. It stores the first two in fields, writes the day
 * label, shows the claimed marker if flagged, and then calls LoadTexture, which reads those fields
 * to pick the icon and the frame. SetClaim toggles only the claimed marker, so a tile can be
 * marked after it is built.
 */
using UnityEngine;
using EvbeDor;
using UnityExtensions;
using System;

public class DailyRewardItem : MonoBehaviour
{
    [SerializeField]
    private UITexture m_texture;

    [SerializeField]
    private UITexture m_frame;

    [SerializeField]
    private UILabel m_daycount;

    [SerializeField]
    private GameObject m_claimed;

    /// <summary>
    /// Reward object for Unit and EvolutionMaterial types, cast to MUnit or MEvolutionMaterial in
    /// LoadTexture; other types leave it unused.
    /// </summary>
    private object m_objectData;
    /// <summary>
    /// Integer value of a DailyLoginRewardType; 0 makes LoadTexture return without changing any
    /// texture.
    /// </summary>
    private int m_type;


    private void LoadTexture()
    {
        if (m_texture == null || m_type == 0)
        {
            return;
        }

        Texture texture = null;
        string texture_path = string.Empty;

        D.Log("Object type: " + m_type);

        // Currency types map to a fixed icon path here; Unit and EvolutionMaterial leave texture
        // null so the checks below can fill it from m_objectData.
        switch (m_type)
        {
            case (int)MDailyLoginReward.DailyLoginRewardType.EvolutionMaterial:
            break;
            case (int)MDailyLoginReward.DailyLoginRewardType.Unit:
            break;
            case (int)MDailyLoginReward.DailyLoginRewardType.Diamonds:
                texture_path = "Textures/Generic/icon_premium";
                texture = Resources.Load<Texture>(texture_path);
            break;
            case (int)MDailyLoginReward.DailyLoginRewardType.Gold:
                texture_path = "Textures/Generic/icon_coin";
                texture = Resources.Load<Texture>(texture_path);
            break;
            case (int)MDailyLoginReward.DailyLoginRewardType.SocialPoints:
                texture_path = "Textures/Generic/icon_social";
                texture = Resources.Load<Texture>(texture_path);
            break;
            case (int)MDailyLoginReward.DailyLoginRewardType.Energy:
                texture_path = "Textures/Generic/icon_energy";
                texture = Resources.Load<Texture>(texture_path);
            break;
            case (int)MDailyLoginReward.DailyLoginRewardType.HeroPower:
                D.Warn("LOADIING*********HERO");
                texture_path = "Textures/Generic/icon_heropower";
                texture = Resources.Load<Texture>(texture_path);
            break;
        }

        if (m_type == (int)MDailyLoginReward.DailyLoginRewardType.Unit)
        {
            texture = ((MUnit)m_objectData).GetIconThumbnailTexture();
        }
        else if (m_type == (int)MDailyLoginReward.DailyLoginRewardType.EvolutionMaterial && m_objectData != null)
        {
            D.Warn("Loading");
            // Evolution material thumbnails are named by material ID, e.g. ID 12 loads
            // "Textures/EvolveMatThumbnails/12".
            texture_path = "Textures/EvolveMatThumbnails/" + ((MEvolutionMaterial)m_objectData).ID.ToString();
            texture = Resources.Load<Texture>(texture_path);
        }

        m_texture.SetTexture(texture);

        
        // Diamonds get the gold frame; every other type, including Unit, gets the silver one.
        if (m_type == (int)MDailyLoginReward.DailyLoginRewardType.Diamonds
            && m_frame != null)
        {
            texture_path = "Textures/UnitUIFrame/frame_gold";
            m_frame.SetTexture(Resources.Load<Texture>(texture_path));
        }
        else
        {
            texture_path = "Textures/UnitUIFrame/frame_silver";
            m_frame.SetTexture(Resources.Load<Texture>(texture_path));
        }
        
    }

    /// <summary>
    /// Expects data[0] as int type, data[1] as object, data[2] as int day and data[3] as bool
    /// claimed; the casts throw if the array is shorter or the types differ. A false claimed flag
    /// does not hide the marker, so a reused tile keeps an earlier true state.
    /// </summary>
    public void SetData(params object[] data)
    {
        if (data == null)
        {
            return;
        }

        // Activates the tile before filling it, so a hidden pooled item becomes visible.
        gameObject.SetActive(true);
        m_type = (int)data[0];
        m_objectData = data[1];
        m_daycount.text = ((int)data[2]).ToString();

        if ((bool)data[3])
        {
            m_claimed.SetActive(true);
        }

        LoadTexture();
    }

    public void SetClaim(bool value)
    {
        m_claimed.SetActive(value);
    }

 }
