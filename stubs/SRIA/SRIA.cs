// Stand-in for frame8's ScrollRectItemsAdapter (SRIA) list adapter and its views holder. The adapter
// keeps one views holder per item (no virtualization): every item counts as visible. The item prefab
// is a template that Start deactivates; each holder's root is an active copy under the content.
// Scrolling has no layout: SmoothScrollTo moves the content at once and reports the new position.
using System;
using System.Collections.Generic;
using frame8.ScrollRectItemsAdapter.Util;
using UnityEngine;

namespace frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter
{
    public class BaseItemViewsHolder
    {
        public RectTransform root;

        public int ItemIndex { get; set; }

        /// <summary>Makes root a copy of the prefab beside it (the adapter then moves it to its content).</summary>
        public void Init(RectTransform rootPrefab, int itemIndex, bool activateRootGameObject, bool callCollectViews)
        {
            ItemIndex = itemIndex;
            root = UnityEngine.Object.Instantiate(rootPrefab, rootPrefab.parent);
            if (activateRootGameObject) root.gameObject.SetActive(true);
            if (callCollectViews) CollectViews();
        }

        public virtual void CollectViews()
        {
        }
    }

    public abstract class SRIA<TParams, TItemViewsHolder> : MonoBehaviour
        where TParams : BaseParams
        where TItemViewsHolder : BaseItemViewsHolder
    {
        [SerializeField] protected TParams _Params;

        /// <summary>Every item's holder, in item order.</summary>
        protected readonly List<TItemViewsHolder> _VisibleItems = new List<TItemViewsHolder>();

        /// <summary>The normalized scroll position: 1 at the top, 0 at the bottom.</summary>
        public event Action<float> ScrollPositionChanged;

        public bool Initialized { get; private set; }

        protected int _VisibleItemsCount
        {
            get { return _VisibleItems.Count; }
        }

        public int VisibleItemsCount
        {
            get { return _VisibleItems.Count; }
        }

        protected virtual void Start()
        {
            _Params.itemPrefab.gameObject.SetActive(false);
            Initialized = true;
        }

        protected abstract TItemViewsHolder CreateViewsHolder(int itemIndex);

        protected abstract void UpdateViewsHolder(TItemViewsHolder newOrRecycled);

        /// <summary>Called before a holder is bound to another item, or with -1 before it is dropped.</summary>
        protected virtual void OnBeforeRecycleOrDisableViewsHolder(TItemViewsHolder inRecycleBinOrVisible, int newItemIndex)
        {
        }

        /// <summary>Shows itemsCount items: the holders there are bound again in order, extra ones are dropped.</summary>
        public void ResetItems(int itemsCount)
        {
            while (_VisibleItems.Count > itemsCount)
            {
                TItemViewsHolder dropped = _VisibleItems[_VisibleItems.Count - 1];
                _VisibleItems.RemoveAt(_VisibleItems.Count - 1);
                OnBeforeRecycleOrDisableViewsHolder(dropped, -1);
                Destroy(dropped.root.gameObject);
            }
            for (int i = 0; i < itemsCount; i++)
            {
                TItemViewsHolder vh;
                if (i < _VisibleItems.Count)
                {
                    vh = _VisibleItems[i];
                    OnBeforeRecycleOrDisableViewsHolder(vh, i);
                    vh.ItemIndex = i;
                }
                else
                {
                    vh = Create(i);
                }
                UpdateViewsHolder(vh);
            }
        }

        public void InsertItems(int index, int itemsCount)
        {
            for (int i = index; i < _VisibleItems.Count; i++) _VisibleItems[i].ItemIndex += itemsCount;
            for (int i = index; i < index + itemsCount; i++) UpdateViewsHolder(Create(i));
        }

        TItemViewsHolder Create(int itemIndex)
        {
            TItemViewsHolder vh = CreateViewsHolder(itemIndex);
            vh.root.SetParent(_Params.content, false);
            if (itemIndex < _VisibleItems.Count) vh.root.SetSiblingIndex(_VisibleItems[itemIndex].root.GetSiblingIndex());
            _VisibleItems.Insert(itemIndex, vh);
            return vh;
        }

        public TItemViewsHolder GetItemViewsHolder(int vhIndex)
        {
            return _VisibleItems[vhIndex];
        }

        public TItemViewsHolder GetItemViewsHolderIfVisible(int itemIndex)
        {
            return itemIndex >= 0 && itemIndex < _VisibleItems.Count ? _VisibleItems[itemIndex] : null;
        }

        /// <summary>The items' total height: item count times the item prefab's height.</summary>
        public float GetContentSize()
        {
            return _VisibleItems.Count * _Params.itemPrefab.rect.height;
        }

        /// <summary>Brings the item to the top of the viewport as far as the content allows.</summary>
        public void SmoothScrollTo(int itemIndex, float duration)
        {
            float range = GetContentSize() - _Params.viewport.rect.height;
            float offset = Mathf.Clamp(itemIndex * _Params.itemPrefab.rect.height, 0f, Mathf.Max(range, 0f));
            _Params.content.anchoredPosition = new Vector2(_Params.content.anchoredPosition.x, offset);
            if (ScrollPositionChanged != null) ScrollPositionChanged(range > 0f ? 1f - offset / range : 1f);
        }
    }
}
