/*
 * Implements a binary min-heap stored in a list, where each element records its own list position
 * in Index so its place can be found again after its priority changes. Push appends the item and
 * moves it up. Pop takes the root, moves the last element to the top and moves it down. Update
 * moves an item up and then down. Every swap goes through SwitchElements, which keeps each Index
 * equal to the element's list position, and the comparer decides which element counts as smallest.
 */
using System;
using System.Collections.Generic;

namespace SettlersEngine
{
    class PriorityQueue<T> where T : IIndexedObject
    {
        protected System.Collections.Generic.IComparer<T> mComparer;
        public PriorityQueue()
        {
            InnerList = new List<T>();
            mComparer = System.Collections.Generic.Comparer<T>.Default;
        }

        protected List<T> InnerList = new List<T>();

        public PriorityQueue(System.Collections.Generic.IComparer<T> comparer)
        {
            mComparer = comparer;
        }

        public PriorityQueue(System.Collections.Generic.IComparer<T> comparer, int capacity)
        {
            mComparer = comparer;
            InnerList.Capacity = capacity;
        }

        /// <summary>
        /// Writing Index after the swap is what lets Update find items; a swap done any other way
        /// would leave Index stale.
        /// </summary>
        protected void SwitchElements(int i, int j)
        {
            T h = InnerList[i];
            InnerList[i] = InnerList[j];
            InnerList[j] = h;

            InnerList[i].Index = i;
            InnerList[j].Index = j;
        }

        protected virtual int OnCompare(int i, int j)
        {
            return mComparer.Compare(InnerList[i], InnerList[j]);
        }

        public int Push(T item)
        {
            int p = InnerList.Count, p2;
            item.Index = InnerList.Count;
            InnerList.Add(item); // E[p] = O
            do
            {
                if (p == 0)
                    break;
                // The parent of slot p is (p - 1) / 2, so an item pushed into a queue of 5 starts
                // at slot 5, then may rise to slot 2 and then to 0. Equal keys stop the climb, and
                // the return value is the item's final slot.
                p2 = (p - 1) / 2;
                if (OnCompare(p, p2) < 0)
                {
                    SwitchElements(p, p2);
                    p = p2;
                }
                else
                    break;
            } while (true);
            return p;
        }

        public T Pop()
        {
            // An empty queue makes this throw. The removed item gets Index -1.
            T result = InnerList[0];
            int p = 0, p1, p2, pn;
            InnerList[0] = InnerList[InnerList.Count - 1];
            InnerList[0].Index = 0;
            InnerList.RemoveAt(InnerList.Count - 1);
            result.Index = -1;
            do
            {
                pn = p;
                p1 = 2 * p + 1;
                p2 = 2 * p + 2;
                // Because p may already be p1, the second test compares the right child with the
                // smaller of parent and left child, so the smallest of the three ends up on top.
                if (InnerList.Count > p1 && OnCompare(p, p1) > 0) // links kleiner
                    p = p1;
                if (InnerList.Count > p2 && OnCompare(p, p2) > 0) // rechts noch kleiner
                    p = p2;

                if (p == pn)
                    break;
                SwitchElements(p, pn);
            } while (true);
            return result;
        }

        /// <summary>
        /// Notify the queue that the object's priority has been changed.
        /// </summary>
        /// <param name="item"></param>
        public void Update(T item)
        {
            int c = InnerList.Count;
            while (item.Index > 0 && OnCompare((item.Index - 1) / 2, item.Index) > 0)
                SwitchElements((item.Index - 1) / 2, item.Index);

            while (true)
            {
                int p = item.Index, s = p, l = 2 * p + 1, r = 2 * p + 2;
                if (l < c && OnCompare(l, s) < 0)
                    s = l;
                if (r < c && OnCompare(r, s) < 0)
                    s = r;
                if (s == p)
                    break;
                SwitchElements(s, p);
            }
        }

        /// <summary>
        /// Returns the Object at the Top of the PriorityQueue.
        /// </summary>
        /// <returns></returns>
        public T Peek()
        {
            if (InnerList.Count > 0)
                return InnerList[0];
            // An empty queue returns default(T) rather than throwing.
            return default(T);
        }

        public void Clear()
        {
            InnerList.Clear();
        }

        public int Count
        {
            get { return InnerList.Count; }
        }
    }
}
