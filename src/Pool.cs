/*
 * Keeps a list of idle PoolItems under an anchor transform. Init binds each item to this pool, the
 * Get and Peek methods hand items out, and PlaceItem takes them back, resets them and reparents
 * them under the anchor.
 */
using UnityEngine;
using System.Collections.Generic;
using ListExtensions = System.Collections.Generic.ListExtensions;

public class Pool : MonoBehaviour {
    protected Transform anchor;
    public List<PoolItem> poolItems;

    public int Size { get { return poolItems.Count; } }

    public virtual void Init () {
		if (anchor == null) {
			anchor = transform;
		}
        InitItems();
    }

    /// <summary>
    /// Only reserves list capacity; no items are created.
    /// </summary>
    public virtual void Init (int size) {
        poolItems.Capacity = size;
        Init();
    }

    public void InitItems () {
        foreach(PoolItem pi in poolItems){
            pi.Init( this );
        }
    }

    /// <summary>
    /// Removes a random idle item and returns it.
    /// </summary>
    public virtual T GetRandomItem<T> () where T : PoolItem {
        return ListExtensions.PopRandom(poolItems) as T;
    }

    /// <summary>
    /// Removes and returns the item at slot, or returns null when slot is past the end.
    /// </summary>
    public virtual T GetItem<T> (int slot = 0) where T : PoolItem {
        if(poolItems.Count <= slot){
            return null;
        }
        return ListExtensions.Pop(poolItems, slot) as T;
    }

    public virtual T PeekItem<T> (int slot = 0) where T : PoolItem {
        if (poolItems.Count <= slot) {
            return null;
        }
        return poolItems[slot] as T;
    }

    /// <summary>
    /// PoolItem.Remove calls this. anchor is assigned only in Init, so Init must have run first.
    /// </summary>
    public void PlaceItem(PoolItem poolItem){
        poolItems.Add(poolItem);
        poolItem.ResetItem();
        poolItem.transform.parent = anchor;
    }
}
