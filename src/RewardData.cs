/*
 * Carries a unit ID and a material ID as public fields on a GameObject.
 */
using UnityEngine;

public class RewardData : MonoBehaviour {

    public uint m_unitID;
    public uint m_matID;

}
