// Stand-in for the parameters of frame8's ScrollRectItemsAdapter (SRIA): the list's viewport,
// content and item prefab, and the lazy data list whose models NewModelCreator makes on first access.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace frame8.ScrollRectItemsAdapter.Util
{
    [Serializable]
    public class BaseParams
    {
        public RectTransform viewport;
        public RectTransform content;
        public RectTransform itemPrefab;
    }

    [Serializable]
    public class BaseParamsWithPrefabAndLazyData<T> : BaseParams
    {
        public Func<int, T> NewModelCreator;

        public BaseParamsWithPrefabAndLazyData()
        {
            Data = new LazyList<T>(index => NewModelCreator(index));
        }

        public LazyList<T> Data { get; private set; }
    }

    /// <summary>A list of models made on first access by index.</summary>
    public class LazyList<T>
    {
        class Slot
        {
            public T value;
        }

        readonly Func<int, T> create;
        readonly List<Slot> slots = new List<Slot>();

        public LazyList(Func<int, T> create)
        {
            this.create = create;
        }

        public int Count
        {
            get { return slots.Count; }
        }

        public T this[int index]
        {
            get
            {
                if (slots[index] == null) slots[index] = new Slot { value = create(index) };
                return slots[index].value;
            }
        }

        public void Clear()
        {
            slots.Clear();
        }

        /// <summary>Sets the count; every model is made again on its next access.</summary>
        public void InitWithNewCount(int count)
        {
            slots.Clear();
            slots.AddRange(new Slot[count]);
        }

        public void Insert(int index, int count)
        {
            slots.InsertRange(index, new Slot[count]);
        }
    }
}
