/*
 * Builds the gacha unit carousel from the base list handler and keeps it advancing on a timer.
 * Refresh calls Init to create the items, then shifts them all left depending on how many there
 * are, and starts the auto-scroll. The auto-scroll coroutine waits three seconds at a time and
 * moves the draggable menu's constraint one unit left before springing to it. GachaUnitDragContent
 * stops and restarts this coroutine when the carousel is pressed.
 */
using System.Collections;
using UnityEngine;

public class GachaUnitDynamicListHandler : DynamicListHandler<uint>
{
    public GachaScene m_gachaScene;

    public GachaUnitScrollDraggableMenu m_draggablePanel;

    [SerializeField]
    private int m_centerX = 220;

    /// <summary>
    /// Width of one carousel slot. GachaUnitDragContent reads it for snapping, and auto-scroll uses
    /// it as its step.
    /// </summary>
    public int m_unitSize = 220;

    public override void OnEnable()
    {
    }

    public override void OnDisable()
    {
        base.OnDisable();
    }

    public void Refresh()
    {
        this.Init();
        int position_factor = 0;
        // One item keeps its position, two shift left by half a unit, and three or more shift by a
        // full unit. With size 220 and two items, each moves left 110.
        if (this.m_createdItems.Count == 1)
        {
            position_factor = 0;
        }
        else
        {
            if (this.m_createdItems.Count == 2)
            {
                position_factor = this.m_unitSize / 2;
            }
            else
            {
                position_factor = this.m_unitSize;
            }
        }
        for (int i = 0; i < this.m_createdItems.Count; i++)
        {
            GameObject item = this.m_createdItems[i];
            Vector3 pos = item.transform.localPosition;
            item.transform.localPosition = new Vector3(pos.x - (float)position_factor, pos.y, pos.z);
        }
        this.StartAutoScrollUnits();
    }

    private IEnumerator AutoScrollUnits()
    {
        while (true)
        {
            yield return new WaitForSeconds(3f);
            this.m_draggablePanel.Drag(new Vector2(0f, 0f));
            // Integer division truncates toward zero before one unit is subtracted. At x = -440
            // the target is -660, and at x = -300 it is -440.
            int factor = (int)this.m_draggablePanel.gameObject.transform.localPosition.x / this.m_unitSize - 1;
            this.m_draggablePanel.CalculateConstrain(factor * this.m_unitSize);
            this.m_draggablePanel.RestrictWithinBounds(false);
        }
    }

    /// <summary>
    /// Coroutines are started by name so that StopAutoScrollUnits can stop them by the same name. A
    /// coroutine started another way would not be stopped by a name-based StopCoroutine.
    /// </summary>
    public void StartAutoScrollUnits()
    {
        base.StartCoroutine("AutoScrollUnits");
    }

    public void StopAutoScrollUnits()
    {
        base.StopCoroutine("AutoScrollUnits");
    }
}
