/*
 * Base for pooled objects: it keeps its pool from Init and, on Remove, cancels pending Invoke
 * calls and returns itself to that pool.
 */
using UnityEngine;

public class PoolItem : MonoBehaviour {

    private Pool pool;

    public virtual void Init (Pool pool) {
        this.pool = pool;
    }

    /// <summary>
    /// Empty hook that the pool calls whenever an item is returned.
    /// </summary>
    public virtual void ResetItem () {

    }

    public virtual void Remove () {
        CancelInvoke();
        pool.PlaceItem( this );
    }

}
