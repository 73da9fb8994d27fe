/*
 * Wraps a List<T> so that each IList<T> operation runs under a lock. Enumeration goes through
 * Clone, which copies the items under the lock and returns the copy. Iteration therefore never
 * sees later changes, and other threads can modify the list during a foreach.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ThreadSafeList<T> : IList<T>
{
    protected List<T> _internalList;
    /// <summary>
    /// Static, so every ThreadSafeList with the same T shares this one lock, and operations on
    /// separate instances of that type serialize against each other.
    /// </summary>
    protected static object _lock = new object();

    public ThreadSafeList()
    {
        this._internalList = new List<T>();
    }

    public ThreadSafeList(int capacity)
    {
        this._internalList = new List<T>(capacity);
    }

    #region Wrapped ICollection<T> Members

    public IEnumerator<T> GetEnumerator()
    {
        return this.Clone().GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return this.Clone().GetEnumerator();
    }

    /// <summary>
    /// Copies item by item while holding the lock; the returned list is independent, so changes
    /// made to it do not reach this one.
    /// </summary>
    public List<T> Clone()
    {
        List<T> newList = new List<T>();
        lock (_lock)
        {
            foreach (T item in this._internalList)
            {
                newList.Add(item);
            }
        }

        return newList;
    }

    public void Add(T item)
    {
        lock (_lock)
        {
            this._internalList.Add(item);
        }
    }

    public void Clear()
    {
        lock (_lock)
        {
            this._internalList.Clear();
        }
    }

    public bool Contains(T item)
    {
        lock (_lock)
        {
            return this._internalList.Contains(item);
        }
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
        lock (_lock)
        {
            this._internalList.CopyTo(array, arrayIndex);
        }
    }

    public bool Remove(T item)
    {
        lock (_lock)
        {
            return this._internalList.Remove(item);
        }
    }

    /// <summary>
    /// The value can be stale once the lock is released, so reading Count and then indexing is not
    /// atomic as a pair.
    /// </summary>
    public int Count
    {
        get
        {
            lock (_lock)
            {
                return this._internalList.Count;
            }
        }
    }

    public bool IsReadOnly
    {
        get { return false; }
    }

    #endregion

    #region Wrapped IList<T> Members

    public int IndexOf(T item)
    {
        lock (_lock)
        {
            return this._internalList.IndexOf(item);
        }
    }

    public void Insert(int index, T item)
    {
        lock (_lock)
        {
            this._internalList.Insert(index, item);
        }
    }

    public void RemoveAt(int index)
    {
        lock (_lock)
        {
            this._internalList.RemoveAt(index);
        }
    }

    public T this[int index]
    {
        get
        {
            lock (_lock)
            {
                return this._internalList[index];
            }
        }
        set
        {
            lock (_lock)
            {
                this._internalList[index] = value;
            }
        }
    }

    #endregion
}
