/*
 * Checks whether the selected unit can evolve and, if it can, hands over to the evolve animation.
 * The unit is always read from the shared static UnitSoloDisplay.unitdata. When the screen is
 * enabled, it backs out at once if the unit has no next evolution. Evolve runs CheckRequirements
 * and shows the first failure as a popup. If every check passes, it swaps the evolve layer for the
 * animation layer and calls Init on the V2 animation. The static BACK_TO_ALL and TO_LEVEL_UP
 * actions let listeners react when this screen is left.
 */
using System.Collections.Generic;
using UnityEngine;
using EvbeDor;
using UnityExtensions;
using EvbeDor.Analytics;

public class UnitEvolve : MonoBehaviour
{
    [SerializeField] private UnitEvolutionMaterialList      m_evolveMatList;
    [SerializeField] private UIButton                       m_evolvebutton;
    [SerializeField] private UILabel                        m_label;
    [SerializeField] private GameObject                     m_overallDisplay;
    [SerializeField] private Animation                      m_animation;
    [SerializeField] private GameObject                     m_animationlayer;
    [SerializeField] private GameObject                     m_evolvelayer;
    [SerializeField] private UnitEvolveAnimation_V2         m_animate;

    public static GalnovoAction                                BACK_TO_ALL;
    public static GalnovoAction                                TO_LEVEL_UP;

    private void OnEnable()
    {
        // A NextEvolve of zero means there is no further evolution, so the screen backs out
        // instead of staying open.
        if(UnitSoloDisplay.unitdata.getMetaUnit().NextEvolve == 0)
            OnBack();
    }

    private void OnDisable()
    {}

    private void Evolve()
    {
        Unit unit = UnitSoloDisplay.unitdata;
        if(CheckRequirements())
        {
            m_animationlayer.SetActive(true);
            m_evolvelayer.SetActive(false);
            m_animate.Init();
            // The tutorial dialogue is hidden as the animation starts so it does not cover the
            // sequence.
            EvbeDor.Service.Get<TutorialService>().HideDialogue(true, false);
        }
    }

    /// <summary>
    /// Runs from the level-up button of the max-level popup: it hides this screen, then raises
    /// TO_LEVEL_UP before BACK_TO_ALL.
    /// </summary>
    private void OnLevelUpClick(params object[] data)
    {
        this.gameObject.SetActive(false);
        if(TO_LEVEL_UP != null)   TO_LEVEL_UP.InvokeEvent();
        if(BACK_TO_ALL != null)   BACK_TO_ALL.InvokeEvent();
    }

    /// <summary>
    /// The checks run in a fixed order and stop at the first failure, so at most one popup appears;
    /// a unit already at max evolution never reaches the coin check. Returns true only when all
    /// checks pass.
    /// </summary>
    private bool CheckRequirements()
    {
        Unit unit               = UnitSoloDisplay.unitdata;
        string message          = string.Empty;
        string description      = string.Empty;
        // cancel is the dismiss button text and ok the level-up button text; the popup calls take
        // them by position.
        string cancel           = Text.Get("BM_UEVL_SUCCESS_OK");
        string ok               = Text.Get("BM_UEVL_SUCCESS_LEVEL");

        if(unit.getMetaUnit().NextEvolve == 0)
        {
            message             = Text.Get("BM_UEVL_ERROR_MAXEVO");
            EvbeDor.Service.Get<PopupService>().ShowErrorPopup(message, string.Empty, ErrorType.OtherErrors, cancel, null, true);
            return false;
        }

        // The unit must be at its MaxLevel to evolve, so level 29 of 30 fails here. That popup
        // offers OnLevelUpClick as its second button.
        if(unit.GetCurrentLevel() < unit.getMetaUnit().MaxLevel)
        {
            message             = Text.Get("BM_UEVL_ERROR_MAXLVL");
            description         = Text.Get("BM_UEVL_ERROR_MAXLVL_DES");
            EvbeDor.Service.Get<PopupService>().ShowGeneraPopupMisc(message, description, ErrorType.OtherErrors, cancel, null, ok, new GalnovoAction(OnLevelUpClick), true);
            return false;
        }

        // The cost comes from the serialized material list and is also filled into the
        // description's format placeholder.
        if(GameUtility.GetGamePlayer().GetCoins() < m_evolveMatList.Cost)
        {
            message             = Text.Get("BM_UEVL_ERROR_GOLD");
            description         = Text.Get("BM_UEVL_ERROR_GOLD_DES");
            EvbeDor.Service.Get<PopupService>().ShowErrorPopup(message, string.Format(description, m_evolveMatList.Cost), ErrorType.NotEnoughCoins, cancel, null, true);
            return false;
        }

        // Requirements are looked up by the unit's rarity tier and then by its element, giving a
        // map from item id to required amount.
        MEvolutionMaterialRequirement requirement     = (MEvolutionMaterialRequirement)GameUtility.GetMetaManager().GetMetaObject(unit.getMetaUnit().RarityTier, "evo_material_requirements");
        Dictionary<uint, int> requiredMaterials = requirement.GetEvolutionMaterialRequirement((int)unit.getMetaUnit().UnitElement);
        foreach(KeyValuePair<uint, int> mat in requiredMaterials)
        {
            EvolutionItem evolution_mat = GameUtility.GetGamePlayer().GetEvolutionItemFromInventory(mat.Key);
            // A missing inventory entry fails the same as too few; for example, needing 3 and
            // owning 2 fails.
            if(evolution_mat == null || evolution_mat.amount < mat.Value)
            {
                message             = Text.Get("BM_UEVL_ERROR_MATERIAL_TITLE");
                description         = Text.Get("BM_UEVL_ERROR_MATERIAL_CONTENT");
                EvbeDor.Service.Get<PopupService>().ShowErrorPopup(message, string.Format(description), ErrorType.OtherErrors, cancel, null, true);
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Backs to all.
    /// </summary>
    private void OnBack()
    {
        // The overall display may be unassigned, so it is only reshown when present.
        if(m_overallDisplay != null) m_overallDisplay.SetActive(true);
        if (BACK_TO_ALL != null) BACK_TO_ALL.InvokeEvent();
        m_animation.TryPlayClip("Transition_Evolve_back");
    }
}
