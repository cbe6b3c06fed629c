/*
 * Shows a vertical, scrollable list of rows, where each row is an `itemPrefab` instance under
 * `panel` and is paired with a caller's data object in `ScrollItems`. `SetItems` and `AddItems`
 * build `ScrollItem` entries and get their rows from `GetContainer`, which reuses existing panel
 * children by index before instantiating new ones; the `onItemCreated` callback then fills each
 * row. `Resize` sets the panel height from the `GridLayoutGroup` row stride so the `ScrollRect`
 * has room to scroll. Sorting reorders the list and the panel's sibling order together and
 * renumbers `listIndex`.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

public class ScrollRectList : MonoBehaviour
{
    /// <summary>
    /// Pairs a data object with the row `Transform` that shows it and its position in
    /// `ScrollItems`; `container` is assigned by the adding method after construction.
    /// </summary>
    public class ScrollItem
    {
        public ScrollItem(object item, int index)
        {
            this.item = item;
            this.listIndex = index;
        }

        public object item;
        public Transform container;
        public int listIndex;
    }

    /// <summary>
    /// Floor for the panel height in `Resize`, applied even when the rows need less.
    /// </summary>
    private const float PanelMinHeight = 1200f;

    [SerializeField]
    private GameObject itemPrefab;
    [SerializeField]
    private Transform panel;
    [SerializeField]
    private float bottomPadding = 20f;

    public Transform Panel { get { return this.panel; } }
    /// <summary>
    /// Created lazily so callers never see null; the private setter lets `Clear` and sorting swap
    /// in a whole new list.
    /// </summary>
    public List<ScrollItem> ScrollItems
    {
        get
        {
            if (this.scrollItems == null)
            {
                this.scrollItems = new List<ScrollItem>();
            }
            return this.scrollItems;
        }
        private set
        {
            this.scrollItems = value;
        }
    }

    List<ScrollItem> scrollItems;

    public void Clear()
    {
        // Destroys the row of every tracked item, then starts a fresh list; panel children that no
        // `ScrollItem` references are left in place.
        for (int i = this.ScrollItems.Count-1; i >= 0 ; i--)
        {
            Destroy(this.ScrollItems[i].container.gameObject);
        }
        this.ScrollItems = new List<ScrollItem>();
    }

    public void SetItems(List<object> items, Action<ScrollItem> onItemCreated)
    {
        // Only the list is emptied; existing child rows are reused by index in GetContainer, and
        // rows beyond the new item count are destroyed.
        this.ScrollItems.Clear();

        AddItems(items, onItemCreated);

        // Unity's `Destroy` is deferred to the end of the frame, so `childCount` does not shrink
        // during this loop. Example: 5 children and 3 new items destroys children 4 and 3.
        for (int i = this.Panel.childCount - 1; i >= this.ScrollItems.Count; i--)
        {
            Destroy(this.Panel.GetChild(i).gameObject);
        }
    }

    public void AddItems(List<object> items, Action<ScrollItem> onItemCreated)
    {
        // Indices continue after the items already in the list.
        int offset = this.ScrollItems.Count;
        // Example: with 4 items already present, adding 2 gives indices 4 and 5, and
        // `GetContainer(4)` reuses child 4 if the panel has one.
        for (int i = 0; i < items.Count; i++)
        {
            ScrollItem item = new ScrollItem(items[i], offset + i);
            this.ScrollItems.Add(item);

            item.container = GetContainer(offset + i);

            // The callback is optional and runs after `container` is set, so it can fill in the
            // row.
            if (onItemCreated != null)
            {
                onItemCreated(item);
            }
        }

        // Passing true also resets the view to the top.
        Resize(true);
    }

    public ScrollItem InsertItem(object item, bool setAsFirst)
    {
        // The panel height is updated for the new row without changing the scroll position.
        ScrollItem newItem = new ScrollItem (item, -1);
        // Always instantiates a new row rather than reusing a child. The index -1 is replaced in
        // the branch below.
        newItem.container = CreateContainer ();

        if (setAsFirst)
        {
            // The layout group places children in sibling order, so the row's sibling position
            // must match its place in the list.
            newItem.container.SetAsFirstSibling ();
            this.ScrollItems.Insert (0, newItem);

            newItem.listIndex = 0;
        }
        else
        {
            newItem.container.SetAsLastSibling ();
            this.ScrollItems.Add (newItem);

            newItem.listIndex = this.ScrollItems.Count - 1;
        }

        Resize(false);

        return newItem;
    }

    public void SortByAscending(Func<ScrollItem, object> objectToSortBy)
    {
        // `OrderBy` is a stable sort, so items with equal keys keep their current order. The keys
        // are compared with the default comparer, so they must be mutually comparable or the sort
        // throws.
        this.ScrollItems = this.ScrollItems.OrderBy(o => objectToSortBy(o)).ToList();

        for (int i = 0; i < this.ScrollItems.Count; i++)
        {
            this.ScrollItems[i].listIndex = i;
            // Moving each row to the end in list order rebuilds the whole sibling order to match
            // the sorted list.
            this.ScrollItems[i].container.SetAsLastSibling ();
        }
    }

    public void SortByDescending(Func<ScrollItem, object> objectToSortBy)
    {
        this.ScrollItems = this.ScrollItems.OrderByDescending(o => objectToSortBy(o)).ToList();

        for (int i = 0; i < this.ScrollItems.Count; i++)
        {
            this.ScrollItems[i].listIndex = i;
            this.ScrollItems[i].container.SetAsLastSibling ();
        }

        // force recalculation of layout
        if (this.Panel.gameObject.activeInHierarchy)
        {
            // Deactivating and reactivating the active panel makes the layout group place the
            // reordered children again.
            this.Panel.gameObject.SetActive(false);
            this.Panel.gameObject.SetActive(true);
        }
    }

    Transform GetContainer(int listIndex)
    {
        Transform container;
        // A row is reused when the panel already has a child at this index; otherwise a new one is
        // created.
        if (this.Panel.childCount > listIndex)
        {
            container = this.Panel.GetChild(listIndex);
        }
        else
        {
            container = CreateContainer();
        }
        return container;
    }

    Transform CreateContainer()
    {
        var container = GameObject.Instantiate(itemPrefab).transform;
        // Passing false keeps the prefab's local layout values instead of preserving its world
        // position.
        container.SetParent(this.Panel, false);
        return container;
    }

    public void ScrollToItem(int itemIndex)
    {
        float normalizedScrollPosition;
        // A position of 1 is the top of the `ScrollRect` and 0 is the bottom. The index-0 branch
        // also avoids computing 0/0 when the list is empty.
        if (itemIndex == 0)
        {
            normalizedScrollPosition = 1;
        }
        else
        {
            // Example: with 10 items, index 5 gives 0.5 and index 9 gives 0.1.
            normalizedScrollPosition = 1f - (itemIndex / (this.ScrollItems.Count * 1f));
        }

        GetComponent<ScrollRect>().verticalNormalizedPosition = normalizedScrollPosition;
    }

    void Resize(bool scrollToTop)
    {
        var rectTransform = this.Panel.transform as RectTransform;
        var gridLayoutGroup = this.Panel.GetComponent<GridLayoutGroup>();
        if (gridLayoutGroup == null)
        {
            Debug.LogWarning("GridLayoutGroup missing from ScrollRectList's panel. Cannot scale.");
            return;
        }

        // Both vertical anchors sit at 0, so `sizeDelta.y` below becomes the panel's absolute
        // height.
        rectTransform.anchorMin = new Vector2(rectTransform.anchorMin.x, 0);
        rectTransform.anchorMax = new Vector2(rectTransform.anchorMax.x, 0);

        // Example: a cell height of 100 and spacing of 10 give a stride of 110, so 15 items with
        // 20 padding give 1670; 5 items give 570, which is raised to 1200.
        float containerHeight = (gridLayoutGroup.cellSize.y + gridLayoutGroup.spacing.y);
        Vector2 size = new Vector2();
        size.x = rectTransform.sizeDelta.x;
        size.y = containerHeight * this.ScrollItems.Count + bottomPadding;
        size.y = (size.y < PanelMinHeight) ? PanelMinHeight : size.y;
        this.Panel.GetComponent<RectTransform>().sizeDelta = size;

        // `InsertItem` passes false so the current scroll position is kept.
        if (scrollToTop) ScrollToItem(0);
    }

    void OnEnable()
    {
        // reset scroll position
        ScrollToItem(0);
    }
}
