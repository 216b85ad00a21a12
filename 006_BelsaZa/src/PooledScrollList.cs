using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// An instantiating pool of items inside a scrollrect.
/// Items are instantiated as needed; but once they are visible on the scrollrect,
/// they'll get reused to keep the memory footprint low.
/// The pool is populated when Initialize is called.
/// </summary>
public class PooledScrollList : UnityEngine.UI.ScrollRect
{
    /// <summary>
    /// Extra rows kept beyond those that fit the viewport, so a row can be recycled before a gap
    /// shows while scrolling.
    /// </summary>
    private const int Padding = 4;
    private ImpliedContentSizeFitter mContentImplier;
    private GameObject mItemPrefab;
    private RectTransform mScrollRect;
    private LinkedList<GameObject> mVisibleItems;
    private float mBoundsOffset, mLowerBound, mHigherBound;
    private int mInitialVisibleItemsCount, mFirstVisibleItemIndex;

    /// <summary>
    /// Both events start with an empty delegate so they can be invoked without a null check, even
    /// with no subscribers.
    /// </summary>
    private event Action<GameObject, int> _InitItem = delegate (GameObject obj, int index) { };
    private event Action<GameObject> _ResetItem = delegate (GameObject obj) { };

    /// <summary>
    /// Invoked when an item will be displayed. Second argument is its index in the list.
    /// WARNING: There's no guarantee that items will be initialized in order, and also there can be holes,
    /// so you must not assume anything about the order or sequence of indices you receive here.
    /// </summary>
    public event Action<GameObject, int> InitItem
    {
        add
        {
            _InitItem += value;
        }
        remove
        {
            _InitItem -= value;
        }
    }

    /// <summary>
    /// Invoked when an item will be reused. Use this to reset any data in an
    /// item that might still linger.
    /// Note that an item visibility doesn't take into account animations (and
    /// as of now, it doesn't check if the item is overlapped by not-yet-released items, either)
    /// </summary>
    public event Action<GameObject> ResetItem
    {
        add
        {
            _ResetItem += value;
        }
        remove
        {
            _ResetItem -= value;
        }
    }

    private bool IsFirstItemOutOfBound
    {
        get
        {
            return ItemIsOutOfBounds(mVisibleItems.First.Value.transform, true);
        }
    }

    private bool IsLastItemOutOfBound
    {
        get
        {
            return ItemIsOutOfBounds(mVisibleItems.Last.Value.transform, false);
        }
    }

    /// <summary>
    /// Initializes this scroll list. This Monobehaviour's methods will not run
    /// unless this is called.
    /// </summary>
    public void Initialize(int dataCount, UnityEngine.UI.LayoutElement prefab, Action<GameObject, int> initItem = null, Action<GameObject> resetItem = null)
    {
        RegisterCallbacks(initItem, resetItem);

        mItemPrefab = prefab.gameObject;
        // Item size comes from the prefab's LayoutElement minHeight plus the layout spacing, so
        // the prefab must set a minimum height.
        mContentImplier = new ImpliedContentSizeFitter(dataCount,
            content.GetComponent<UnityEngine.UI.HorizontalOrVerticalLayoutGroup>(), prefab.minHeight);

        // Must run after the size fitter exists, since the pool size is derived from its ItemSize.
        SetBoundsAndPoolSize(dataCount);
        InitPool();

        onValueChanged.AddListener(OnScroll);
    }

    /// <summary>
    /// Remove an item and shift all the other items
    /// </summary>
    public void RemoveItem(GameObject item)
    {
        // Shrinking the implied count first makes IndexIsValid below reject the removed slot, and
        // also shortens the content height.
        mContentImplier.ImpliedItemCount--;

        int candidateLaterIndex = mFirstVisibleItemIndex + mVisibleItems.Count - 1;
        int candidateFormerIndex = mFirstVisibleItemIndex - 1;
        // Prefer refilling from the data after the last visible row; if none remains, pull in the
        // row just before the first one; if neither exists, -1 means no replacement.
        int dataIndex = IndexIsValid(candidateLaterIndex) ? candidateLaterIndex
            : IndexIsValid(candidateFormerIndex) ? candidateFormerIndex : -1;
        // True when the replacement comes from before the visible range, so the reused row goes to
        // the front and the first index steps back by one.
        bool isLastItem = dataIndex == candidateFormerIndex;

        if (!IndexIsValid(dataIndex))
        {
            // If this is the only item
            RemoveFromVisibleItems(item);
            return;
        }

        // The removed row's GameObject is reused to show the replacement data rather than
        // destroyed.
        MoveAndReinitItem(item, isLastItem, dataIndex);
        if (isLastItem)
        {
            RefreshIndex(true);
        }
    }

    /// <summary>
    /// Returns where the next item would be displayed.
    /// This is the inverse calculation to GetItemPhysicalIndex()
    /// Should be used to place transition animations.
    /// </summary>
    public int GetNextItemPhysicalIndex()
    {
        int candidateUpperIndex = mFirstVisibleItemIndex + mVisibleItems.Count;
        int candidateLowerIndex = mFirstVisibleItemIndex - 1;
        // Example: first index 10, 8 visible, 30 items gives upper candidate 18, so the result is
        // 17 - 10 = 7, the last visible slot.
        int nextReadyIndex = IndexIsValid(candidateUpperIndex) ? candidateUpperIndex - 1
            : IndexIsValid(candidateLowerIndex) ? candidateLowerIndex + 1 : -1;

        return nextReadyIndex - mFirstVisibleItemIndex;
    }

    /// <summary>
    /// Given an item, returns its refreshed index in the list.
    /// </summary>
    public int GetItemPhysicalIndex(GameObject target)
    {
        int i = 0;
        foreach (var item in mVisibleItems)
        {
            if (item == target)
            {
                return i;
            }
            ++i;
        }
        // A row not in the visible list also yields 0, the same as the first row.
        return 0;
    }

    /// <summary>
    /// Dirty the data in bulk and refresh the contents of the items
    /// </summary>
    public void RefreshItemsContent()
    {
        // Copied so callbacks that change the visible list do not break the iteration.
        var itemsCacheCopy = new List<GameObject>(mVisibleItems);

        for (int i = 0; i < itemsCacheCopy.Count; i++)
        {
            _ResetItem(itemsCacheCopy[i]);
            _InitItem(itemsCacheCopy[i], i + mFirstVisibleItemIndex);
        }
    }

    /// <summary>
    /// Outright remove an item from the list of visible items.
    /// </summary>
    private void RemoveFromVisibleItems(GameObject item)
    {
        mVisibleItems.Remove(item);
        item.transform.SetParent(null);
        Destroy(item);
    }

    private void RegisterCallbacks(Action<GameObject, int> initItem,
        Action<GameObject> resetItem)
    {
        if (initItem != null)
        {
            InitItem += initItem;
        }

        if (resetItem != null)
        {
            ResetItem += resetItem;
        }
    }

    private void SetBoundsAndPoolSize(int dataCount)
    {
        Vector3[] corners = new Vector3[4];
        mScrollRect = GetComponent<RectTransform>();
        // Example: a 400-high viewport with 100-high items gives ceil(4) + 4 = 8 rows, capped at
        // the data count.
        mInitialVisibleItemsCount = Mathf.Min(dataCount,
            Mathf.CeilToInt(mScrollRect.rect.height / mContentImplier.ItemSize) + Padding);
        // Half the pooled rows' height beyond the viewport, added on each side, so rows are
        // recycled only once the pool's excess is off screen.
        mBoundsOffset = 0.5f * ((mInitialVisibleItemsCount
            * mContentImplier.ItemSize) - mScrollRect.rect.height);
        mScrollRect.GetWorldCorners(corners);
        // Corners are ordered bottom-left, top-left, top-right, bottom-right
        mLowerBound = corners[0].y - mBoundsOffset;
        mHigherBound = corners[2].y + mBoundsOffset;
    }

    private void InitPool()
    {
        mVisibleItems = new LinkedList<GameObject>();

        for (int i = 0; i < mInitialVisibleItemsCount; i++)
        {
            GameObject item = (GameObject)GameObject.Instantiate(mItemPrefab);
            // Rows are initialised before parenting, so InitItem sees an item not yet under the
            // content.
            _InitItem(item, i);
            item.transform.SetParent(content.transform);
            // Reparenting can carry over a scale from the parent transform; this forces unit
            // scale.
            item.transform.localScale = Vector3.one;
            mVisibleItems.AddLast(item);
        }
    }

    /// <summary>
    /// Reset the pool and destroy the items.
    /// </summary>
    public void ResetPool()
    {
        // Destroys rows but leaves the first index and implied count as they were.
        foreach (var item in mVisibleItems)
        {
            Destroy(item);
        }
        mVisibleItems.Clear();
    }

    private void OnScroll(Vector2 unused)
    {
        RefreshVisibleItems();
    }

    private void RefreshVisibleItems(int iteration = 0)
    {
        if (mVisibleItems.Count == 0)
        {
            return;
        }

        GameObject itemToReuse = null;
        bool lastItemIsOut = IsLastItemOutOfBound;
        // A row above the top bound means the list moved up, so the bottom row is recycled to show
        // the previous data index.
        if (lastItemIsOut)
        {
            itemToReuse = mVisibleItems.Last != null ? mVisibleItems.Last.Value : null;
        }
        else if (IsFirstItemOutOfBound)
        {
            itemToReuse = mVisibleItems.First != null ? mVisibleItems.First.Value : null;
        }

        // Data index for the recycled row: one before the first visible row if it moves to the
        // top, otherwise one after the last.
        int dataIndex = lastItemIsOut
            ? (mFirstVisibleItemIndex - 1)
            : (mFirstVisibleItemIndex + mVisibleItems.Count);
        if (itemToReuse != null && IndexIsValid(dataIndex))
        {
            // Recursing recycles several rows after a large jump in one scroll event, capped at
            // the pool size so it cannot loop forever.
            if (iteration < mVisibleItems.Count)
            {
                MoveAndReinitItem(itemToReuse, lastItemIsOut, dataIndex);
                RefreshIndex(lastItemIsOut);
                RefreshVisibleItems(++iteration);
            }
            else
            {
                // Past the cap, the rest waits a frame and a short delay so the layout can settle
                // before checking again.
                StartCoroutine(DelayedRefreshVisibleItems());
            }
        }
    }

    private IEnumerator DelayedRefreshVisibleItems()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(0.1f);
        RefreshVisibleItems();
    }

    private void MoveAndReinitItem(GameObject item, bool isLastItem, int dataIndex)
    {
        // Reset runs before Init so data left from the old index is cleared before the new data is
        // applied.
        _ResetItem(item);
        _InitItem(item, dataIndex);
        mVisibleItems.Remove(item);

        if (isLastItem)
        {
            mVisibleItems.AddFirst(item);
            // Sibling order must match the linked list, because the layout group positions rows by
            // sibling order.
            item.transform.SetAsFirstSibling();
        }
        else
        {
            mVisibleItems.AddLast(item);
            item.transform.SetAsLastSibling();
        }
    }

    private void RefreshIndex(bool decrease)
    {
        mFirstVisibleItemIndex += decrease ? -1 : +1;
        // Top padding stands in for the rows scrolled past, keeping the visible rows at their real
        // offset.
        mContentImplier.ImpliedItemsBefore = mFirstVisibleItemIndex;
    }

    private bool IndexIsValid(int index)
    {
        return index >= 0 && index < mContentImplier.ImpliedItemCount;
    }

    private bool ItemIsOutOfBounds(Transform item, bool higherBound)
    {
        float posY = item.position.y;
        return higherBound ? posY > mHigherBound : posY < mLowerBound;
    }

    /// <summary>
    /// This class allows us to just fill the prefab we are using in terms of size
    ///  and forget about how many items we want to use; they will be recycled,
    ///  and the scrollRect fake content just uses a huge number of them to
    ///  resize accordingly.
    /// </summary>
    public class ImpliedContentSizeFitter
    {
        private UnityEngine.UI.HorizontalOrVerticalLayoutGroup mLayout;
        private float _ItemSize;
        private int _ImpliedItemCount;
        private int _ImpliedItemsBefore;
        private bool mIsLayoutVertical;

        public ImpliedContentSizeFitter(int dataCount, UnityEngine.UI.HorizontalOrVerticalLayoutGroup layout, float itemBaseSize)
        {
            mLayout = layout;
            mIsLayoutVertical = mLayout is UnityEngine.UI.VerticalLayoutGroup;
            ImpliedItemCount = dataCount;
            ItemSize = itemBaseSize + mLayout.spacing;
        }

        public float ItemSize
        {
            get { return _ItemSize; }
            set
            {
                _ItemSize = value;
                AdjustLayout();
            }
        }

        public int ImpliedItemCount
        {
            get { return _ImpliedItemCount; }
            set
            {
                _ImpliedItemCount = value;
                AdjustLayout();
            }
        }

        public int ImpliedItemsBefore
        {
            get { return _ImpliedItemsBefore; }
            set
            {
                _ImpliedItemsBefore = value;
                AdjustLayout();
            }
        }

        public bool IsLayoutVertical { get { return mIsLayoutVertical; } }

        private void AdjustLayout()
        {
            SetLayoutVertical();
        }

        private void SetLayoutVertical()
        {
            RectTransform layoutRect = mLayout.gameObject.GetComponent<RectTransform>();
            // Content height covers all data rows, so the scrollbar and range behave as if every
            // row existed. Example: 1000 rows of 50 give 50000.
            layoutRect.sizeDelta = new Vector2(layoutRect.sizeDelta.x, _ImpliedItemCount * ItemSize);
            // Only the vertical axis is adjusted, whatever the layout group's type.
            mLayout.padding.top = Mathf.FloorToInt(ItemSize * ImpliedItemsBefore);
        }
    }
}
