/*
 * Extends NGUI's UIWrapContent with index-range setup for a recycled list and two indicator
 * objects that show whether more content lies above or below the visible area. ResetIndex stores
 * the item count used by Update. Update runs Scrolling every frame, which turns the indicators on
 * or off from the panel's clip offset. The indicators are created on first access as siblings of
 * the scroll view. Start must run first so that the cached scroll view exists for positioning.
 */
using UnityEngine;

/// <summary>
/// 如果UIDraglistView 不能满足需求，则扩展 UIWrapContent, 给循环滑动中的项增加回调，或其他需求。
/// </summary>

public class MyWrapContent : UIWrapContent
{
    private UIScrollView scroll;

    public MyWrapContent() { }

    /// <summary>
    /// Finds the indicator named notice_go_1 under the grandparent, or creates it from the loaded
    /// prefab at the top edge of the clip region. It returns null only when the spawn yields
    /// nothing.
    /// </summary>
    private Transform go1
    {
        get
        {
            Transform item = this.transform.parent.parent.FindChild("notice_go_1");
            if (item != null)
            {
                return item;
            }
            else
            {
                GameObject item1 = NGUITools.AddChild(this.transform.parent.parent.gameObject, ResLoader.Load<GameObject>("notice_go_1"));
                if (item1 == null)
                    return null;
                item1.name = "notice_go_1";
                // The scroll view's local position plus half the clip height puts the indicator on
                // the panel's upper edge.
                float x = 0 + scroll.transform.localPosition.x;
                float y = 0 + scroll.transform.localPosition.y + scroll.panel.baseClipRegion.w / 2;
                float z = 0 + scroll.transform.localPosition.z;
                item1.transform.localPosition = new Vector3(x, y, z);
                // The negative Y scale mirrors this copy vertically, so one prefab can serve as
                // both the top and the bottom marker.
                item1.transform.localScale = new Vector3(1, -1, 1);
                UIPanel panelNew = item1.GetComponent<UIPanel>();
                UIPanel oldParentPanel = this.transform.parent.GetComponent<UIPanel>();
                // The new panel takes the parent panel's sorting order and draws one depth above
                // it, so the indicator renders over the list.
                if (panelNew != null && oldParentPanel != null)
                {
                    panelNew.sortingOrder = oldParentPanel.sortingOrder;
                    panelNew.depth = oldParentPanel.depth + 1;
                }

                return item1.transform;
            }
        }
    }

    /// <summary>
    /// Same lookup-or-create as go1, named notice_go_2 and placed half the clip height below the
    /// scroll view's position, without mirroring.
    /// </summary>
    private Transform go2
    {
        get
        {
            Transform item = this.transform.parent.parent.FindChild("notice_go_2");
            if (item != null)
            {
                return item;
            }
            else
            {
                GameObject item1 = NGUITools.AddChild(this.transform.parent.parent.gameObject, ResLoader.Load<GameObject>("notice_go_1"));
                if (item1 == null)
                    return null;
                item1.name = "notice_go_2";
                float x = 0 + scroll.transform.localPosition.x;
                float y = 0 + scroll.transform.localPosition.y - scroll.panel.baseClipRegion.w / 2;
                float z = 0 + scroll.transform.localPosition.z;
                item1.transform.localPosition = new Vector3(x, y, z);

                UIPanel panelNew = item1.GetComponent<UIPanel>();
                UIPanel oldParentPanel = this.transform.parent.GetComponent<UIPanel>();
                if (panelNew != null && oldParentPanel != null)
                {
                    panelNew.sortingOrder = oldParentPanel.sortingOrder;
                    panelNew.depth = oldParentPanel.depth + 1;
                }
                return item1.transform;
            }
        }
    }




    protected new void Start()
    {
        base.Start();
        // Caches the scroll view that go1, go2 and Scrolling read; those members depend on Start
        // having run.
        scroll = GetComponentInParent<UIScrollView>();


    }

    protected void Update()
    {
        Scrolling();
    }

    /// <summary>
    /// Example: itemSize 100, total 10 and a clip height of 400 give itemW 1000 and selfP 400. With
    /// py of -20, py + 50 &gt;= 0, so the list is at its start: go1 is hidden and go2 is shown.
    /// With py of -700, which is below 400 - 1000 = -600, go1 is shown and go2 is hidden. Any value
    /// in between shows both.
    /// </summary>
    private void Scrolling()
    {
        if (!TipSwitch)
            return;
        if (scroll.movement != UIScrollView.Movement.Vertical)
            return;
        int itemW = 0;
        int py = 0;
        int selfP = 0;
        if (scroll == null)
            return;
        if (total == 0)
        {
            Util.SetActiveSafe(go1, false);
            Util.SetActiveSafe(go2, false);
            return;
        }
        // Hides both markers when every item already fits inside the clip height, because there is
        // nothing to scroll to.
        if (total * itemSize <= scroll.panel.baseClipRegion.w)
        {
            Util.SetActiveSafe(go1, false);
            Util.SetActiveSafe(go2, false);
            return;
        }
        itemW = itemSize * total;
        selfP = (int)(scroll.movement == UIScrollView.Movement.Horizontal ? scroll.panel.baseClipRegion.z : scroll.panel.baseClipRegion.w);
        py = (int)scroll.panel.clipOffset.y;
        // Half an item of tolerance keeps the starting position counted as the top, even with a
        // small overscroll.
        if (py + itemSize / 2f >= 0)
        {
            Util.SetActiveSafe(go1, false);
            Util.SetActiveSafe(go2, true);
        }
        else if (py < selfP - itemW)
        {
            Util.SetActiveSafe(go1, true);
            Util.SetActiveSafe(go2, false);
        }
        else
        {
            Util.SetActiveSafe(go1, true);
            Util.SetActiveSafe(go2, true);
        }
    }

    private int total;
    /// <summary>
    /// Stores the item count for Scrolling and sets NGUI's index bounds. Items grow downward or
    /// leftward into negative indices when the flag is true, and into positive indices otherwise.
    /// For example, 5 items give min -4 and max 0.
    /// </summary>
    public void ResetIndex(int itemCount, bool isNextItemOnBottomOrLeft = true)
    {
        total = itemCount;
        if (isNextItemOnBottomOrLeft)
        {
            maxIndex = 0;
            minIndex = -itemCount + 1;
            // With a single item, both bounds would be 0, so the free bound is pushed out to -1.
            // In the other branch it is pushed to 1.
            minIndex = minIndex != 0 ? minIndex : -1;
        }
        else
        {
            maxIndex = itemCount - 1;
            minIndex = 0;
            maxIndex = maxIndex != 0 ? maxIndex : 1;
        }
    }

    public override void WrapContent()
    {
        base.WrapContent();
        // Re-enables restrictWithinPanel after every wrap pass so the recycled content stays
        // clamped to the panel.
        this.mScroll.restrictWithinPanel = true;
    }

    /// <summary>
    /// Refreshes each child in its current mChildren order, passing its position in that list as
    /// the index.
    /// </summary>
    public void UpdateAllItem()
    {
        for (int i = 0, imax = mChildren.Count; i < imax; ++i)
        {
            Transform t = mChildren[i];
            UpdateItem(t, i);
        }
    }

    /// <summary>
    /// Re-sorts the children for the scroll direction before resetting the scroll view. The reset
    /// happens only when a scroll view is found among the parents.
    /// </summary>
    public void ResetPosition()
    {
        UIScrollView scrollView = this.transform.GetComponentInParent<UIScrollView>();
        if (scrollView != null)
        {
            this.SortBasedOnScrollMovement();
            scrollView.ResetPosition();
        }
    }
}
