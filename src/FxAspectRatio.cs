/*
 * At Awake, gives every child particle system the same start size: the first system's start size,
 * scaled by a ratio when the screen is reported as taller or wider.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class FxAspectRatio : MonoBehaviour
{
    [SerializeField]
    private float m_Iphone5Ratio;
    [SerializeField]
    private float m_IpadRatio;

    void Awake()
    {
        List<ParticleSystem> list = GetComponentsInChildren<ParticleSystem>().ToList();
        if (list.Count < 1)
            return;

        float size = list[0].startSize;
        if (EvbeDor.EvbeDorUtilities.IsHigherScreen())
        {
            size = list[0].startSize * m_Iphone5Ratio;
        }
        // Checked after the taller-screen case, so the wider ratio wins when both report true.
        if (EvbeDor.EvbeDorUtilities.IsWiderScreen())
        {
            size = list[0].startSize * m_IpadRatio;
        }

        for (int i = 0; i < list.Count; i++)
        {
            list[i].startSize = size;
        }
    }
}
