/*
 * Shows a rarity rating with a fixed set of star objects. The first maxRarity stars are shown: the
 * first currentRarity of them use the filled sprite and the rest use the empty one, while stars
 * beyond maxRarity are hidden.
 */
using UnityEngine;
using UnityExtensions;

public class StarRarityController : MonoBehaviour
{

    #region Fields
    [SerializeField]
    private GameObject[] m_starList;
    #endregion


    private void Awake()
    {
        // All stars start hidden and stay that way until Init is called.
        foreach (GameObject go in m_starList)
        {
            go.SetActive(false);
        }
    }

    public void Init(int currentRarity, int maxRarity)
    {
        // With current 2 and max 4 over five stars, the result is filled, filled, empty, empty,
        // hidden; a current above max fills every shown star.
        for (int i = 0; i < m_starList.Length; i++)
        {
            GameObject star = m_starList[i];

            if (i < maxRarity)
            {
                star.SetActive(true);

                if (i < currentRarity)
                {
                    star.GetComponent<UISprite>().SetSprite("rarity_star");
                }
                else
                {
                    star.GetComponent<UISprite>().SetSprite("rarity_star_empty");
                }
            }
            else
            {
                star.SetActive(false);
            }
        }
    }
}
